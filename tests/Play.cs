// Test helpers: a fresh engine with the Menu loaded (through the scenes example/ builds), a save
// folder of the test's own, and typed commands as the start reads them.
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public static string SaveDir;

    /// <summary>
    /// Starts the game as a new player (or, with keepSave, on the save folder of the run before)
    /// and runs it until the loading overlay has faded (or the given frames).
    /// </summary>
    public static void Start(bool keepSave = false, string player = "Tester", int frames = 320)
    {
        if (!keepSave || SaveDir == null)
        {
            SaveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveDir);
        }
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", SaveDir);
        Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", player);
        Host.Echo = false;
        Scenes.Start();
        Host.Frames(frames);
    }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Program.Run(c);
    }

    public static GameObject Find(string path)
    {
        GameObject g = Host.Find(path);
        Assert.True(g != null, "no active object at " + path);
        return g;
    }

    public static T Get<T>(string path) => Find(path).GetComponent<T>();

    public static float Alpha(string path) => Get<CanvasGroup>(path).alpha;

    public static string SavePath => Path.Combine(SaveDir, "Save.dat");

    public static bool Printed(string text) => Host.Output.Any(l => l.Contains(text));

    public static int Count(string text) => Host.Output.Count(l => l.Contains(text));
}
