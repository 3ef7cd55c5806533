using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: a console host that does Unity's part. It loads the first scene (Init) with its real objects and runs the
/// engine stand-in's player loop, printing what the game logs, until Application.Quit() is called or the frame count
/// given as the first argument (default 600, ten seconds of game time) runs out.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        InitScene.Load();
        int ran = EngineLoop.Run(frames);
        Console.WriteLine("Player: stopped after " + ran + " frames in scene '" + SceneManager.GetActiveScene().name + "'.");
        // Nothing is drawn here: name the canvases that the screen would show.
        var shown = UnityEngine.Object.FindObjectsOfType<Canvas>().Select(canvas => canvas.name);
        Console.WriteLine("Player: canvases shown: " + string.Join(", ", shown) + ".");
        return 0;
    }
}
