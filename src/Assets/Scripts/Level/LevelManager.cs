/*
 * Locates, indexes and edits levels and chapters for several source modes. The static constructor
 * maps each mode to a level folder and a chapter folder, then builds a LevelIndex and a
 * ChapterIndex for each non-custom mode. The custom and workshop modes instead share one pair of
 * indexes, which SetCustomSubFolder creates and changing Mode discards. Most public methods
 * forward to whichever index the current Mode selects, so Mode must be set before they are called.
 * The workshop folder must be supplied through SetWorkshopFolder before workshop paths are
 * resolved.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using SOLVAZO.LevelEditor;

/// <summary>
/// Class that manages levels and chapters.
/// </summary>
[ExecuteInEditMode]
public static class LevelManager
{
    /// <summary>
    /// Built for the non-custom modes only; custom and workshop modes are served by
    /// customLevelIndex and customChapterIndex instead.
    /// </summary>
    private static readonly Dictionary<SourceMode, LevelIndex> LevelIndexes;
    private static readonly Dictionary<SourceMode, ChapterIndex> ChapterIndexes;
    /// <summary>
    /// Base folder per mode; the workshop entries hold null until SetWorkshopFolder assigns them.
    /// </summary>
    private static readonly Dictionary<SourceMode, string> LevelsPaths;
    private static readonly Dictionary<SourceMode, string> ChaptersPaths;
    /// <summary>
    /// Matches any single character that Path.GetInvalidFileNameChars reports for the running
    /// platform, with the set passed through Regex.Escape before it is wrapped in brackets.
    /// </summary>
    private static readonly Regex InvalidCharacters = new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]");

    public static Level CurrentLevel;
    public static Chapter CurrentChapter;

    #region Rebuilds

    /// <summary>
    /// Refreshes the stored indexes of the non-custom modes in place; the custom and workshop
    /// indexes are left untouched.
    /// </summary>
    public static void CleanIndexes()
    {
        foreach (var levelPair in LevelIndexes)
        {
            levelPair.Value.Refresh();
        }
    }

    #endregion

    #region Properties        

    /// <summary>
    /// Selected source mode; the Mode setter also discards the custom indexes whenever it changes.
    /// </summary>
    private static SourceMode mode;
    /// <summary>
    /// Optional folder under the custom or workshop base path, applied only by the path getters
    /// below.
    /// </summary>
    private static string subFolder;
    private static LevelIndex customLevelIndex;
    private static ChapterIndex customChapterIndex;

    /// <summary>
    /// For custom and workshop modes with a subfolder set, levels live in a Levels folder inside
    /// it: with subFolder "Pack", CustomLevels resolves to Custom Levels/Play/Pack/Levels under the
    /// save data path. Other modes, or an empty subfolder, return the base path unchanged.
    /// </summary>
    public static string GetLevelsPath(SourceMode source)
    {
        if (IsCustomLevel(source) && !subFolder.IsNullOrEmpty())
        {
            return Path.Combine(LevelsPaths[source], subFolder + "/Levels");
        }
        return LevelsPaths[source];
    }

    /// <summary>
    /// Chapters of a custom subfolder sit directly in that subfolder, next to its Levels folder,
    /// e.g. Custom Levels/Play/Pack. ignoreSubFolder forces the base folder, which
    /// GetCustomChapters uses to list chapters at the root.
    /// </summary>
    public static string GetChaptersPath(SourceMode source, bool ignoreSubFolder = false)
    {
        if (!ignoreSubFolder && IsCustomLevel(source) && !subFolder.IsNullOrEmpty())
        {
            return Path.Combine(ChaptersPaths[source], subFolder);
        }
        return ChaptersPaths[source];
    }

    /// <summary>
    /// True for CustomLevels and WorkshopLevels, and therefore also for their aliases EditorLocal
    /// and EditorDownloaded.
    /// </summary>
    private static bool IsCustomLevel(SourceMode source)
    {
        return source == SourceMode.CustomLevels || source == SourceMode.WorkshopLevels;
    }

    public static string CurrentLevelsPath
    {
        get { return GetLevelsPath(Mode); }
    }

    public static string CurrentChaptersPath
    {
        get { return GetChaptersPath(Mode); }
    }

    /// <summary>
    /// Custom modes get customLevelIndex, which is null until SetCustomSubFolder has run for the
    /// current mode.
    /// </summary>
    public static LevelIndex LevelIndex
    {
        get
        {
            if (IsCustomLevel(mode))
            {
                return customLevelIndex;
            }
            return LevelIndexes[mode];
        }
    }

    public static ChapterIndex ChapterIndex
    {
        get
        {
            if (IsCustomLevel(mode))
            {
                return customChapterIndex;
            }
            return ChapterIndexes[mode];
        }
    }

    /// <summary>
    /// Assigning a different mode clears both custom indexes, so SetCustomSubFolder must be called
    /// after the mode is set; reassigning the same mode keeps them.
    /// </summary>
    public static SourceMode Mode
    {
        get { return mode; }
        set
        {
            if (mode != value)
            {
                mode = value;
                customLevelIndex = null;
                customChapterIndex = null;
            }
        }
    }

    /// <summary>
    /// Workshop levels and chapters share one base folder; a subfolder, when set, is appended by
    /// the path getters.
    /// </summary>
    public static void SetWorkshopFolder(string folder)
    {
        ChaptersPaths[SourceMode.WorkshopLevels] = folder;
        LevelsPaths[SourceMode.WorkshopLevels] = folder;
    }

    /// <summary>
    /// Rebuilds the custom indexes for the current Mode with the new subfolder, so Mode has to be
    /// set first; a later mode change would discard these indexes.
    /// </summary>
    public static void SetCustomSubFolder(string newSubFolder)
    {
        subFolder = newSubFolder;
        customChapterIndex = ChapterIndex.Create(Mode);
        customLevelIndex = LevelIndex.Create(Mode);
    }

    /// <summary>
    /// Temp implicitly takes the value 4. The last four names are aliases of the first three
    /// values, so for instance EditorLocal equals CustomLevels and shares its folders and indexes.
    /// </summary>
    public enum SourceMode
    {
        OfficialLevels = 0,
        CustomLevels = 1,
        WorkshopLevels = 2,
        EditorCustomLevels = 3,
        Temp,
        Default = OfficialLevels,
        EditorCustomLevelsFile = OfficialLevels,
        EditorLocal = CustomLevels,
        EditorDownloaded = WorkshopLevels
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Both path tables are filled before RebuildIndexes runs last. Official content is read from
    /// the streaming assets folder and everything else from the save data path.
    /// </summary>
    static LevelManager()
    {
        LevelIndexes = new Dictionary<SourceMode, LevelIndex>();
        ChapterIndexes = new Dictionary<SourceMode, ChapterIndex>();

        LevelsPaths = new Dictionary<SourceMode, string>
        {
            {SourceMode.OfficialLevels,     BuildPath(@"Levels/Play", true)},
            {SourceMode.WorkshopLevels,     null},
            {SourceMode.CustomLevels,       BuildPath(@"Custom Levels/Play", false)},
            {SourceMode.EditorCustomLevels, BuildPath(@"Custom Levels/Editor", false)},
            {SourceMode.Temp,               BuildPath(@"Custom Levels/Temp", false)},
        };

        ChaptersPaths = new Dictionary<SourceMode, string>
        {
            {SourceMode.OfficialLevels,     BuildPath(@"Levels/Play/Chapters", true)},
            {SourceMode.WorkshopLevels,     null},
            {SourceMode.CustomLevels,       BuildPath(@"Custom Levels/Play", false)},
            {SourceMode.EditorCustomLevels, BuildPath(@"Custom Levels/Editor/Chapters", false)},
            {SourceMode.Temp,               BuildPath(@"Custom Levels/Temp", false)},
        };

        RebuildIndexes();
    }

    /// <summary>
    /// Discards and recreates the index pair for each non-custom mode. Enum.GetValues also yields
    /// the alias names with their duplicate values, which simply overwrite the same dictionary
    /// entry.
    /// </summary>
    public static void RebuildIndexes()
    {
        LevelIndexes.Clear();
        ChapterIndexes.Clear();

        foreach (SourceMode mode in Enum.GetValues(typeof(SourceMode)))
        {
            if (!IsCustomLevel(mode))
            {
                LevelIndexes[mode] = LevelIndex.Create(mode);
                ChapterIndexes[mode] = ChapterIndex.Create(mode);
            }
        }
    }

    #endregion

    #region Level management

    /// <summary>
    /// Copies an official level and its metadata into the editor folder under newImportName,
    /// replacing any files already there. It then leaves Mode set to EditorCustomLevels and returns
    /// the level looked up from the refreshed editor index.
    /// </summary>
    public static Level ImportOfficialLevel(string levelToImport, string newImportName)
    {
        var officialLevelPath = GetLevelsPath(SourceMode.OfficialLevels);
        var editorLevelPath = GetLevelsPath(SourceMode.EditorCustomLevels);
        // Creates the folders if they are absent so that the existence checks and writes below
        // find a directory.
        Directory.CreateDirectory(officialLevelPath);
        Directory.CreateDirectory(editorLevelPath);

        var newLevelPath = Path.Combine(editorLevelPath, newImportName + ".lvl");
        var newLevelMetaPath = Path.Combine(editorLevelPath, newImportName + ".lvlm");

        // Existing targets are deleted first so the import replaces a level of the same name.
        if (File.Exists(newLevelPath))
            File.Delete(newLevelPath);
        if (File.Exists(newLevelMetaPath))
            File.Delete(newLevelMetaPath);

        // The level and its metadata go through the serializer, being read and then written back,
        // rather than copied as raw files.
        SerializableLevel serializableLevel = Serializer.DeserializeObjectFromFile<SerializableLevel>(Path.Combine(officialLevelPath, levelToImport + ".lvl"));
        LevelMetadata metadata = Serializer.DeserializeObjectFromFile<LevelMetadata>(Path.Combine(officialLevelPath, levelToImport + ".lvlm"));

        Serializer.SerializeObjectToFile(Path.Combine(editorLevelPath, newImportName + ".lvl"), serializableLevel);
        Serializer.SerializeObjectToFile(Path.Combine(editorLevelPath, newImportName + ".lvlm"), metadata);

        // The switch to the editor mode persists after the call, and the refresh lets
        // GetLevelByName see the new files.
        Mode = SourceMode.EditorCustomLevels;
        LevelIndex.Refresh();

        return GetLevelByName(newImportName);
    }

    /// <summary>
    /// Returns false if any character of testName is in the invalid set; an empty name passes.
    /// </summary>
    public static bool IsValidFilename(string testName)
    {
        if (InvalidCharacters.IsMatch(testName))
            return false;

        return true;
    }

    /// <summary>
    /// Temporarily switches Mode to resolve the folder for the given mode. The custom indexes are
    /// saved and restored by hand because the Mode setter nulls them whenever the mode changes.
    /// </summary>
    public static bool IsLevelNameExists(string levelName, SourceMode mode)
    {
        var original = Mode;
        var originalLevelIndex = customLevelIndex;
        var originalChapterIndex = customChapterIndex;
        Mode = mode;
        bool exists = File.Exists(Path.Combine(CurrentLevelsPath, levelName + ".lvl"));
        Mode = original;
        customLevelIndex = originalLevelIndex;
        customChapterIndex = originalChapterIndex;
        return exists;
    }

    /// <summary>
    /// Uses the same save, switch and restore steps as IsLevelNameExists, but checks for a .chp
    /// file in the chapters folder.
    /// </summary>
    public static bool IsChapterNameExists(string chapterName, SourceMode mode)
    {
        var original = Mode;
        var originalLevelIndex = customLevelIndex;
        var originalChapterIndex = customChapterIndex;
        Mode = mode;
        bool exists = File.Exists(Path.Combine(CurrentChaptersPath, chapterName + ".chp"));
        Mode = original;
        customLevelIndex = originalLevelIndex;
        customChapterIndex = originalChapterIndex;
        return exists;
    }

    /// <summary>
    /// Builds the path to the directory used by level manager
    /// </summary>
    private static string BuildPath(string path, bool useStreamingAsset)
    {
        return Path.Combine(useStreamingAsset ? Application.streamingAssetsPath : FileHelper.SaveDataPath, path);
    }

    /// <summary>
    /// These lookups forward to the index of the current Mode, which for custom modes requires
    /// SetCustomSubFolder first.
    /// </summary>
    public static C5.HashedArrayList<Level> GetLevels()
    {
        return LevelIndex.Levels;
    }

    public static C5.HashedArrayList<string> GetLevelNames()
    {
        return LevelIndex.LevelNames;
    }

    public static Dictionary<ulong, Level> GetLevelCollection()
    {
        return LevelIndex.GetLevelCollection();
    }

    public static Level GetLevelById(ulong levelId)
    {
        return LevelIndex.GetLevelById(levelId);
    }

    public static Level GetLevelByName(string levelName)
    {
        return LevelIndex.GetLevelByName(levelName);
    }

    public static bool LevelExists(ulong levelId)
    {
        return LevelIndex.LevelExists(levelId);
    }

    public static bool LevelExists(string levelName)
    {
        return LevelIndex.LevelExists(levelName);
    }

    /// <summary>
    /// The name is trimmed before lookup, so "Tower " and "Tower" are the same level. An existing
    /// level is returned as is instead of creating a duplicate, and a new one gets its id from the
    /// current index.
    /// </summary>
    public static Level CreateLevel(string levelName)
    {
        levelName = levelName.Trim();
        var level = GetLevelByName(levelName);
        if (level == null)
        {
            Level newLevel = new Level
            {
                Id = LevelIndex.GetNewId(),
                Name = levelName
            };

            LevelIndex.CreateLevel(newLevel);
            return newLevel;
        }
        return level;
    }

    /// <summary>
    /// Forwards to the current index's rename, passing keepOrignalLevel through and returning its
    /// result.
    /// </summary>
    public static bool SaveLevelAs(Level level, string newName, bool keepOrignalLevel)
    {
        return LevelIndex.RemameLevel(level, newName, keepOrignalLevel);
    }

    /// <summary>
    /// The name and id overloads resolve the level in the current index first; an unknown name or
    /// id yields null and therefore a false result.
    /// </summary>
    public static bool DeleteLevel(string levelName)
    {
        return DeleteLevel(GetLevelByName(levelName));
    }
    public static bool DeleteLevel(ulong levelId)
    {
        return DeleteLevel(GetLevelById(levelId));
    }
    public static bool DeleteLevel(Level level)
    {
        if (level != null)
        {
            LevelIndex.DeleteLevel(level);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Lists the .chpm metadata files in the custom base folder, ignoring any subfolder, and maps
    /// each listed file to its deserialized metadata. A null listing is treated as empty.
    /// </summary>
    public static Dictionary<string, ChapterMetadata> GetCustomChapters()
    {
        var filenames = FileHelper.ListFilesInDirectory(GetChaptersPath(SourceMode.CustomLevels, true), ".chpm");
        filenames = filenames ?? new List<string>();
        Dictionary<string, ChapterMetadata> data = new Dictionary<string, ChapterMetadata>();
        foreach (var chapterMetaFile in filenames)
        {
            var metadata = Serializer.DeserializeObjectFromFile<ChapterMetadata>(chapterMetaFile);
            data.Add(chapterMetaFile, metadata);
        }
        return data;
    }


    #region Steam workshop functions
    /// <summary>
    /// Subscribes to steam workshop changes which triggers SteamWorkshopManager.QueryCompleted.
    /// </summary>
    /// <param name="onQueryCompleted">Optional callback also set the SteamWorkshopManager.QueryCompleted = onQueryCompleted.</param>
    /// <returns>True if the QueryUGC was successful.</returns>
    public static bool GetSteamWorkshopChapters(Action<SteamWorkshopManager.UgcQueryCompletedEventArgs> onQueryCompleted)
    {
        // A null callback keeps whatever QueryCompleted handler is already set.
        if (onQueryCompleted != null)
        {
            SteamWorkshopManager.Instance.QueryCompleted = onQueryCompleted;
        }
        return SteamWorkshopManager.Instance.QueryInstalledItems();
    }


    #endregion

    #endregion

    #region Chapter management

    public static C5.HashedArrayList<Chapter> GetChapters()
    {
        return ChapterIndex.Chapters;
    }

    public static Chapter CreateChapter(string chapterName)
    {
        return ChapterIndex.CreateChapter(chapterName);
    }

    public static void SaveChapter(Chapter chapter)
    {
        ChapterIndex.SaveChapter(chapter);
    }

    public static void DeleteChapter(Chapter chapter)
    {
        ChapterIndex.DeleteChapter(chapter);
    }

    public static Chapter GetChapterById(ulong chapterId, bool fromDisk = false)
    {
        return ChapterIndex.GetChapterById(chapterId, fromDisk);
    }

    public static Chapter GetChapterByName(string chapterName, bool fromDisk = false)
    {
        return ChapterIndex.GetChapterByName(chapterName, fromDisk);
    }

    #region Live chapters methods


    /// <summary>
    /// The chapter's GetNextLevel writes the chapter holding the next level back into
    /// currentChapter, so nextLevelChapter can differ from the chapter passed in. When there is no
    /// next level, both outputs are null.
    /// </summary>
    public static void GetNextChapterLevel(Chapter currentChapter, Level currentLevel, out Level nextLevel, out Chapter nextLevelChapter)
    {
        ChapterLevel nextChapterLevel;
        if (currentChapter.GetNextLevel(currentLevel.Id, out nextChapterLevel, out currentChapter))
        {
            nextLevelChapter = currentChapter;
            nextLevel = GetLevelById(nextChapterLevel.LevelId);
        }
        else
        {
            nextLevel = null;
            nextLevelChapter = null;
        }
    }

    /// <summary>
    /// Null when the chapter reports no alternate for the current level; otherwise the alternate is
    /// looked up by id in the current level index.
    /// </summary>
    public static void GetAlternateLevel(Chapter currentChapter, Level currentLevel, out Level alternateLevel)
    {
        ChapterLevel nextChapterLevel;
        if (currentChapter.GetAlternateLevel(currentLevel.Id, out nextChapterLevel))
        {
            alternateLevel = GetLevelById(nextChapterLevel.LevelId);
        }
        else
        {
            alternateLevel = null;
        }
    }

    /// <summary>
    /// Does the same as DeleteChapter, forwarding to the current chapter index.
    /// </summary>
    public static void RemoveChapter(Chapter chapter)
    {
        ChapterIndex.DeleteChapter(chapter);
    }

    /// <summary>
    /// Returns the chapter after the given one in the index's order, or null when it is the last
    /// one.
    /// </summary>
    public static Chapter GetNextChapter(Chapter chapter)
    {
        var index = ChapterIndex.Chapters.IndexOf(chapter);

        if (index == ChapterIndex.Chapters.Count - 1)
            return null;

        return ChapterIndex.Chapters[index + 1];
    }

    #endregion

    #endregion
}
