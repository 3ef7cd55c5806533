using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
    [Fact]
    public void SteamRefusingShowsTheSteamErrorAndLoadsNoFurtherScene()
    {
        var loaded = new List<string>();
        InitManager initManager = InitScene.Load();
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);

        EngineLoop.Run(120);

        Assert.True(InitScene.Field<Canvas>(initManager, "steamErrorCanvas").gameObject.activeSelf);
        Assert.False(InitScene.Field<Canvas>(initManager, "fmodErrorCanvas").gameObject.activeSelf);
        Assert.Empty(loaded);
        Assert.Equal(InitScene.Name, SceneManager.GetActiveScene().name);
    }
}
