using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does Unity's part for the first scene (Init): loads it, creates its objects with the game's real classes and hands
/// InitManager the serialized fields that the scene holds (the two error canvases and the error text).
/// InitManager awakes before SteamManager, so that it hears SteamManager.OnInitFailed.
/// </summary>
public static class InitScene
{
    public const string Name = "Init";

    public static InitManager Load()
    {
        SceneManager.LoadScene(Name);

        var initObject = new GameObject("InitManager");
        initObject.SetActive(false);
        var initManager = initObject.AddComponent<InitManager>();
        Hand(initManager, "steamErrorCanvas", CreateCanvas("SteamErrorCanvas"));
        var fmodErrorCanvas = CreateCanvas("FmodErrorCanvas");
        Hand(initManager, "fmodErrorCanvas", fmodErrorCanvas);
        var fmodErrorText = new GameObject("FmodErrorText");
        fmodErrorText.transform.SetParent(fmodErrorCanvas.transform, false);
        Hand(initManager, "fmodErrorText", fmodErrorText.AddComponent<TextMeshProUGUI>());
        initObject.SetActive(true);

        new GameObject("SteamManager").AddComponent<SteamManager>();
        return initManager;
    }

    public static T Field<T>(InitManager initManager, string name)
    {
        return (T)typeof(InitManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(initManager);
    }

    private static Canvas CreateCanvas(string name)
    {
        return new GameObject(name).AddComponent<Canvas>();
    }

    private static void Hand(InitManager initManager, string name, object value)
    {
        typeof(InitManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(initManager, value);
    }
}
