/*
 * Keeps the player's chapter and level completion and saves it through SettingsFile. There are two
 * copies, one for the default campaign and one for custom or workshop levels, and Current and
 * CurrentFile choose between them by LevelManager.Mode at call time. The static constructor loads
 * only the default save. The custom copy stays null until LoadCustomProgression runs. Every query
 * or change goes through GetChapterCompletion. Changes then call Save, which writes the current
 * file and reports completion counts to OnSaveProgression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IO = System.IO;


public class PlayerProgression {
    private static PlayerProgression defaultProgression;
    private static PlayerProgression customProgression;
    private static SettingsFile progressionFile;
    private static SettingsFile customProgressionfile;
    /// <summary>
    /// Receives the level and challenge completion counts after each Save.
    /// </summary>
    public static Action<int, int> OnSaveProgression;
    public List<ChapterCompletion> UnlockedChapters = new List<ChapterCompletion>();
    public float TimePlayed;
    public int Progression;

    public static void UnlockAllLevels() {
        foreach (var chap in LevelManager.GetChapters()) {
            foreach (var lvl in chap.LevelContainers) {
                // Passing save false defers writing until the single Save after the loops.
                RegisterLevelCompletion(chap, lvl, false, false);
            }
        }

        Save();
    }

    public static void UnlockChapter(string chapterName) {
        // An unknown name logs an error and returns before any save.
        var chap = LevelManager.GetChapterByName(chapterName, false);

        if (chap == null) {
            UnityEngine.Debug.LogErrorFormat("Cannot unlock chatpter {0}, chapter not found.", chapterName);
            return;
        }

        foreach (var lvl in chap.LevelContainers) {
            RegisterLevelCompletion(chap, lvl, false, false);
        }

        Save();
    }

    public static PlayerProgression Current {
        get {
            // Switching mode between calls switches which progression is read and written.
            return LevelManager.Mode == LevelManager.SourceMode.Default ? defaultProgression : customProgression;
        }

        private set {
            if (LevelManager.Mode == LevelManager.SourceMode.Default) {
                defaultProgression = value;
            }
            else {
                customProgression = value;
            }
        }
    }

    private static SettingsFile CurrentFile {
        get {
            return LevelManager.Mode == LevelManager.SourceMode.Default ? progressionFile : customProgressionfile;
        }

        set {
            if (LevelManager.Mode == LevelManager.SourceMode.Default) {
                progressionFile = value;
            }
            else {
                customProgressionfile = value;
            }
        }
    }

    static PlayerProgression() {
        // Migrating beta save to final save without having a nuge to the save file content
        var savePath = IO.Path.Combine(FileHelper.SaveDataPath, "Save.sav");
        var betaSavePath = IO.Path.Combine(FileHelper.SaveDataPath, "Save_Beta.sav");
        // The beta save replaces Save.sav when it is newer, or when Save.sav is absent. It is then
        // deleted, so this happens at most once per beta file.
        if ((IO.File.Exists(betaSavePath) && IO.File.GetLastWriteTime(betaSavePath) > IO.File.GetLastWriteTime(savePath)) ||
            (IO.File.Exists(betaSavePath) && !IO.File.Exists(savePath))) {
            IO.File.Copy(betaSavePath, savePath, true);
            IO.File.Delete(betaSavePath);
        }

        // Only the default progression is loaded here.
        progressionFile = new SettingsFile(FileHelper.SaveDataPath, "Save.sav");
        Load(progressionFile, out defaultProgression);
    }

    public void AddTimePlayed(float time) {
        this.TimePlayed = this.TimePlayed + time;
    }

    public static bool IsLevelUnlocked(Chapter chapter, ChapterLevelContainer level) {
        // A chapter that has no record yet gets an empty one, so even queries add entries to
        // Current.
        return GetChapterCompletion(chapter.Id).IsLevelUnlocked(level);
    }

    public static bool IsLevelChallengeComplete(Chapter chapter, ChapterLevelContainer level) {
        return GetChapterCompletion(chapter.Id).IsLevelChallengeComplete(level);
    }

    public static bool IsLevelFinished(Chapter chapter, ChapterLevelContainer level) {
        // A null level reports false before any chapter record is looked up.
        if (level == null)
            return false;

        return GetChapterCompletion(chapter.Id).IsLevelFinished(level);
    }

    public static bool IsLevelPlayed(Chapter chapter, ChapterLevelContainer level) {
        if (level == null)
            return false;

        return GetChapterCompletion(chapter.Id).IsLevelPlayed(level);
    }

    public void GetChallengeData(out int total, out int completed) {
        var chapters = LevelManager.GetChapters();
        var unlockedChapters = UnlockedChapters;
        // In both methods the total is the summed MainLevelCount of every chapter. The completed
        // count sums every stored record, hidden chapters included.
        total = chapters.Sum(chapter => chapter.MainLevelCount);
        completed = unlockedChapters.Sum(chapterCompletion => chapterCompletion.UnlockedChallenges);
    }

    public void GetLevelData(out int total, out int completed) {
        var chapters = LevelManager.GetChapters();
        var unlockedChapters = UnlockedChapters;
        total = chapters.Sum(chapter => chapter.MainLevelCount);
        completed = unlockedChapters.Sum(chapterCompletion => chapterCompletion.FinishedLevels);
    }

    public static bool IsChapterUnlocked(Chapter chapter) {
        // A chapter counts as unlocked when its first level is.
        return IsLevelUnlocked(chapter, chapter.FirstLevel);
    }

    public static bool IsChapterFinished(Chapter chapter) {
        // A chapter with no main levels is never reported as finished.
        return chapter.MainLevelCount != 0 && chapter.LevelContainers.All(level => IsLevelFinished(chapter, level));
    }

    public static void UnlockLevel(Chapter currentChapter, ChapterLevelContainer level, bool save = true) {
        // A null chapter is ignored and nothing is saved.
        if (currentChapter == null)
            return;

        var chapter = GetChapterCompletion(currentChapter.Id);

        if (chapter == null)
            return;

        chapter.UnlockLevel(level);

        if (save) {
            Save();
        }
    }

    public static void RegisterLevelCompletion(Chapter currentChapter, ChapterLevelContainer level, bool challengeComplete, bool save = true) {
        if (currentChapter == null)
            return;
        var chapter = GetChapterCompletion(currentChapter.Id);

        if (chapter == null)
            return;

        chapter.RegisterLevelCompletion(level, challengeComplete);

        if (save)
            Save();
    }

    public static void RegisterLevelAsPlayed(Chapter currentChapter, ChapterLevelContainer level, bool save = true) {
        if (currentChapter == null)
            return;
        var chapter = GetChapterCompletion(currentChapter.Id);

        if (chapter == null)
            return;

        chapter.RegisterLevelAsPlayed(level);

        if (save)
            Save();
    }

    private static ChapterCompletion GetChapterCompletion(ulong chapterId) {
        // Null entries are skipped, and the first record with a matching id is used.
        var chapter = Current.UnlockedChapters.FirstOrDefault(unlockedChapter => unlockedChapter != null && unlockedChapter.ChapterId == chapterId);

        if (chapter == null) {
            chapter = new ChapterCompletion(chapterId);
            Current.UnlockedChapters.Add(chapter);
        }

        return chapter;
    }

    private static void GetCompletionCount(out int levelCompletion, out int challengeCompletion) {
        var chapters = LevelManager.GetChapters();

        var numberOfChapter = 0;
        levelCompletion = 0;
        challengeCompletion = 0;

        foreach (var chapter in chapters) {
            // Chapters named Chapter 5 and hidden chapters are left out of the reported counts.
            if (chapter.Name == "Chapter 5" || !chapter.Visible)
                continue;
            var chap = GetChapterCompletion(chapter.Id);
            levelCompletion += chap.FinishedLevels;
            challengeCompletion += chap.UnlockedChallenges;
            numberOfChapter++;
        }

        if (numberOfChapter <= 0) {
            levelCompletion = challengeCompletion = 0;
            return;
        }
    }

    public static void LoadCustomProgression(string chapterFolder) {
        // Workshop mode uses its own folder, and any other mode uses the custom folder. Example:
        // folder MyChapter in workshop mode gives SaveDataPath/Workshop
        // Levels/Progression/MyChapter/Save.sav.
        var workFolder = LevelManager.Mode == LevelManager.SourceMode.WorkshopLevels ? "Workshop Levels/Progression/" : "Custom Levels/Progression/";
        var progressionPath = IO.Path.Combine(FileHelper.SaveDataPath, workFolder + chapterFolder);

        if (!IO.Directory.Exists(progressionPath)) {
            IO.Directory.CreateDirectory(progressionPath);
        }

        customProgressionfile = new SettingsFile(progressionPath, "Save.sav");
        Load(customProgressionfile, out customProgression);
    }

    private static void Load(SettingsFile from, out PlayerProgression to) {
        // A file that fails to load or clean is logged and deleted. The recursive call then takes
        // the missing-file branch and writes a fresh progression.
        if (from.Exists()) {
            try {
                to = from.Load<PlayerProgression>();
                to.CleanSave();
            }
            catch (Exception e) {
                UnityEngine.Debug.LogException(e);
                from.Delete();
                Load(from, out to);
                return;
            }
        }
        else {
            to = new PlayerProgression();
            from.Save(to);
        }

        foreach (var chapter in to.UnlockedChapters) {
            chapter.Load();
        }
    }

    private void CleanSave() {
        foreach (var chapter in this.UnlockedChapters) {
            // A resolved Chapter refreshes the stored id. An unresolved record with a nonzero id
            // is looked up by that id.
            if(chapter.Chapter != null)
                chapter.ChapterId = chapter.Chapter.Id;

            if (chapter.Chapter == null && chapter.ChapterId != 0)
                chapter.Chapter = LevelManager.GetChapterById(chapter.ChapterId, false);
        }
    }

    public static void Save() {
        // After Reset, or when nothing was loaded, a fresh empty progression is created and
        // written.
        if (Current == null) {
            Current = new PlayerProgression();
        }

        CurrentFile.Save(Current);

        if (OnSaveProgression != null) {
            int levelCompletion, challengeCompletion;
            GetCompletionCount(out levelCompletion, out challengeCompletion);
            OnSaveProgression.Invoke(levelCompletion, challengeCompletion);
        }
    }

    public static void Reset() {
        // Only the progression of the current mode is reset, and its file is overwritten with an
        // empty one.
        Current = null;
        Save();
    }
}
