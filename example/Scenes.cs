// The host's scenes, built in code as Unity's scene files would hold them: level 0 the splash,
// level 1 the game, level 2 the database test screen. The tests build the same levels.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    public const int Splash = 0, Game = 1, Database = 2;

    public static void Register()
    {
        Host.RegisterLevel(Splash, () => new GameObject("Splash").AddComponent<global::Splash>());
        Host.RegisterLevel(Game, BuildGame);
        Host.RegisterLevel(Database, () =>
        {
            new GameObject("DatabaseTestGUI").AddComponent<DatabaseTestGUI>();
            new GameObject("HelloEncryptionTest").AddComponent<HelloEncryptionTest>();
        });
    }

    /// <summary>A file shipped in Content/ beside the program.</summary>
    public static string ContentPath(string file) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", file); }

    static GameObject Make(string name, Transform parent, Vector3 localPosition = default(Vector3))
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        return go;
    }
}
