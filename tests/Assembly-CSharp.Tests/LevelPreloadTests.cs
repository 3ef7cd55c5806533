using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// A level started in the game scene is preloaded on a ThreadWorker; the scene's start is LevelCompletionTests.PlayLevel.
public partial class LevelCompletionTests
{
    [Fact]
    public void GameSceneStartedOnALevelWithNoFileLogsTheErrorAndKeepsRunning()
    {
        // Console.Error is captured, and the wrapper is synchronized because the preload's
        // ThreadWorker writes its failure from another thread.
        TextWriter console = Console.Error;
        var log = new StringWriter();
        Console.SetError(TextWriter.Synchronized(log));
        try
        {
            Chapter chapter = LevelManager.CreateChapter("Chapter 1");
            chapter.AddLevelToContainer(chapter.AddLevelContainer(), new ChapterLevel(9)); // a level of the chapter whose file is gone
            (GameManager game, _) = PlayLevel(new Level { Id = 9, Name = "Nowhere" }, chapter, settings => settings.HideObjective = true);
            EngineLoop.Frame(); // GameManager.Start starts the preload on its worker
            for (int i = 0; i < 200 && UnityEngine.Object.FindObjectOfType<ThreadUpdater>() != null; i++) // the preload's worker, until its job ends
            {
                // The sleep gives the worker thread time to run, for at most about 200 × 5 ms of
                // sleeping.
                Thread.Sleep(5);
                EngineLoop.Frame();
            }
            // After the failure the game must run 30 more frames, each one counted.
            int frame = Time.frameCount;
            EngineLoop.Run(30);

            Assert.Null(UnityEngine.Object.FindObjectOfType<ThreadUpdater>());
            Assert.Contains(".lvl not found", log.ToString()); // GameManager.Load
            Assert.Contains("at LevelPreloader.PreloadLevel", log.ToString()); // the preload's failure, logged by its ThreadWorker
            Assert.Equal(frame + 30, Time.frameCount);
            // Unity's == is false for a destroyed object, so this checks that the GameManager was
            // not destroyed.
            Assert.True(game != null);
        }
        finally
        {
            // The console is restored even when an assertion fails, so later tests do not write
            // into this log.
            Console.SetError(console);
        }
    }
}
