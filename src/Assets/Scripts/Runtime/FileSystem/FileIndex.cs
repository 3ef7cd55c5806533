/*
 * Generic base that mirrors a folder of data files and their companion metadata files into an
 * ordered list and an id-keyed dictionary. Refresh empties both collections, then CheckFiles adds
 * one entry per data file name, with the id taken from metadata or freshly generated.
 * CheckMetadata then writes or corrects each indexed entry's metadata file so that its id matches
 * the dictionary key. Subclasses set the path, the extensions, the binary flag and the load mode
 * before calling Refresh, and use the protected add, remove and lookup helpers.
 */
using System;
using C5;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class FileIndex<TFile, TMeta>
    where TFile : class, IIndexedFile, new()
    where TMeta : class, IMetadata, new()
{
    /// <summary>
    /// Files keeps the sorted order of the folder listing, and FilesById gives lookup by id.
    /// AddFileToIndex and RemoveFileFromIndex update both collections together.
    /// </summary>
    protected HashedArrayList<TFile> Files = new HashedArrayList<TFile>();
    protected Dictionary<ulong, TFile> FilesById = new Dictionary<ulong, TFile>();
    protected string FilesPath;
    protected string FileExtension;
    protected string MetadataExtension;
    protected bool UseBinary;
    /// <summary>
    /// When true, CheckFiles deserializes each data file. When false, it builds an empty TFile from
    /// the name, the path and the metadata id.
    /// </summary>
    protected bool LoadFileFromDisk;

    /// <summary>
    /// Set the path and refresh the list of files.
    /// </summary>
    /// <param name="path">The path for the file list</param>
    public void SetFilesPath(string path)
    {
        // The index reflects the new folder only because Refresh runs right after the path is set.
        FilesPath = path;
        Refresh();
    }

    /// <summary>
    /// Refreshes the list of files.
    /// </summary>
    public void Refresh()
    {
        // Both collections are emptied first, so the name check in CheckFiles only skips
        // duplicates met within the same pass.
        Files.Clear();
        FilesById.Clear();

        // Order matters here: CheckMetadata visits only the entries that CheckFiles has just
        // added.
        CheckFiles();
        CheckMetadata();
    }

    private void CheckFiles()
    {
        foreach (string fileName in GetFileList())
        {
            if (!IsFileInIndex(fileName))
            {
                // Names from GetFileList carry no extension; each extension is appended to build
                // the two paths.
                string metadataFileName = Path.Combine(FilesPath, fileName + MetadataExtension);
                TMeta metadata;
                
                try
                {
                    metadata = GetMetadataFile(metadataFileName);
                }
                catch
                {
                    // A metadata file that fails to read is deleted, so the retry finds no file
                    // and gets null. The id is then generated further down.
                    Debug.LogError("Invalid meta file in file index: " + metadataFileName + ", trying to fix it !");
                    
                    if (File.Exists(metadataFileName))
                        File.Delete(metadataFileName);
                    
                    metadata = GetMetadataFile(metadataFileName);
                }

                string filePath = Path.Combine(FilesPath, fileName + FileExtension);

                try
                {
                    TFile file;
                    
                    // On this path the id comes from the deserialized data itself, and the
                    // metadata id is not applied.
                    if (LoadFileFromDisk)
                    {
                        if (!File.Exists(filePath))
                            continue;
                        
                        file = Serializer.DeserializeObjectFromFile<TFile>(filePath, null, UseBinary);
                        
                        // An empty data file that deserializes to null is skipped quietly. Any
                        // other null result makes the next line throw, and the catch below logs
                        // it.
                        if (file == null && new FileInfo(filePath).Length == 0)
                            continue;
                        
                        file.Name = fileName;
                        file.Path = filePath;
                    }
                    else
                    {
                        // Metadata is null when no metadata file exists, so a new random id is
                        // drawn.
                        file = new TFile()
                        {
                            Id = metadata?.Id ?? this.GetNewId(),
                            Name = fileName,
                            Path = filePath
                        };
                    }

                    this.AddFileToIndex(file);
                }
                catch
                {
                    // The failing file is only logged; the loop goes on with the next name.
                    Debug.LogError("Invalid file in file index: " + filePath);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when the file is missing. A file that deserializes to null becomes a new TMeta
    /// with Id 0. An Id of 0, or one already in the index, is replaced by GetNewId and written
    /// back. Example: if "a" and "b" both hold Id 5, "a" keeps 5, and "b" gets a new id in its
    /// rewritten metadata file.
    /// </summary>
    private TMeta GetMetadataFile(string metadataPath)
    {
        TMeta metadaFile = default(TMeta);
        
        if (File.Exists(metadataPath))
        {
            metadaFile = Serializer.DeserializeObjectFromFile<TMeta>(metadataPath, null, UseBinary);
            
            if (metadaFile == null)
                metadaFile = new TMeta();
            
            if (this.IsFileInIndex(metadaFile.Id) || metadaFile.Id == 0)
            {
                metadaFile.Id = this.GetNewId();
                Serializer.SerializeObjectToFile(metadataPath, metadaFile, null, UseBinary);
            }
        }
        
        return metadaFile;
    }
    
    /// <summary>
    /// Each indexed entry without a metadata file of the same name gets a new one holding its key
    /// and an empty title. An existing file whose Id differs from the key is rewritten. Failures
    /// are logged per entry, and the loop continues.
    /// </summary>
    public void CheckMetadata()
    {
        List<string> metaFiles = GetMetadaList();
        
        foreach (System.Collections.Generic.KeyValuePair<ulong,TFile> kvp in FilesById)
        {
            string metadataPath = Path.Combine(FilesPath, kvp.Value.Name + MetadataExtension);
            
            try
            {
                // metaFiles holds bare names like GetFileList does, so the check is made against
                // the entry's Name.
                if (!metaFiles.Contains(kvp.Value.Name))
                {
                    var metadataFile = new TMeta()
                    {
                        Id = kvp.Key,
                        Title = new LocalizableString()
                    };
                    
                    Serializer.SerializeObjectToFile(metadataPath, metadataFile, null, UseBinary);
                }
                else
                {
                    var metadataFile = Serializer.DeserializeObjectFromFile<TMeta>(metadataPath, null, UseBinary);
                    if (metadataFile.Id != kvp.Key)
                    {
                        metadataFile.Id = kvp.Key;
                        Serializer.SerializeObjectToFile(metadataPath, metadataFile, null, UseBinary);
                    }
                }
            }
            catch
            {
                Debug.LogError("Invalid meta file in file index: " + metadataPath);
            }
        }
    }

    protected bool IsFileInIndex(ulong fileId)
    {
        return FilesById.ContainsKey(fileId);
    }

    protected bool IsFileInIndex(string fileName)
    {
        // Linear scan comparing names exactly.
        return FilesById.Values.Any((file) => { return file.Name == fileName;});
    }

    protected TFile GetFileById(ulong fileId)
    {
        return FilesById.ContainsKey(fileId) ? FilesById[fileId] : default(TFile);
    }

    /// <summary>
    /// Membership in Files uses TFile equality, and membership in FilesById uses the Id. For Level,
    /// both come down to the Id.
    /// </summary>
    protected void AddFileToIndex(TFile file)
    {
        if (!Files.Contains(file))
            Files.Add(file);
        if (!FilesById.ContainsKey(file.Id))
            FilesById.Add(file.Id, file);
    }

    protected void RemoveFileFromIndex(TFile file)
    {
        if (Files.Contains(file))
            Files.Remove(file);
        if (FilesById.ContainsKey(file.Id))
            FilesById.Remove(file.Id);
    }

    
    /// <summary>
    /// Creates a unique id.
    /// </summary>
    /// <returns>The unique id.</returns>
    public ulong GetNewId()
    {
        // Ids are drawn as floats starting at 1, so 0, which GetMetadataFile treats as unset, does
        // not come from here. The loop redraws while the id is already present in FilesById.
        ulong randomId = (ulong)UnityEngine.Random.Range(1f, (float)ulong.MaxValue);
        while (IdExists(randomId))
            randomId = (ulong)UnityEngine.Random.Range(1f, (float)ulong.MaxValue);
        return randomId;
    }

    protected bool IdExists(ulong id)
    {
        return FilesById.ContainsKey(id);
    }

    protected List<string> GetFileList()
    {
        List<string> list;
        // A null result is treated as an empty folder, and the names are sorted so the index order
        // is stable.
        list = FileHelper.ListFilesInDirectory(FilesPath, FileExtension, true);

        if (list == null)
            list = new List<string>();
        
        list.Sort();
        return list;
    }
    
    protected List<string> GetMetadaList()
    {
        List<string> list = FileHelper.ListFilesInDirectory(FilesPath, MetadataExtension, true);
        if (list == null)
            list = new List<string>();
        list.Sort();
        return list;
    }

}
