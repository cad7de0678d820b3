using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game as the example starts it, once for the whole run: the scripts' statics live as long as
/// the process, as in Unity, so each test goes on from what the earlier ones left.
/// </summary>
static class Game
{
    static bool booted;

    public static LevelManager Boot()
    {
        if (!booted)
        {
            booted = true;
            Scenes.Register();
            NewSave();
            Host.Load("Logo");
            Host.Step();
            Find<logo>("logo").load();
            // The second frame runs Menu's Start, which sets Menu's statics from the settings.
            Host.Step();
            Host.Step();
        }
        return Find<LevelManager>("LevelManager");
    }

    public static string NewSave() => Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());

    /// <summary>A new save with 48 levels, only the first opened.</summary>
    public static LevelManager Fresh()
    {
        var lm = Boot();
        NewSave();
        Scenes.Data.LoadData();
        return lm;
    }

    /// <summary>Loads the scene at the frame's end and runs its first frame.</summary>
    public static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Step();
        Host.Step();
    }

    /// <summary>Level n as the level select opens it.</summary>
    public static Player Level(int n)
    {
        Load("LevelSelect");
        Load(n.ToString());
        return Find<Player>("Player");
    }

    /// <summary>Whether the save on disk has the level (0-based) opened.</summary>
    public static bool Saved(int level)
    {
        var saved = new LevelsData();
        saved.LoadData();
        return saved.data.levelsData[level].opened;
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    public static string Scene => SceneManager.GetActiveScene().name;

    public static string Printed(Action action)
    {
        var was = Console.Out;
        var s = new StringWriter();
        Console.SetOut(s);
        try { action(); }
        finally { Console.SetOut(was); }
        return s.ToString();
    }
}
