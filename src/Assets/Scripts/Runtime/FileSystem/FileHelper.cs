using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// File and folder helpers for the save data (levels, chapters, progression, settings).
/// </summary>
public static class FileHelper
{
    private static readonly char[] InvalidFileNameChars = { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };

    /// <summary>
    /// Folder where the game writes its save data.
    /// </summary>
    public static string SaveDataPath
    {
        get { return Application.persistentDataPath; }
    }

    public static void CreateDirectoryIfNotExist(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    /// <summary>
    /// True if the name can be used as a file name on every platform the game runs on.
    /// </summary>
    public static bool IsFileNameValid(string fileName)
    {
        if (string.IsNullOrWhiteSpace(fileName) || fileName.Trim() != fileName || fileName.EndsWith("."))
        {
            return false;
        }
        foreach (char c in fileName)
        {
            if (c < 32 || Array.IndexOf(InvalidFileNameChars, c) >= 0)
            {
                return false;
            }
        }
        return fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
    }

    /// <summary>
    /// True if the path is well formed and its file name is valid.
    /// </summary>
    public static bool IsPathValid(string path)
    {
        if (string.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        {
            return false;
        }
        try
        {
            Path.GetFullPath(path);
        }
        catch (Exception)
        {
            return false;
        }
        return IsFileNameValid(Path.GetFileName(path));
    }

    /// <summary>
    /// Lists the files with the given extension.
    /// With <paramref name="nameOnly"/>, the names without extension of the files directly in the folder;
    /// otherwise the full paths of the files in the folder and its sub folders.
    /// Returns null if the folder does not exist.
    /// </summary>
    public static List<string> ListFilesInDirectory(string path, string extension, bool nameOnly = false)
    {
        if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
        {
            return null;
        }

        var result = new List<string>();
        var option = nameOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories;
        foreach (string file in Directory.GetFiles(path, "*" + extension, option))
        {
            if (!file.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            result.Add(nameOnly ? Path.GetFileNameWithoutExtension(file) : file);
        }
        return result;
    }

    /// <summary>
    /// Returns a file name that does not exist yet in the folder: "name.ext", else "name (1).ext", "name (2).ext"…
    /// </summary>
    public static string GetUniqueFileName(string path, string fileName)
    {
        string name = Path.GetFileNameWithoutExtension(fileName);
        string extension = Path.GetExtension(fileName);
        string uniqueName = fileName;
        int index = 1;
        while (File.Exists(Path.Combine(path, uniqueName)))
        {
            uniqueName = name + " (" + index + ")" + extension;
            index++;
        }
        return uniqueName;
    }

    /// <summary>
    /// Copies a folder with its files and sub folders, overwriting the files already there.
    /// </summary>
    public static void CopyDirectory(string sourcePath, string destinationPath)
    {
        CreateDirectoryIfNotExist(destinationPath);
        foreach (string file in Directory.GetFiles(sourcePath))
        {
            string destinationFile = Path.Combine(destinationPath, Path.GetFileName(file));
            if (File.Exists(destinationFile))
            {
                File.SetAttributes(destinationFile, FileAttributes.Normal);
            }
            File.Copy(file, destinationFile, true);
            File.SetAttributes(destinationFile, File.GetAttributes(destinationFile) & ~FileAttributes.ReadOnly);
        }
        foreach (string directory in Directory.GetDirectories(sourcePath))
        {
            CopyDirectory(directory, Path.Combine(destinationPath, Path.GetFileName(directory)));
        }
    }

    /// <summary>
    /// Moves a folder; if the destination already exists, the content is merged into it.
    /// </summary>
    public static void MoveDirectory(string sourcePath, string destinationPath)
    {
        if (Directory.Exists(destinationPath))
        {
            CopyDirectory(sourcePath, destinationPath);
            Directory.Delete(sourcePath, true);
        }
        else
        {
            Directory.Move(sourcePath, destinationPath);
        }
    }
}
