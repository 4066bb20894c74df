using System;
using System.IO;
using UnityEngine;

/// <summary>Runs the example's scenes in the test process, with PlayerPrefs in a file of its own.</summary>
public static class World
{
    static World()
    {
        Scenes.Register();
        Host.prefsPath = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
    }

    /// <summary>Loads a level as the host would and runs its first frame.</summary>
    public static void Load(int level)
    {
        Host.LoadLevel(level);
        Host.Frame();
    }

    /// <summary>Runs frames in real time until the condition holds; false when the time runs out.</summary>
    public static bool RunUntil(Func<bool> condition, float seconds = 5f)
    {
        var end = Time.realtimeSinceStartup + seconds;
        while (!condition())
        {
            if (Time.realtimeSinceStartup > end) return false;
            Host.Run(1 / 60f);
        }
        return true;
    }
}
