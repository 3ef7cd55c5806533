using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty engine whose data folder is a new temporary folder.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataRoot = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        EngineLoop.Reset();
        Application.SetDataRoot(DataRoot);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        if (Directory.Exists(DataRoot))
            Directory.Delete(DataRoot, true);
    }
}
