using System;
using System.IO;
using UnityEngine;
using Xunit;
using static SceneParts;

public class WorkshopTests : EngineTest
{
    [Fact]
    public void ChapterMenuShowsTheWorkshopFailureWhenSteamRefuses()
    {
        SteamManager.OnInitFailed = () => { }; // as InitManager does: Steam refuses, and the program goes on without it
        var log = new StringWriter();
        TextWriter console = Console.Error;
        // The workshop failure is reported on standard error, so capture it to assert on.
        Console.SetError(log);
        try
        {
            Create<ChapterMenuManager>("ChapterMenu", null, ("workshopButtonContainer", new GameObject("WorkshopButton")),
                ("chapterContainer", new GameObject("Chapters").AddComponent<RectTransform>()));
        }
        finally
        {
            // Restore the real error stream even if Create throws, so later tests don't write into
            // this log.
            Console.SetError(console);
        }

        Assert.Contains("Cannot retrieve workshop items: k_EResultFail", log.ToString());
    }
}
