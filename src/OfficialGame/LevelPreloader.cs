/*
 * Holds two deserialized levels, a current one and a next one, each read as a .lvl level file plus
 * a .lvlm metadata file from LevelManager.CurrentLevelsPath. The synchronous calls read the files
 * at once. The Async variants run the same call through a ThreadWorker and pass the resulting slot
 * to onComplete, or call it right away when the slot already holds that level.
 * MoveNextLevelToCurrent promotes the next slot into the current one.
 */
using System;
using System.IO;

public class LevelPreloader
{
    public class Data
    {
        public SerializableLevel LevelFile;
        public LevelMetadata LevelMetadataFile;
        public Level Level;
    }

    private Data currentLevel;
    private Data nextLevel;


    public Data CurrentLevel
    {
        get
        {
            return this.currentLevel;
        }
    }

    /// <summary>
    /// Always rereads the files, even for the level already held. A null level leaves the slot
    /// unchanged and returns it. The level is fetched again by Id, so the stored Level is
    /// LevelManager's own instance.
    /// </summary>
    public Data PreloadCurrentLevel(Level level, bool useBinary = false)
    {
        if (level != null)
        {
            level = LevelManager.GetLevelById(level.Id);
            currentLevel = PreloadLevel(level, useBinary);
        }

        return CurrentLevel;
    }

    /// <summary>
    /// Installs already deserialized data without reading any file.
    /// </summary>
    public void SetCurrentLevel(Level level, SerializableLevel levelFile, LevelMetadata metadata)
    {
        this.currentLevel = new Data
        {
            Level = LevelManager.GetLevelById(level.Id),
            LevelFile = levelFile,
            LevelMetadataFile = metadata,
        };
    }

    public Data PreloadNextLevel(Level level, bool useBinary = false)
    {
        if (level != null)
        {
            // Rereads only when the slot is empty or holds a level that is not Equal to this one.
            if (nextLevel == null || !nextLevel.Level.Equals(level))
            {
                level = LevelManager.GetLevelById(level.Id);
                nextLevel = PreloadLevel(level, useBinary);
            }
        }

        return nextLevel;
    }

    /// <summary>
    /// A level named Forest, for example, is read from Forest.lvl and Forest.lvlm in the current
    /// levels path.
    /// </summary>
    private Data PreloadLevel(Level level, bool useBinary)
    {
        return new Data
        {
            Level = level,
            LevelFile = Serializer.DeserializeObjectFromFile<SerializableLevel>(Path.Combine(LevelManager.CurrentLevelsPath, level.Name + ".lvl"), null, useBinary),
            LevelMetadataFile = Serializer.DeserializeObjectFromFile<LevelMetadata>(Path.Combine(LevelManager.CurrentLevelsPath, level.Name + ".lvlm"), null, useBinary),
        };

    }

    public void PreloadCurrentLevelAsync(Level level, bool force = false, bool useBinary = false, Action<Data> onComplete = null)
    {
        if (level == null)
        {
            UnityEngine.Debug.Log("LevelPreloader: No Level to preload");
        }
        else
        {
            // force empties the slot, so the check below always starts a reload.
            if (force)
            {
                currentLevel = null;
            }

            if (currentLevel == null || !currentLevel.Level.Equals(level))
            {
                // preload current level
                var worker = new ThreadWorker
                {
                    Execute = () => { PreloadCurrentLevel(level, useBinary); },
                    OnComplete = () => 
                    {
                        if (onComplete != null)
                        {
                            onComplete(currentLevel);
                        }
                    }
                };
                worker.Start();
            }
            else
            {
                // Already loaded: the callback runs immediately, before this method returns.
                if (onComplete != null)
                {
                    onComplete(currentLevel);
                }
            }
        }
    }

    public void PreloadNextLevelAsync(Level level, bool force = false, bool useBinary = false, Action<Data> onComplete = null)
    {
        if (level == null)
        {
            UnityEngine.Debug.Log("LevelPreloader: No Level to preload");
        }
        else
        {
            if (force)
            {
                nextLevel = null;
            }

            if (nextLevel == null || !nextLevel.Level.Equals(level))
            {
                // preload next level
                var worker = new ThreadWorker
                {
                    Execute = () => { PreloadNextLevel(level, useBinary); },
                    OnComplete = () => 
                    {
                        if (onComplete != null)
                        {
                            onComplete(nextLevel);
                        }
                    }
                };
                worker.Start();
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete(nextLevel);
                }
            }
        }
    }

    public void UnloadCurrentLevel()
    {
        this.currentLevel = null;
    }

    public void UnloadNextLevel()
    {
        nextLevel = null;
    }

    /// <summary>
    /// The next slot is emptied after promotion, so a following PreloadNextLevel call reads its
    /// files again.
    /// </summary>
    public void MoveNextLevelToCurrent()
    {
        currentLevel = nextLevel;
        UnloadNextLevel();
    }

    public bool IsNextLevel(Level level)
    {
        return nextLevel != null && nextLevel.Level.Equals(level);
    }
}
