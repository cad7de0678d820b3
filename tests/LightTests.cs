/*
 * Checks the light side of the game: the player's view mesh and how eco mode sets its resolution,
 * the shadow mesh, and the frame-rate watchdog that turns camera effects off. It also covers retro
 * pixelation, the hardcore light timer, shields and the infinity level. Effect switches are static
 * Menu fields that persist between tests, so each test that changes one sets it back before it
 * ends.
 */
using System.Linq;
using Colorful;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class LightTests
{
    /// <summary>
    /// Obstacles go on the Scenes.Walls layer. The test relies on "Hidden", moved to layer 0, not
    /// cutting the view.
    /// </summary>
    static GameObject Make(string name, float x, float z, string tag = "Obstacle")
    {
        var g = Scenes.Make(name, new Vector3(x, 0.5f, z), tag);
        g.layer = Scenes.Walls;
        Scenes.Box(g, Vector3.one);
        return g;
    }

    [Fact]
    public void FieldOfViewFansOutToObstaclesAndEcoModeSetsItsResolution()
    {
        Game.Boot();
        Menu.DisableEffects = false;
        var player = Game.Level(1);
        var fov = player.GetComponent<FieldOfView>();
        var mesh = player.GetComponent<MeshFilter>().mesh;
        Make("Block", 0, -4);
        Make("Hidden", 0, -8).layer = 0;
        var box = Make("Box", 0, 20, "Box");
        fov.viewAngle = 90;
        Host.Step();
        // Vertex 0 is the centre of a fan, so n vertices give n - 2 triangles: 94 vertices give
        // 276 indices. Every vertex lies within the 90-degree cone ahead (z ≥ |x|) and within
        // radius 6.
        Assert.Equal(Vector3.zero, mesh.vertices[0]);
        Assert.True(mesh.vertices.Length > 92);
        Assert.Equal((mesh.vertices.Length - 2) * 3, mesh.triangles.Length);
        Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles.Take(3));
        Assert.All(mesh.vertices, v => Assert.True(v.z >= Mathf.Abs(v.x) - 0.01f && v.magnitude < 6.01f));
        Assert.Contains(mesh.vertices, v => Vector3.Distance(v, new Vector3(0, 0, 1.5f)) < 0.01f);
        Assert.Contains(mesh.vertices, v => Mathf.Abs(v.x - 0.5f) < 0.01f && Mathf.Abs(v.z - 1.5f) < 0.01f);
        // Vertices are in the player's local space, so after the 180-degree turn the test maps
        // them back with TransformPoint to find the far end of the view.
        player.transform.rotation = Quaternion.Euler(0, 180, 0);
        Host.Step();
        Assert.Contains(mesh.vertices, v => Vector3.Distance(player.transform.TransformPoint(v), new Vector3(0, 0.5f, -12)) < 0.01f);

        // In eco mode the resolution is 2 here and 0.5 once the player moves to z = 9. It then
        // follows the distance to the box: with the box at z = 4 it is 4 - √20.5 / 2, about 1.736.
        player.EcoMode(true);
        Host.Step();
        Assert.Equal(2, fov.meshResolution);
        player.transform.position = new Vector3(0, 0.5f, 9);
        Host.Step();
        Assert.Equal(0.5f, fov.meshResolution);
        box.transform.position = new Vector3(0, 0.5f, 4);
        Host.Step();
        Host.Step();
        Assert.Equal(4 - (float)System.Math.Sqrt(0.25 + 4.5 * 4.5) / 2, fov.meshResolution, 4);

        // A FieldOfView on a bare object with no Player gets a resolution of 3 from the
        // parameterless EcoMode.
        var old = Scenes.Make("Old", new Vector3(0, 0.5f, 0)).AddComponent<FieldOfView>();
        old.viewMeshFilter = old.gameObject.AddComponent<MeshFilter>();
        old.viewRadius = 6;
        old.meshResolution = 1;
        Host.Step();
        old.EcoMode();
        Assert.Equal(3, old.meshResolution);
        Menu.DisableEffects = true;
    }

    [Fact]
    public void ShadowHoldsItsSquareAndTheCornersItSees()
    {
        Game.Boot();
        Game.Level(1);
        var shadow = Scenes.Make("Shadow", new Vector3(0, 0.5f, 0));
        var filter = shadow.AddComponent<MeshFilter>();
        shadow.AddComponent<Shadow>();
        Host.Step();
        var v = filter.mesh.vertices;
        // The first six indices form a two-triangle quad. The test expects fixed points at (7,
        // 0.5, 7) and (0, 0.5, -7), and from index 9 on exactly four non-zero corners, all at |x|
        // = 5.5.
        Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, filter.mesh.triangles);
        Assert.Equal(new Vector3(0, 0.5f, 0), v[0]);
        Assert.Equal(new Vector3(7, 0.5f, 7), v[4]);
        Assert.Equal(new Vector3(0, 0.5f, -7), v[7]);
        var corners = v.Skip(9).Where(p => p != Vector3.zero).ToArray();
        Assert.Equal(4, corners.Length);
        Assert.All(corners, p => Assert.Equal(5.5f, Mathf.Abs(p.x)));
    }

    [Fact]
    public void SlowFramesTurnEffectsOffAndAreRemembered()
    {
        var lm = Game.Boot();
        // The effects setting, the static switch and both GameManager counters are reset, so the
        // eight loads start with no history of slow frames.
        lm.SetSettingsKey("EffectsDisable", false);
        Menu.DisableEffects = false;
        GameManager.fails = 0;
        GameManager.lowfpsforAntiAnalising = 0;
        // Each load runs 1.2 s of 1/20 s steps, which always turns antialiasing off. The next 1.3
        // s run at 1/60 s for the first four loads and at 1/20 s after. The expected flags say
        // that from the fifth load antialiasing starts off, and bloom and HDR are off by the
        // check.
        for (int level = 0; level < 8; level++)
        {
            Game.Level(1);
            var cam = Camera.main;
            Assert.Equal(level < 4, cam.GetComponent<Antialiasing>().enabled);
            Host.Run(1.2f, 1 / 20f);
            Assert.False(cam.GetComponent<Antialiasing>().enabled);
            Assert.Equal(level < 4, cam.GetComponent<BloomOptimized>().enabled && cam.allowHDR);
            Host.Run(1.3f, level < 4 ? 1 / 60f : 1 / 20f);
        }
        // By the end effects are off and saved, the low-fps counter is back to 0 and the view
        // resolution is no longer 1.
        Assert.NotEqual(1, Game.Find<FieldOfView>("Player").meshResolution);
        Assert.True(Menu.DisableEffects && lm.GetSettingsKey("EffectsDisable"));
        Assert.Equal(0, GameManager.lowfpsforAntiAnalising);
        // The target frame rate is 60 normally and 30 when a level loads with Menu.Eco set.
        Assert.Equal(60, Application.targetFrameRate);
        Menu.Eco = true;
        Game.Level(1);
        Menu.Eco = false;
        Assert.Equal(30, Application.targetFrameRate);
    }

    [Fact]
    public void RetroPixelatesTheCamera()
    {
        Game.Boot();
        // Menu.Retro is read when the level loads, so it is cleared straight after to keep it out
        // of later tests.
        Menu.Retro = true;
        Game.Level(1);
        Menu.Retro = false;
        var pixelate = Camera.main.GetComponent<Pixelate>();
        Assert.True(pixelate.enabled);
        // SwitchRetro(false) turns the Pixelate effect off at once, without a reload.
        Game.Find<GameManager>("GameManager").SwitchRetro(false);
        Assert.False(pixelate.enabled);
    }

    [Fact]
    public void HardcoreTimerDrainsTheLightUntilThePlayerDies()
    {
        Game.Boot();
        var player = Game.Level(1);
        var fov = player.GetComponent<FieldOfView>();
        var light = player.gameObject.AddComponent<Light>();
        light.range = 30;
        var border = Scenes.Make("Border", Vector3.zero).AddComponent<SpriteRenderer>();
        border.transform.localScale = new Vector3(3, 3, 1);
        // The timer object stays inactive while its fields are filled, so Unity defers the
        // Hardcore component's Awake and OnEnable until SetActive(true), when every field is in
        // place.
        Hardcore Timer(float seconds)
        {
            var g = Scenes.Make("Timer", Vector3.zero);
            g.SetActive(false);
            var h = g.AddComponent<Hardcore>();
            (h.fov, h.l, h.p, h.ShadowBorder, h.speed) = (fov, light, player, border, seconds);
            h.CircleTime = g.AddComponent<Image>();
            g.SetActive(true);
            return h;
        }
        // Both timers drain the same light, and the fast one is about half empty after 2 s.
        var fast = Timer(2);
        var slow = Timer(10);
        Host.Run(2);
        Assert.Equal(0.5f, fast.CircleTime.fillAmount, 1);
        // drained sums what both circles have lost, and the radius, light range and border scale
        // shrink linearly with it. For example, drained = 0.6 gives a radius of 6 - 3.3 = 2.7.
        float drained = 2 - fast.CircleTime.fillAmount - slow.CircleTime.fillAmount;
        Assert.Equal(6 - 5.5f * drained, fov.viewRadius, 2);
        Assert.Equal(30 - 27.5f * drained, light.range, 2);
        Assert.Equal(3 - 2.25f * drained, border.transform.localScale.x, 2);
        Assert.True(player.alive);
        // By 3.1 s the light is gone and the player dead. From then on the slow timer keeps its
        // fill, between 0.75 and 0.85.
        Host.Run(1.1f);
        Assert.False(player.alive);
        float left = slow.CircleTime.fillAmount;
        Assert.InRange(left, 0.75f, 0.85f);
        Host.Run(1);
        Assert.Equal(left, slow.CircleTime.fillAmount);
    }

    [Fact]
    public void ShieldsGuardThePlayerUntilTheLastOneGoes()
    {
        Game.Boot();
        var player = Game.Level(1);
        var body = player.GetComponent<Collider>();
        // activeFields is static, so it is zeroed before the shields spawn.
        LightShield.activeFields = 0;
        var shields = new[] { Scenes.Shield(), Scenes.Shield() };
        shields[0].transform.position = new Vector3(3, 0.5f, -6);
        // After 2.1 s a shield that has not been picked up emits at about 151 particles a second.
        Host.Run(2.1f);
        var particles = shields[0].GetComponent<ParticleSystem>();
        Assert.InRange(particles.emission.rate.constant, 150, 152);
        // Touching the player attaches the shield: it becomes a child of the player, the player's
        // collider turns into a trigger and the shield's NavMeshObstacle is enabled.
        shields[0].transform.position = player.transform.position;
        Host.Step();
        Assert.Same(player.transform, shields[0].transform.parent);
        Assert.True(body.isTrigger && shields[0].GetComponent<NavMeshObstacle>().enabled);
        Assert.Equal(1, LightShield.activeFields);
        var enemy = Scenes.Enemy();
        enemy.transform.position = player.transform.position;
        Host.Step();
        // An enemy on the shielded player leaves it alive. After another second the particle
        // radius has narrowed to about 1.
        Object.Destroy(enemy);
        Assert.True(player.alive);
        Host.Run(1);
        Assert.Equal(1, particles.shape.radius, 1);
        shields[1].transform.position = player.transform.position;
        // The loop stops after 600 steps or when no field remains. A destroyed shield counts as
        // false in the Count lambda, so the collider must be a trigger exactly while some shield
        // object still exists.
        for (int i = 0; i < 60 * 10 && LightShield.activeFields > 0; i++)
        {
            Host.Step();
            Assert.Equal(shields.Count(s => s) > 0, body.isTrigger);
        }
        Assert.Equal(0, LightShield.activeFields);
        Assert.False(body.isTrigger);
    }

    [Fact]
    public void InfinitySpawnsNearTheLightAndTimesTheRun()
    {
        Game.Boot();
        // Seeding Random fixes where the infinity level spawns, which makes the enemy counts
        // repeatable.
        Random.InitState(1);
        Game.Load("Infinity");
        // Elapsed time for the final check is measured from one frame before the current time.
        float start = Time.time - Time.deltaTime;
        var player = Game.Find<Player>("Player");
        var far = new Vector3(0, 0.5f, -30);
        // Far from the light at z = -30, no enemy spawns in 6.5 s, though a shield does. One step
        // back at the origin brings two enemies.
        player.transform.position = far;
        Host.Run(6.5f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
        Assert.NotNull(GameObject.Find("LightShield(Clone)"));
        player.transform.position = new Vector3(0, 0.5f, 0);
        Host.Step();
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Enemy").Length);
        player.transform.position = far;
        // The frame rate that GameManager measured last stays once it is under 27: here 21.
        Host.Run(0.35f);
        // After 29 more seconds of 1/20 s steps, the next step near the light shows 11 enemies.
        Host.Run(29, 1 / 20f);
        player.transform.position = new Vector3(0, 0.5f, 0);
        Host.Step(1 / 20f);
        Assert.Equal(11, GameObject.FindGameObjectsWithTag("Enemy").Length);
        player.KillByLaser();
        // On death the LevelName text shows the run length in seconds, rounded to one decimal.
        Assert.Equal(Mathf.Round((Time.time - start) * 10) / 10, float.Parse(Game.Find<Text>("LevelName").text), 1);
    }
}
