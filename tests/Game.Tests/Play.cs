using System;
using System.IO;
using UnityEngine;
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
}
