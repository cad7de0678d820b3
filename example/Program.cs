using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays a short session as a player would, doing the engine's part: it feeds touches
/// and frames and calls what the scenes' animations and buttons would. The save lives in the
/// program's folder, so the next run goes on from it.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");
        Scenes.Register();
        Host.Load("Logo");
        Host.Run(1);
        Report("Save at start");
        Find<logo>("logo").load();
        Host.Step();
        Find<Menu>("Menu").Play();
        Host.Run(0.1f);
        Find<LevelSelect>("LevelSelect").LoadLevel(1);
        Host.Run(1);
        Console.WriteLine("Playing level " + SceneManager.GetActiveScene().name);
        var player = GameObject.FindGameObjectWithTag("Player").transform;
        Touch(new Vector3(4, 0, 0));
        Host.Run(3);
        Console.WriteLine("Key taken: " + (GameObject.FindGameObjectWithTag("Key") == null) + ", player at " + player.position);
        Touch(new Vector3(0, 0, 7));
        var triggers = Find<Animator>("GameManager").triggers;
        for (int i = 0; i < 300 && !triggers.Contains("next"); i++) Host.Step();
        Console.WriteLine("Level finished: " + triggers.Contains("next") + ", player at " + player.position);
        Find<GameManager>("GameManager").LoadNextLevel();
        Host.Run(0.5f);
        Console.WriteLine("Playing level " + SceneManager.GetActiveScene().name);
        Find<GameManager>("GameManager").BackToMenu();
        Host.Run(0.5f);
        Console.WriteLine("Back in " + SceneManager.GetActiveScene().name + ", quitting");
        Host.Press(KeyCode.Escape);
        Host.Step();
        Report("Save at quit");
    }

    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    // One frame's touch on the floor point, seen through the level's camera from above.
    public static void Touch(Vector3 floor)
    {
        float h = Camera.main.orthographicSize * 2, w = h * Screen.width / Screen.height;
        Host.touch = new Vector3((floor.x / w + 0.5f) * Screen.width, (floor.z / h + 0.5f) * Screen.height, 0);
        Host.Step();
        Host.touch = null;
    }

    static void Report(string what)
    {
        var levels = Scenes.Data.data.levelsData;
        Console.WriteLine(what + ": complete [" + string.Join(" ", Enumerable.Range(1, levels.Length).Where(i => levels[i - 1].completed))
            + "], open [" + string.Join(" ", Enumerable.Range(1, levels.Length).Where(i => levels[i - 1].opened)) + "]");
    }
}
