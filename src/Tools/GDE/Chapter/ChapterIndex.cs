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
		chapterIndex.UseBinary = mode != LevelManager.SourceMode.EditorCustomLevels;
		ChapterIndex chapterIndex2 = chapterIndex;
		chapterIndex2.Refresh();
		return chapterIndex2;
	}

	public Chapter GetChapterById(ulong chapterId, bool fromDisk)
	{
		Chapter chapter = (FilesById.ContainsKey(chapterId) ? FilesById[chapterId] : null);
		if (fromDisk && chapter != null)
		{
			Chapter chapter2 = Serializer.DeserializeObjectFromFile<Chapter>(chapter.Path, null, UseBinary);
			chapter2.Path = chapter.Path;
			chapter2.Name = chapter.Name;
			return chapter2;
		}
		return chapter;
	}

	public Chapter GetChapterByName(string chapterName, bool fromDisk)
	{
		for (int i = 0; i < Files.Count; i++)
		{
			Chapter chapter = Files[i];
			if (chapter.Name == chapterName)
			{
				if (fromDisk)
				{
					Chapter chapter2 = Serializer.DeserializeObjectFromFile<Chapter>(chapter.Path, null, UseBinary);
					chapter2.Path = chapter.Path;
					chapter2.Name = chapter.Name;
					return chapter2;
				}
				return chapter;
			}
		}
		return null;
	}

	public Chapter CreateChapter(string chapterName)
	{
		FileHelper.CreateDirectoryIfNotExist(FilesPath);
		string chapterFile = FileHelper.GetUniqueFileName(FilesPath, chapterName + ".chp");
		chapterName = Path.GetFileNameWithoutExtension(chapterFile);
		string path = Path.Combine(FilesPath, chapterFile);
		string path2 = Path.Combine(FilesPath, chapterName + ".chpm");
		Chapter chapter = new Chapter();
		chapter.Id = GetNewId();
		chapter.Name = chapterName;
		Chapter obj = chapter;
		ChapterMetadata chapterMetadata = new ChapterMetadata();
		chapterMetadata.Id = obj.Id;
		chapterMetadata.Title = new LocalizableString
		{
			Localize = false,
			Content = chapterName
		};
		ChapterMetadata obj2 = chapterMetadata;
		Serializer.SerializeObjectToFile(path, obj, null, UseBinary, !UseBinary);
		Serializer.SerializeObjectToFile(path2, obj2, null, UseBinary, !UseBinary);
		Refresh();
		return obj;
	}

	public void SaveChapter(Chapter chapter)
	{
		FileHelper.CreateDirectoryIfNotExist(FilesPath);
		string path = Path.Combine(FilesPath, chapter.Name + ".chp");
		string path2 = Path.Combine(FilesPath, chapter.Name + ".chpm");
		ChapterMetadata chapterMetadata = new ChapterMetadata();
		chapterMetadata.Id = chapter.Id;
		chapterMetadata.Title = chapter.Title;
		ChapterMetadata obj = chapterMetadata;
		Serializer.SerializeObjectToFile(path, chapter, null, UseBinary, !UseBinary);
		Serializer.SerializeObjectToFile(path2, obj, null, UseBinary, !UseBinary);
		Refresh();
	}

	public bool RemameChapter(Chapter chapter, string newName)
	{
		FileHelper.CreateDirectoryIfNotExist(FilesPath);
		if (!Files.Contains(chapter))
		{
			return false;
		}
		string text = Path.Combine(FilesPath, newName + ".chp");
		if (FileHelper.IsPathValid(text))
		{
			string path = Path.Combine(FilesPath, newName + ".chpm");
			string path2 = Path.Combine(FilesPath, newName + ".png");
			string text2 = Path.Combine(FilesPath, chapter.Name + ".chp");
			string path3 = Path.Combine(FilesPath, chapter.Name + ".chpm");
			string path4 = Path.Combine(FilesPath, chapter.Name + ".png");
			File.Move(text2, text);
			File.Move(path3, path);
			if (File.Exists(path4))
			{
				File.Move(path4, path2);
			}
			chapter.Name = newName;
			Refresh();
			return true;
		}
		return false;
	}

	public void DeleteChapter(Chapter chapter)
	{
		Files.Remove(chapter);
		FileHelper.CreateDirectoryIfNotExist(FilesPath);
		string path = Path.Combine(FilesPath, chapter.Name + ".chp");
		string path2 = Path.Combine(FilesPath, chapter.Name + ".chpm");
		string path3 = Path.Combine(FilesPath, chapter.Name + ".png");
		File.Delete(path);
		File.Delete(path2);
		if (File.Exists(path3))
		{
			File.Delete(path3);
		}
		Refresh();
	}

	public Chapter GetNextChapter(Chapter chapter)
	{
		int num = Files.IndexOf(chapter) + 1;
		if (Files.IsIndexValid(num))
		{
			return Files[num];
		}
		return null;
	}
}
