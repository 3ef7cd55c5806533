using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine and an empty data folder. The folder is the same for the whole run, since the
/// game keeps the paths it builds under it in static fields.
/// </summary>
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// The process id keeps two test runs on one machine from deleting each other's folder.
    /// </summary>
    protected static readonly string DataRoot = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    protected EngineTest()
    {
        EngineLoop.Reset();
        if (Directory.Exists(DataRoot))
            Directory.Delete(DataRoot, true);
        Application.SetDataRoot(DataRoot);
        // The game's statics outlive an engine reset: clear those that a new start finds unset.
        SteamManager.OnInitFailed = null;
        typeof(BaseComponent).GetField("ApplicationClosing", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
    }

    public void Dispose()
    {
        // Reset again so no object of this test lives on into the next test's constructor.
        EngineLoop.Reset();
    }
}
