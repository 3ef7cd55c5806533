/*
 * Publishes a chapter by deserializing and re-serializing its chapter file and every level file it
 * references into a destination folder, either locally or as Steam Workshop content. Both entry
 * points run on a ThreadWorker stored in publishThread, and progress is queued back to the main
 * thread through that worker, so a new publish replaces the worker later progress reports use. A
 * workshop publish first writes everything into the temp chapters folder, then creates or updates
 * the workshop item. The creation callback uses the currentChapter field to record the new
 * workshop id, save the chapter and rewrite the temp folder.
 */
using System;
using System.IO;

namespace SOLVAZO.LevelEditor
{
    public static class PublishManager
    {
        /// <summary>
        /// Raised with true from the local publish worker's completion callback; the workshop path
        /// reports through OnWorkshopItemUpdated instead.
        /// </summary>
        internal static Action<bool> OnLocalPublishComplete;
        internal static Action<SteamWorkshopManager.ItemUpdatedEventArgs> OnWorkshopItemUpdated;
        /// <summary>
        /// Receives (current, max) progress counts on the main thread.
        /// </summary>
        internal static Action<int, int> OnUpdateProgress;

        /// <summary>
        /// Worker of the most recent publish; UpdateProgress queues through it, including during
        /// the temp rewrite after workshop creation.
        /// </summary>
        private static ThreadWorker publishThread = null;
        /// <summary>
        /// Chapter of the running workshop publish, read by OnItemCreated when the creation result
        /// arrives.
        /// </summary>
        private static Chapter currentChapter;

        public static void PublishLocalChapter(Chapter chapter)
        {
            // The conversion runs on the worker; OnComplete fires the local completion event once
            // it finishes.
            publishThread = new ThreadWorker { Execute = () => StartLocalPublish(chapter, false), OnComplete = delegate() { if (OnLocalPublishComplete != null) { OnLocalPublishComplete(true); } } };
            publishThread.Start();
        }

        public static void PublishWorkshopChapter(Chapter chapter)
        {
            // No completion handler: results arrive through the workshop callbacks set in
            // StartWorkshopPublish.
            publishThread = new ThreadWorker { Execute = () => StartWorkshopPublish(chapter) };
            publishThread.Start();
        }

        private static void StartLocalPublish(Chapter chapter, bool temp)
        {
            string sourcePath = LevelManager.CurrentChaptersPath;
            string sourceLevelsPath = LevelManager.CurrentLevelsPath;
            string destPath;
            string destLevelsPath;

            // Unlisted modes fall through to the custom-levels branch.
            switch (LevelManager.Mode)
            {
                default:
                case LevelManager.SourceMode.EditorCustomLevels:
                    // A temp publish goes to the temp chapters folder; otherwise the folder is
                    // named from user id and chapter id, so user 7 and chapter 42 give a folder
                    // named 7.42.
                    destPath = temp ? LevelManager.GetChaptersPath(LevelManager.SourceMode.Temp, true) : Path.Combine(LevelManager.GetChaptersPath(LevelManager.SourceMode.CustomLevels, true), UserManager.UserId + "." + chapter.Id);
                    destLevelsPath = Path.Combine(destPath, "Levels");

                    if (Directory.Exists(destPath))
                    {
                        // The destination is removed recursively first, so files from an earlier
                        // publish do not remain.
                        Directory.Delete(destPath, true);
                    }
                    break;
                case LevelManager.SourceMode.Default:
                    // Default mode writes into the official chapter and level folders without
                    // clearing them.
                    destPath = LevelManager.GetChaptersPath(LevelManager.SourceMode.OfficialLevels, false);
                    destLevelsPath = LevelManager.GetLevelsPath(LevelManager.SourceMode.OfficialLevels);
                    break;
            }

            // Setup progress monitoring.
            var current = 0;
            var max = CountChapterSize(chapter);

            UpdateProgress(publishThread, current, max);

            // Create the directories we need if they don't exist.
            Directory.CreateDirectory(destPath);
            Directory.CreateDirectory(destLevelsPath);

            // Convert the chapter file.
            ConvertChapterFile(chapter, sourcePath, destPath);
            // The post-increment passes the count before the step and then advances it;
            // UpdateProgress copies the values into its queued delegate.
            UpdateProgress(publishThread, current++, max);

            // Convert levels files.
            foreach (var chapterLevelContainer in chapter.LevelContainers)
            {
                foreach (var chapterLevel in chapterLevelContainer.Levels)
                {
                    var level = LevelManager.GetLevelById(chapterLevel.LevelId);
                    ConvertLevelFile(level, sourceLevelsPath, destLevelsPath);
                    UpdateProgress(publishThread, current++, max);

                    // Alternate levels are converted next to their main level and counted as their
                    // own progress step.
                    if (chapterLevel.AlternateLevel != null)
                    {
                        var alternateLevel = LevelManager.GetLevelById(chapterLevel.AlternateLevel.LevelId);
                        ConvertLevelFile(alternateLevel, sourceLevelsPath, destLevelsPath);
                        UpdateProgress(publishThread, current++, max);
                    }
                }
            }

            // Convert cinematic file, if any.
            if (chapter.PlayEndCutscene)
            {
                var cinematic = LevelManager.GetLevelById(chapter.EndCutscene.LevelId);
                ConvertLevelFile(cinematic, sourceLevelsPath, destLevelsPath);
                UpdateProgress(publishThread, current++, max);
            }
        }

        private static void StartWorkshopPublish(Chapter chapter)
        {
            currentChapter = chapter;

            // Content comes from the temp chapters folder that StartLocalPublish fills below.
            var newItem = new SteamWorkshopItem
            {
                Title = currentChapter.Title.Content,
                Description = currentChapter.Description,
                Visibility = currentChapter.Visibility,
                UpdateContentPath = LevelManager.GetChaptersPath(LevelManager.SourceMode.Temp, true),
                Tags = null,
            };

            switch (LevelManager.Mode)
            {
                case LevelManager.SourceMode.EditorCustomLevels:
                    newItem.UpdatePreviewPath = Path.Combine(newItem.UpdateContentPath, chapter.Name + ".png");

                    if (Directory.Exists(newItem.UpdatePreviewPath))
                    {
                        Directory.Delete(newItem.UpdatePreviewPath, true);
                    }
                    break;
                default:
                    break;
            }

            // The temp folder must be written before the workshop create or update call reads it.
            StartLocalPublish(currentChapter, true);

            // Callbacks are assigned on the shared workshop instance before the request, so its
            // result is routed here.
            SteamWorkshopManager.Instance.ItemCreated = OnItemCreated;
            SteamWorkshopManager.Instance.ItemUpdated = OnItemUpdated;

            // An unpublished chapter creates a new item; a published one updates the item by its
            // stored workshop id.
            if (!currentChapter.Published)
            {
                SteamWorkshopManager.Instance.CreateWorkshopItem(newItem);
            }
            else
            {
                newItem.FileId = new Steamworks.PublishedFileId_t(currentChapter.SteamWorkshopId);
                SteamWorkshopManager.Instance.UpdateWorkshopItem(newItem);
            }
        }

        private static void OnItemCreated(SteamWorkshopManager.ItemCreatedEventArgs eventArgs)
        {
            if (eventArgs.Success)
            {
                // On success the workshop id also becomes the chapter id; the chapter is saved,
                // then the temp folder is rewritten from the saved files.
                currentChapter.Published = true;
                currentChapter.SteamWorkshopId = eventArgs.Item.FileId.m_PublishedFileId;
                currentChapter.Id = currentChapter.SteamWorkshopId;
                LevelManager.SaveChapter(currentChapter);

                StartLocalPublish(currentChapter, true);
                // The achievement unlocks only when an item is created, not on updates.
                ComponentSingleton<AchievementManager>.Instance.UnlockAchievement(AchievementType.CreativeMind);
            }
            else
            {
                // On failure only the result code is logged and the chapter stays unpublished.
                UnityEngine.Debug.Log(eventArgs.Result.m_eResult);
            }
        }

        private static void OnItemUpdated(SteamWorkshopManager.ItemUpdatedEventArgs eventArgs)
        {
            if (OnWorkshopItemUpdated != null)
            {
                OnWorkshopItemUpdated(eventArgs);
            }
        }

        private static void UpdateProgress(ThreadWorker thread, int current, int max)
        {
            // current and max are parameters, so the queued delegate reports the values from the
            // time of the call.
            thread.QueueOnMainThread(delegate () { if (OnUpdateProgress != null) { OnUpdateProgress(current, max); } });
        }

        private static void ConvertChapterFile(Chapter chapter, string sourcePath, string destPath)
        {
            string chpSourcePath = Path.Combine(sourcePath, chapter.Name + ".chp");
            string chpmSourcePath = Path.Combine(sourcePath, chapter.Name + ".chpm");
            string pngSourcePath = Path.Combine(sourcePath, chapter.Name + ".png");
            string pngDestPath = Path.Combine(destPath, chapter.Name + ".png");

            // Files are read and written again through Serializer rather than copied byte for
            // byte.
            var chapterData = Serializer.DeserializeObjectFromFile<Chapter>(chpSourcePath, null);
            var metadata = Serializer.DeserializeObjectFromFile<ChapterMetadata>(chpmSourcePath, null);

            string chpDestPath = Path.Combine(destPath, chapter.Name + ".chp");
            string chpmDestPath = Path.Combine(destPath, chapter.Name + ".chpm");

            Serializer.SerializeObjectToFile(chpDestPath, chapterData, null);
            Serializer.SerializeObjectToFile(chpmDestPath, metadata, null);

            // The chapter image is optional and overwrites any existing copy.
            if (File.Exists(pngSourcePath))
                File.Copy(pngSourcePath, pngDestPath, true);
        }

        private static void ConvertLevelFile(Level level, string sourcePath, string destPath)
        {
            // Each level writes its data and metadata files under its own name into the
            // destination levels folder.
            string lvlSourcePath = Path.Combine(sourcePath, level.Name + ".lvl");
            string lvlmSourcePath = Path.Combine(sourcePath, level.Name + ".lvlm");

            var levelData = Serializer.DeserializeObjectFromFile<SerializableLevel>(lvlSourcePath, null);
            var metadata = Serializer.DeserializeObjectFromFile<LevelMetadata>(lvlmSourcePath, null);

            string lvlDestPath = Path.Combine(destPath, level.Name + ".lvl");
            string lvlmDestPath = Path.Combine(destPath, level.Name + ".lvlm");

            Serializer.SerializeObjectToFile(lvlDestPath, levelData, null);
            Serializer.SerializeObjectToFile(lvlmDestPath, metadata, null);
        }

        private static int CountChapterSize(Chapter chapter)
        {
            // Example: three levels, one with an alternate, plus an end cutscene give 2 + 1 + 3 +
            // 1 = 7.
            var size = 2; // Chapter file.
            size += chapter.PlayEndCutscene ? 1 : 0; // Cinematic File.
            foreach (var container in chapter.LevelContainers)
            {
                foreach (var level in container.Levels)
                {
                    size += 1; // For the current loop count.
                    size += level.AlternateLevel != null ? 1 : 0;
                }
            }
            return size;
        }
    }
}
