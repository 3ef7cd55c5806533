/*
 * Builds and queries an index of levels stored as ".lvl" data files with ".lvlm" metadata files,
 * in a folder chosen by source mode, on top of FileIndex. Create sets up the folder and format,
 * refreshes, and then caches the level names. Lookups go through the id dictionary or scan the
 * ordered list. Rename and delete work on the disk files named after the level's Name, then reload
 * the whole index or drop the single entry.
 */
using C5;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class LevelIndex : FileIndex<Level, LevelMetadata>
{
    public HashedArrayList<Level> Levels
    {
        get { return Files; }
    }
    public HashedArrayList<string> LevelNames;

    /// <summary>
    /// Binary serialization is used for every source mode except EditorCustomLevels.
    /// LoadFileFromDisk is false, so Refresh builds Level entries from file names and metadata ids
    /// without reading the level data itself.
    /// </summary>
    public static LevelIndex Create(LevelManager.SourceMode mode)
    {
        var index = new LevelIndex
        {
            LoadFileFromDisk  = false,
            FileExtension     = ".lvl",
            MetadataExtension = ".lvlm",
            FilesPath         = LevelManager.GetLevelsPath(mode),
            UseBinary         = (mode != LevelManager.SourceMode.EditorCustomLevels)
        };
        
        index.Refresh();
        // The names are copied once, in the order of Levels after Refresh.
        index.LevelNames = new HashedArrayList<string>(index.Levels.Count);
        
        foreach (Level level in index.Levels)
            index.LevelNames.Add(level.Name);
        
        return index;
    }

    public bool LevelExists(ulong levelId)
    {
        return this.FilesById.ContainsKey(levelId);
    }

    /// <summary>
    /// Linear scan over all indexed levels, using an exact, case-sensitive name match.
    /// </summary>
    public bool LevelExists(string levelName)
    {
        return this.FilesById.Values.Any((level) => { return level.Name == levelName; });
    }

    /// <summary>
    /// Returns the index's own dictionary rather than a copy, so any change a caller makes alters
    /// the index.
    /// </summary>
    public Dictionary<ulong, Level> GetLevelCollection()
    {
        return FilesById;
    }

    public Level GetLevelById(ulong levelId)
    {
        return FilesById.ContainsKey(levelId) ? FilesById[levelId] : null;
    }

    /// <summary>
    /// Returns the first match in list order, or null if there is none.
    /// </summary>
    public Level GetLevelByName(string levelName)
    {
        for (int i = 0; i < Files.Count; i++)
        {
            Level level = Files[i];
            if (level.Name == levelName)
                return level;
        }
        return null;
    }

    public void CreateLevel(Level level)
    {
        AddFileToIndex(level);
    }

    /// <summary>
    /// Returns false if the level is not indexed, if FileHelper rejects the new path, or if the new
    /// name differs only by letter case. When keepOrignalLevel is set, both files are copied;
    /// otherwise they are moved. On success, the level object is renamed and the index is rebuilt.
    /// </summary>
    public bool RemameLevel(Level level, string newName, bool keepOrignalLevel)
    {
        if (!Files.Contains(level))
            return false;

        string newFilePath = Path.Combine(FilesPath, newName + ".lvl");
        string newMetaFilePath = Path.Combine(FilesPath, newName + ".lvlm");

        if (FileHelper.IsPathValid(newFilePath))
        {
            string oldFilePath = Path.Combine(FilesPath, level.Name + ".lvl");
            string oldMetaFilePath = Path.Combine(FilesPath, level.Name + ".lvlm");

            // Example: renaming "Forest" to "forest" gives equal lowercased paths, so the method
            // returns false before touching any file.
            if (newFilePath.ToLowerInvariant() == oldFilePath.ToLowerInvariant())
                return false;

            // An existing target's data and metadata files are deleted first, because File.Copy
            // and File.Move throw when the destination already exists.
            if ((level.Name.ToLowerInvariant() != newName.ToLowerInvariant()) && File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
                File.Delete(newMetaFilePath );
            }

            if (keepOrignalLevel)
            {
                File.Copy(oldFilePath, newFilePath);
                File.Copy(oldMetaFilePath, newMetaFilePath);
            }
            else
            {
                File.Move(oldFilePath, newFilePath);
                File.Move(oldMetaFilePath, newMetaFilePath);
            }

            // Refresh clears the index and recreates every entry as a new Level object from the
            // folder, so the level passed in is not the instance stored afterwards.
            level.Name = newName;
            Refresh();
            

            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Both files are deleted by name, and File.Delete does not throw when a file is absent. The
    /// entry is then removed from the list and from the id dictionary.
    /// </summary>
    public void DeleteLevel(Level level)
    {
        string filePath = Path.Combine(FilesPath, level.Name + ".lvl");
        string metaFilePath = Path.Combine(FilesPath, level.Name + ".lvlm");
        
        File.Delete(filePath);
        File.Delete(metaFilePath);
        
        RemoveFileFromIndex(level);
    }

}
