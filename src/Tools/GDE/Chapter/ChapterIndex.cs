/*
 * Indexes chapter files (.chp) and their metadata (.chpm) in one folder and keeps the files and
 * the index in step. Create configures paths and format; each method that writes, moves or deletes
 * files then calls Refresh so Files reflects the folder again. Lookups return the indexed instance
 * or, with fromDisk, a freshly deserialized copy.
 */
using C5;
using System.IO;

public class ChapterIndex : FileIndex<Chapter, ChapterMetadata>
{
	public HashedArrayList<Chapter> Chapters
	{
		get
		{
			return Files;
		}
	}

	public static ChapterIndex Create(LevelManager.SourceMode mode)
	{
		ChapterIndex chapterIndex = new ChapterIndex();
		chapterIndex.LoadFileFromDisk = true;
		chapterIndex.FileExtension = ".chp";
		chapterIndex.MetadataExtension = ".chpm";
		chapterIndex.FilesPath = LevelManager.GetChaptersPath(mode);
		// Every mode except EditorCustomLevels reads and writes binary.
		chapterIndex.UseBinary = mode != LevelManager.SourceMode.EditorCustomLevels;
		chapterIndex.Refresh();
		return chapterIndex;
	}

	/// <summary>
	/// A fromDisk copy is a separate object; Name and Path are copied across because Chapter
	/// excludes them from JSON. Since chapters compare by Id, the copy still matches the indexed
	/// entry.
	/// </summary>
	public Chapter GetChapterById(ulong chapterId, bool fromDisk)
	{
		Chapter chapter = (FilesById.ContainsKey(chapterId) ? FilesById[chapterId] : null);
		if (fromDisk && chapter != null)
		{
			Chapter loadedChapter = Serializer.DeserializeObjectFromFile<Chapter>(chapter.Path, null, UseBinary);
			loadedChapter.Path = chapter.Path;
			loadedChapter.Name = chapter.Name;
			return loadedChapter;
		}
		return chapter;
	}

	/// <summary>
	/// Linear scan by Name; the first match wins.
	/// </summary>
	public Chapter GetChapterByName(string chapterName, bool fromDisk)
	{
		for (int i = 0; i < Files.Count; i++)
		{
			Chapter chapter = Files[i];
			if (chapter.Name == chapterName)
			{
				if (fromDisk)
				{
					Chapter loadedChapter = Serializer.DeserializeObjectFromFile<Chapter>(chapter.Path, null, UseBinary);
					loadedChapter.Path = chapter.Path;
					loadedChapter.Name = chapter.Name;
					return loadedChapter;
				}
				return chapter;
			}
		}
		return null;
	}

	public Chapter CreateChapter(string chapterName)
	{
		FileHelper.CreateDirectoryIfNotExist(FilesPath);
		// The final chapter name comes from the unique file name, so the .chp and .chpm files
		// share a base name even when the requested name was taken.
		string chapterFile = FileHelper.GetUniqueFileName(FilesPath, chapterName + ".chp");
		chapterName = Path.GetFileNameWithoutExtension(chapterFile);
		string filePath = Path.Combine(FilesPath, chapterFile);
		string metaFilePath = Path.Combine(FilesPath, chapterName + ".chpm");
		Chapter chapter = new Chapter();
		chapter.Id = GetNewId();
		chapter.Name = chapterName;
		ChapterMetadata chapterMetadata = new ChapterMetadata();
		chapterMetadata.Id = chapter.Id;
		// The metadata title is the plain, non-localized chapter name.
		chapterMetadata.Title = new LocalizableString
		{
			Localize = false,
			Content = chapterName
		};
		Serializer.SerializeObjectToFile(filePath, chapter, null, UseBinary, !UseBinary);
		Serializer.SerializeObjectToFile(metaFilePath, chapterMetadata, null, UseBinary, !UseBinary);
		Refresh();
		return chapter;
	}

	/// <summary>
	/// Files are named from chapter.Name; the metadata shares the chapter's Title object.
	/// </summary>
	public void SaveChapter(Chapter chapter)
	{
		FileHelper.CreateDirectoryIfNotExist(FilesPath);
		string filePath = Path.Combine(FilesPath, chapter.Name + ".chp");
		string metaFilePath = Path.Combine(FilesPath, chapter.Name + ".chpm");
		ChapterMetadata chapterMetadata = new ChapterMetadata();
		chapterMetadata.Id = chapter.Id;
		chapterMetadata.Title = chapter.Title;
		Serializer.SerializeObjectToFile(filePath, chapter, null, UseBinary, !UseBinary);
		Serializer.SerializeObjectToFile(metaFilePath, chapterMetadata, null, UseBinary, !UseBinary);
		Refresh();
	}

	/// <summary>
	/// Returns false when the chapter is not indexed or the new path fails validation. Moves the
	/// .chp and .chpm files and the .png image when present, then renames and refreshes; File.Move
	/// throws if a target file already exists.
	/// </summary>
	public bool RemameChapter(Chapter chapter, string newName)
	{
		FileHelper.CreateDirectoryIfNotExist(FilesPath);
		if (!Files.Contains(chapter))
		{
			return false;
		}
		string newFilePath = Path.Combine(FilesPath, newName + ".chp");
		if (FileHelper.IsPathValid(newFilePath))
		{
			string newMetaFilePath = Path.Combine(FilesPath, newName + ".chpm");
			string newImagePath = Path.Combine(FilesPath, newName + ".png");
			string oldFilePath = Path.Combine(FilesPath, chapter.Name + ".chp");
			string oldMetaFilePath = Path.Combine(FilesPath, chapter.Name + ".chpm");
			string oldImagePath = Path.Combine(FilesPath, chapter.Name + ".png");
			File.Move(oldFilePath, newFilePath);
			File.Move(oldMetaFilePath, newMetaFilePath);
			if (File.Exists(oldImagePath))
			{
				File.Move(oldImagePath, newImagePath);
			}
			chapter.Name = newName;
			Refresh();
			return true;
		}
		return false;
	}

	public void DeleteChapter(Chapter chapter)
	{
		// Drops the chapter from Files before deleting; File.Delete does not throw for a missing
		// file, and the image is optional.
		Files.Remove(chapter);
		FileHelper.CreateDirectoryIfNotExist(FilesPath);
		string filePath = Path.Combine(FilesPath, chapter.Name + ".chp");
		string metaFilePath = Path.Combine(FilesPath, chapter.Name + ".chpm");
		string imagePath = Path.Combine(FilesPath, chapter.Name + ".png");
		File.Delete(filePath);
		File.Delete(metaFilePath);
		if (File.Exists(imagePath))
		{
			File.Delete(imagePath);
		}
		Refresh();
	}

	/// <summary>
	/// Returns the chapter after this one in index order, or null for the last.
	/// </summary>
	public Chapter GetNextChapter(Chapter chapter)
	{
		int nextIndex = Files.IndexOf(chapter) + 1;
		if (Files.IsIndexValid(nextIndex))
		{
			return Files[nextIndex];
		}
		return null;
	}
}
