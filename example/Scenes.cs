/*
 * Builds every scene in code: Register hands Host the build list, pairing each scene name with a
 * method that creates that scene's objects when Host loads it. Make and Box are the helpers all
 * the builders share, and the static Data instance is passed to the logo, LevelManager and
 * LevelSelect components so they all work on one object. Level lays out the same top-down board
 * for every numbered level; for Infinity it adds a spawner fed with Enemy and Shield prefabs
 * instead of the key and exit.
 */
using System.Linq;
using Colorful;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The engine's part: the build list, and the code that creates each scene's objects (the scene
/// files are not in the sources). One layout serves all 48 levels.
/// </summary>
public static class Scenes
{
    /// <summary>The save asset that logo, LevelManager and LevelSelect share.</summary>
    public static readonly LevelsData Data = new LevelsData();
    /// <summary>
    /// Layer of the side walls; Level also turns it into the view mask 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int Walls = 8;

    /// <summary>
    /// Build indexes follow this order: Logo 0, Menu 1, LevelSelect 2, levels "1" to "48" at 3 to
    /// 50 and Infinity at 51. The Action cast on the first tuple fixes the sequence's element type
    /// so the later lambdas convert to it.
    /// </summary>
    public static void Register() => Host.Scenes(new[] { ("Logo", (System.Action)Logo), ("Menu", Menu), ("LevelSelect", LevelSelect) }
        .Concat(Enumerable.Range(1, 48).Select(i => (i.ToString(), (System.Action)(() => Level(false)))))
        .Append(("Infinity", () => Level(true))).ToArray());

    /// <summary>
    /// A given parent is assigned through Transform.parent, which keeps the world position, so
    /// position is a world position, not one relative to the parent.
    /// </summary>
    public static GameObject Make(string name, Vector3 position, string tag = "Untagged", GameObject parent = null)
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.position = position;
        if (parent != null) g.transform.parent = parent.transform;
        return g;
    }

    /// <summary>
    /// Takes the box's full size, not its half extents, and returns the collider so a caller can
    /// change it further, as the exit does by disabling it.
    /// </summary>
    public static BoxCollider Box(GameObject g, Vector3 size, bool trigger = false)
    {
        var c = g.AddComponent<BoxCollider>();
        c.size = size;
        c.isTrigger = trigger;
        return c;
    }

    static void Logo()
    {
        var g = Make("logo", Vector3.zero);
        var logo = g.AddComponent<logo>();
        logo.a = g.AddComponent<Animator>();
        logo.a.enabled = false;
        logo.gamedata = Data;
    }

    static void Menu()
    {
        Make("Menu", Vector3.zero).AddComponent<Menu>();
        Make("LevelManager", Vector3.zero, "LevelManager").AddComponent<LevelManager>().gamedata = Data;
        var audio = Make("Audio", Vector3.zero, "Audio");
        audio.AddComponent<AudioSource>();
        audio.AddComponent<Audio>();
    }

    static void LevelSelect()
    {
        var g = Make("LevelSelect", Vector3.zero);
        g.AddComponent<Animator>().clipLength = 0.5f;
        var select = g.AddComponent<LevelSelect>();
        select.gamedata = Data;
        select.Cam = Make("Main Camera", Vector3.zero, "MainCamera").AddComponent<Camera>();
        select.ShareCam = Make("ShareCam", Vector3.zero).AddComponent<Camera>();
        select.ShareCam.backgroundColor = Color.blue;
        select.AdPopup = Make("AdPopup", Vector3.zero).AddComponent<EasyTween>();
        select.AdPopup.target = Make("Popup", Vector3.zero);
        select.AdPopup.target.SetActive(false);
        for (int i = 1; i <= 48; i++)
        {
            // Buttons form a grid six wide, with column i % 6 and row i / 6 in integer division: 1
            // lands at (1, 0, 0), 5 at (5, 0, 0), 6 at (0, 0, 1) and 48 at (0, 0, 8).
            var button = Make(i.ToString(), new Vector3(i % 6, 0, i / 6), "Level");
            button.AddComponent<Text>().text = i.ToString();
            Make("Mark", button.transform.position, parent: button).AddComponent<Image>();
        }
    }

    /// <summary>Enemies of Infinity, and of tests.</summary>
    public static GameObject Enemy()
    {
        // The enemy comes back still in the scene, so a caller that wants a prefab passes it to
        // Host.Prefab; its Absorb particle object is made a prefab here at once.
        var e = Make("Enemy", Vector3.zero, "Enemy");
        Box(e, Vector3.one * 0.8f);
        e.AddComponent<NavMeshAgent>();
        e.AddComponent<Enemy>().particles = Host.Prefab(Make("Absorb", Vector3.zero));
        Make("Particles", Vector3.zero, parent: e).AddComponent<ParticleSystem>();
        return e;
    }

    public static GameObject Shield()
    {
        var s = Make("LightShield", Vector3.zero);
        var particles = s.AddComponent<ParticleSystem>();
        var emission = particles.emission;
        emission.rate = new ParticleSystem.MinMaxCurve(0);
        var shape = particles.shape;
        shape.radius = 0.1f;
        s.AddComponent<NavMeshObstacle>().enabled = false;
        Box(s, Vector3.one, true);
        s.AddComponent<LightShield>();
        return s;
    }

    // A level seen from above: the player starts at the bottom, the key is to the right, the exit
    // at the top, walls at the sides.
    static void Level(bool infinity)
    {
        // Euler(90, 0, 0) turns the camera's forward (0, 0, 1) into (0, -1, 0), so from 20 units
        // up it looks straight down on the board.
        var cam = Make("Main Camera", new Vector3(0, 20, 0), "MainCamera");
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        cam.AddComponent<Camera>().orthographicSize = 10;
        cam.AddComponent<BloomOptimized>();
        cam.AddComponent<Antialiasing>();
        cam.AddComponent<Pixelate>().enabled = false;
        // The floor is 20 by 20 and one unit thick, centred at y = -0.5, so its top is at y = 0
        // and the unit-high objects placed at y = 0.5 rest on it.
        Box(Make("Floor", new Vector3(0, -0.5f, 0), "Level"), new Vector3(20, 1, 20));
        // Walls at x = -6 and 6 run 8 units along z, from -4 to 4, so the player's start at z = -6
        // and the exit at z = 7 lie beyond their ends.
        foreach (var x in new[] { -6f, 6f })
        {
            var wall = Make("Wall", new Vector3(x, 0.5f, 0), "Obstacle");
            wall.layer = Walls;
            Box(wall, new Vector3(1, 1, 8));
        }

        var player = Make("Player", new Vector3(0, 0.5f, -6), "Player");
        Box(player, Vector3.one * 0.8f);
        player.AddComponent<NavMeshAgent>();
        var fov = player.AddComponent<FieldOfView>();
        fov.viewMeshFilter = player.AddComponent<MeshFilter>();
        fov.viewRadius = 6;
        fov.viewAngle = 360;
        fov.meshResolution = 1;
        fov.edgeResolveIterations = 4;
        fov.edgeDstThreshold = 0.5f;
        fov.obstacleMask = 1 << Walls;
        var p = player.AddComponent<Player>();
        p.tooltip = Make("Tooltip", player.transform.position, parent: player);
        p.tooltip.SetActive(false);
        var guide = p.tooltip.AddComponent<TooltipAgent>();
        guide.a = p.tooltip.AddComponent<NavMeshAgent>();
        guide.p1 = Make("Trail", player.transform.position, parent: p.tooltip).AddComponent<ParticleSystem>();
        guide.p2 = Make("Glow", player.transform.position, parent: p.tooltip).AddComponent<ParticleSystem>();

        var gm = Make("GameManager", Vector3.zero, "GameManager");
        gm.AddComponent<Animator>();
        var manager = gm.AddComponent<GameManager>();
        manager.LevelName = Make("LevelName", Vector3.zero, parent: gm).AddComponent<Text>();
        manager.WatchIcon = Make("WatchIcon", Vector3.zero, parent: gm).AddComponent<Image>();
        manager.WatchIcon.gameObject.SetActive(false);

        if (infinity)
        {
            var spawner = Make("Spawner", Vector3.zero).AddComponent<InfinitySpawner>();
            spawner.tt = player.transform;
            spawner.LName = manager.LevelName;
            spawner.Enemy = Host.Prefab(Enemy());
            spawner.LightShieldP = Host.Prefab(Shield());
            // Spawn points sit at the corners of squares: i = 0 gives x, z of (-4, -4), 1 gives
            // (4, -4), 2 gives (-4, 4) and 3 gives (4, 4), with 2 in place of 4 for shields.
            // EPosition and LSPosition must already hold at least four slots, or the indexing
            // throws.
            for (int i = 0; i < 4; i++)
            {
                spawner.EPosition[i] = Make("EnemySpawn", new Vector3(i % 2 == 0 ? -4 : 4, 0.5f, i < 2 ? -4 : 4)).transform;
                spawner.LSPosition[i] = Make("ShieldSpawn", new Vector3(i % 2 == 0 ? -2 : 2, 0.5f, i < 2 ? -2 : 2)).transform;
            }
            return;
        }
        var key = Make("Key", new Vector3(4, 0.5f, 0), "Key");
        Box(key, Vector3.one, true);
        key.AddComponent<Key>();
        Make("KeyPoint", key.transform.position, parent: key);
        var exit = Make("Exit", new Vector3(0, 0.5f, 7), "Exit");
        Box(exit, Vector3.one, true).enabled = false;
        exit.AddComponent<ExitDoor>();
        Make("Door", exit.transform.position, parent: exit).AddComponent<Projector>().fieldOfView = 10;
    }
}
