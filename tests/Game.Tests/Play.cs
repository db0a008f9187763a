using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, on a new save folder, and runs its commands.
/// </summary>
public static class Play
{
    public static string Save { get; private set; }

    public static void Start()
    {
        Save = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Scene.Build(Save);
        Engine.Run(1f);
    }

    /// <summary>
    /// Starts again on the same save folder, as a second launch of the app.
    /// </summary>
    public static void Restart()
    {
        Engine.Quit();
        Scene.Build(Save);
        Engine.Run(1f);
    }

    public static string Do(string command)
    {
        string result = Commands.Run(command);
        Assert.DoesNotContain("error", result);
        return result;
    }

    public static bool Shown(string name)
    {
        return Commands.Find(name).activeInHierarchy;
    }

    /// <summary>
    /// The picture's tile in that list (the library's by default).
    /// </summary>
    public static UIPaintImageItem Tile(string pic, ScrollRect scroll = null)
    {
        scroll = scroll ?? UIControl.gUIControl.uiLibrary.mScroll;
        return scroll.content.GetComponentsInChildren<UIPaintImageItem>().First(t => t.mDataLevelName == pic);
    }

    /// <summary>
    /// Taps the picture's tile and waits for the board.
    /// </summary>
    public static void Open(string pic, ScrollRect scroll = null)
    {
        Tile(pic, scroll).OnClick();
        Do("wait 3");
    }
}
