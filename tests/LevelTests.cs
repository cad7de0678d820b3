/*
 * Plays level 1 through its scripted parts and checks what each step leaves in the scene, the save
 * and the GameManager animator. Every test starts from Game.Fresh or Game.Level, places extra
 * objects with the Scenes helpers, and then advances time with Host.Step or Host.Run before
 * asserting, so an assertion sees only what the frames run so far have produced. Static state such
 * as Player.died, Player.Tooltip and GameManager.fails outlives a test. Handlers are therefore
 * removed again, and counts are compared with their value at the start.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Builds a laser emitter at a position, aimed by Euler pitch and yaw: yaw 90 turns the forward
    /// axis from +z to +x, and pitch 45 tilts it 45 degrees downward. The LineRenderer is added
    /// before the Laser, so it already exists when the Laser component is attached.
    /// </summary>
    static Laser Emitter(Vector3 position, float pitch, float yaw)
    {
        var g = Scenes.Make("Laser", position);
        g.transform.rotation = Quaternion.Euler(pitch, yaw, 0);
        g.AddComponent<LineRenderer>();
        return g.AddComponent<Laser>();
    }

    [Fact]
    public void TouchesLeadThePlayerThroughKeyDoorAndExit()
    {
        // A tap on the key cell walks the player there and takes the key, which widens the door
        // projector and enables the exit collider. A tap on the exit then ends the level with the
        // "next" trigger.
        Game.Fresh();
        var player = Game.Level(1);
        Program.Touch(new Vector3(4, 0, 0));
        Host.Run(2.5f);
        Assert.Equal(new Vector3(4, 0.5f, 0), player.transform.position);
        Assert.Null(GameObject.FindGameObjectWithTag("Key"));
        Assert.True(Game.Find<Projector>("Door").fieldOfView > 28);
        Assert.True(Game.Find<Collider>("Exit").enabled);
        Program.Touch(new Vector3(0, 0, 7));
        Host.Run(2.5f);
        Assert.False(player.alive);
        Assert.Equal(new[] { "next" }, Game.Find<Animator>("GameManager").triggers);
        // The save is read back from storage, not from memory. Entry 0 is level 1, so finishing
        // level 1 marks entry 0 completed and opens entry 1 only.
        var saved = new LevelsData();
        saved.LoadData();
        Assert.True(saved.data.levelsData[0].completed && saved.data.levelsData[1].opened && !saved.data.levelsData[2].opened);
        Game.Find<GameManager>("GameManager").LoadNextLevel();
        Host.Step();
        Assert.Equal("2", Game.Scene);
    }

    [Fact]
    public void DyingCountsAFailOnceAndRetries()
    {
        var lm = Game.Fresh();
        var player = Game.Level(1);
        // fails is static, so its value before the death is kept for a relative comparison.
        int deaths = 0, fails = GameManager.fails;
        Player.PlayerDied count = () => deaths++;
        Player.died += count;
        lm.failCount = 3;
        // The enemy half a unit from the player kills it during the next step, which is the only
        // call inside the print capture. The laser and timeout deaths after it find the player
        // already dead, so died must fire exactly once.
        Scenes.Enemy().transform.position = player.transform.position + new Vector3(0.5f, 0, 0);
        var printed = Game.Printed(() => Host.Step());
        player.KillByLaser();
        player.TimeIsOut();
        Player.died -= count;
        Assert.Equal(1, deaths);
        Assert.Equal(fails + 1, GameManager.fails);
        Assert.Contains("SuperSDK interstitial", printed);
        Assert.NotNull(GameObject.Find("WatchIcon"));
        Assert.Equal(new[] { "retry" }, Game.Find<Animator>("GameManager").triggers);

        Game.Find<GameManager>("GameManager").RestartLevel();
        Host.Step();
        Host.Step();
        Assert.Equal("1", Game.Scene);
        Assert.True(Game.Find<Player>("Player").alive);
        Assert.Null(GameObject.Find("WatchIcon"));
        // Going back to the level select resets the level manager's failCount from 3 to 0.
        Game.Find<GameManager>("GameManager").BackToMenu();
        Host.Step();
        Assert.Equal(0, lm.failCount);
        Assert.Equal("LevelSelect", Game.Scene);
    }

    [Fact]
    public void SkippingALockedLevelOpensItAfterAVideo()
    {
        // On a fresh save level 2 is locked, so the first skip prints the video request.
        // Afterwards Saved(1) shows entry 1, level 2, opened.
        Game.Fresh();
        Game.Level(1);
        var printed = Game.Printed(() => Game.Find<GameManager>("GameManager").Skip());
        Assert.Contains("SuperSDK video", printed);
        Assert.Equal(new[] { "skip" }, Game.Find<Animator>("GameManager").triggers);
        Game.Find<GameManager>("GameManager").LoadNextLevel();
        Host.Step();
        Assert.Equal("2", Game.Scene);
        Assert.True(Game.Saved(1));

        // Skipping again from level 1 finds level 2 already open and plays the skip animation
        // without a video.
        Game.Level(1);
        printed = Game.Printed(() => Game.Find<GameManager>("GameManager").Skip());
        Assert.DoesNotContain("SuperSDK video", printed);
        Assert.Equal(new[] { "skip" }, Game.Find<Animator>("GameManager").triggers);
    }

    [Fact]
    public void RestartWithTooltipShowsTheGuideToKeyAndExit()
    {
        Game.Fresh();
        Game.Level(1);
        // Player.Tooltip is a static flag that survives the restart. After the reload the test
        // expects it cleared and an unparented guide object in the scene.
        Game.Find<GameManager>("GameManager").RestartWithTooltip();
        Assert.True(Player.Tooltip);
        Assert.Equal(new[] { "frestart" }, Game.Find<Animator>("GameManager").triggers);
        Game.Find<GameManager>("GameManager").RestartLevel();
        Host.Step();
        Host.Step();
        Assert.False(Player.Tooltip);
        var guide = Game.Find<TooltipAgent>("Tooltip");
        Assert.Null(guide.transform.parent);
        bool key = false, exit = false;
        // The walk is bounded by 60 * 12 steps. exit counts only after key has been seen, so the
        // guide must pass (4, 1, 0) above the key before (0, 1, 7) above the exit.
        for (int i = 0; i < 60 * 12; i++)
        {
            Host.Step();
            key |= Vector3.Distance(guide.transform.position, new Vector3(4, 1, 0)) < 0.01f;
            exit |= key && Vector3.Distance(guide.transform.position, new Vector3(0, 1, 7)) < 0.01f;
        }
        Assert.True(key && exit);
        // When the walk ends, the guide is deactivated and both particle systems stop emitting.
        Assert.False(guide.gameObject.activeSelf);
        Assert.False(guide.p1.emission.enabled || guide.p2.emission.enabled);
    }

    [Fact]
    public void EnemiesChaseWhatTheySeeCreepWhenTheyDontAndDieOnSpikes()
    {
        Game.Fresh();
        var player = Game.Level(1);
        // The chaser starts one unit behind the player and should see it, while the creeper at x =
        // 5 is left to wander.
        var chaser = Scenes.Enemy().GetComponent<NavMeshAgent>();
        chaser.transform.position = new Vector3(0, 0.5f, -1);
        var creeper = Scenes.Enemy().GetComponent<NavMeshAgent>();
        creeper.transform.position = new Vector3(5, 0.5f, 0);
        // After 0.25 s the chaser has no destination yet. By 0.35 s it targets the player, and
        // between 0.95 s and 1.35 s its speed has risen.
        Host.Run(0.25f);
        Assert.Equal(Vector3.zero, chaser.destination);
        Host.Run(0.1f);
        Assert.Equal(player.transform.position, chaser.destination);
        Host.Run(0.6f);
        float speed = chaser.speed;
        Host.Run(0.4f);
        Assert.True(chaser.speed > speed);
        // After the player dies, the creeper crawls at 0.25 with steps of about two units that
        // never head toward +x. The chaser keeps its faster speed past 0.8 s and has dropped to
        // 0.25 by 2.1 s after the death.
        player.KillByLaser();

        Host.Run(0.8f);
        Assert.Equal(0.25f, creeper.speed);
        var step = creeper.destination - creeper.transform.position;
        Assert.True(step.x <= 0 && Mathf.Abs(step.z) <= 2.01f && step.magnitude > 1.9f);
        Assert.NotEqual(0.25f, chaser.speed);
        Host.Run(1.3f);
        Assert.Equal(0.25f, chaser.speed);

        // The particles are fetched while they are still a child of the creeper. After the spike
        // kills the creeper they remain active in the hierarchy with emission off, which can hold
        // only if they no longer sit under the deactivated creeper.
        var particles = creeper.GetComponentInChildren<ParticleSystem>();
        Scenes.Box(Scenes.Make("Spike", creeper.transform.position, "Spike"), Vector3.one);
        Host.Step();
        Assert.False(creeper.gameObject.activeSelf);
        Assert.True(particles.gameObject.activeInHierarchy && !particles.emission.enabled);
        Assert.NotNull(GameObject.Find("Absorb(Clone)"));
    }

    [Fact]
    public void LasersReflectStopAndKill()
    {
        Game.Fresh();
        var player = Game.Level(1);
        int deaths = 0;
        Player.PlayerDied count = () => deaths++;
        Player.died += count;
        // The mirror is a box tagged "Box" turned 45 degrees. The beam from "turned" travels along
        // +x at z = -3.2, strikes the mirror and must leave along -z, giving a five-point line.
        var mirror = Scenes.Make("Mirror", new Vector3(3, 0.5f, -3), "Box");
        mirror.transform.rotation = Quaternion.Euler(0, 45, 0);
        Scenes.Box(mirror, Vector3.one);
        var turned = Emitter(new Vector3(-3, 0.5f, -3.2f), 0, 90);
        // "down" starts 3 units up at pitch 45 and ends on the ground at y = 0, and "back" stops
        // at the wall on its row. "killer" crosses the enemy at (0, 0.5, 1) and deactivates it.
        // Each of these lines has four points.
        var down = Emitter(new Vector3(-3, 3, 3), 45, 90);
        var back = Emitter(new Vector3(-3, 0.5f, 5), 0, 90);
        Scenes.Box(Scenes.Make("Wall", new Vector3(3, 0.5f, 5)), Vector3.one);
        var killer = Emitter(new Vector3(-3, 0.5f, 1), 0, 90);
        var enemy = Scenes.Enemy();
        enemy.transform.position = new Vector3(0, 0.5f, 1);
        Host.Step();

        var line = turned.GetComponent<LineRenderer>();
        Assert.Equal(5, line.positionCount);
        Assert.Equal(turned.transform.position, line.GetPosition(0));
        Assert.Equal(new Vector3(0, 0, -1), (line.GetPosition(4) - line.GetPosition(3)).normalized);
        Assert.Equal(4, down.GetComponent<LineRenderer>().positionCount);
        Assert.Equal(0, down.GetComponent<LineRenderer>().GetPosition(3).y, 3);
        Assert.Equal(4, back.GetComponent<LineRenderer>().positionCount);
        Assert.False(enemy.activeSelf);
        Assert.Equal(4, killer.GetComponent<LineRenderer>().positionCount);

        // Lowering laserLimit to 1 takes one point off the turned line. Raising it to 10 and
        // standing the player at z = -6 on the reflected path kills the player once, with the
        // seventh point at z = -5.6, 0.4 short of the player's centre.
        turned.laserLimit = 1;
        Host.Step();
        Assert.Equal(4, line.positionCount);
        turned.laserLimit = 10;
        player.transform.position = new Vector3(2.8f, 0.5f, -6);
        Host.Step();
        Player.died -= count;
        Assert.Equal(1, deaths);
        Assert.Equal(-6 + 0.4f, line.GetPosition(6).z, 3);

        // Two ChangeState calls in a row first narrow the beam, to a width between 0.01 and 0.09
        // at 0.05 s. The beam is off by 0.15 s and back at full width 0.1 by 0.35 s.
        turned.ChangeState();
        turned.ChangeState();
        Host.Run(0.05f);
        Assert.InRange(line.startWidth, 0.01f, 0.09f);
        Host.Run(0.1f);
        Assert.False(turned.active);
        Host.Run(0.2f);
        Assert.True(turned.active);
        Assert.Equal(0.1f, line.startWidth);
    }

    [Fact]
    public void FloorButtonsMoveTurnAndSwitchLasers()
    {
        Game.Fresh();
        Game.Level(1);
        // PileMove's ToPosition is the platform's own spot. The test expects the component
        // disabled while the button drives the platform, and enabled again once the button is
        // released.
        var platform = Scenes.Make("Platform", new Vector3(-3, 0.5f, 3));
        var pile = platform.AddComponent<PileMove>();
        pile.ToPosition = platform.transform.position;
        var turner = Scenes.Make("Turner", new Vector3(-3, 0.5f, -3));
        var laser = Emitter(new Vector3(-4, 0.5f, 0), 0, 0);
        // The third argument makes the button's box a trigger. Both a small box and an enemy stand
        // on the button, so it stays pressed until both have left.
        var button = Scenes.Make("Button", new Vector3(2, 0.5f, 3));
        Scenes.Box(button, Vector3.one, true);
        var floor = button.AddComponent<FloorButton>();
        // With axisX, distantion 2 and speed 4, the platform goes from x = -3 to x = -1. The
        // turner at 180 degrees a second reaches 90 degrees after 0.5 s, so 0.55 s covers both
        // movements.
        floor.objects[0] = new FloorButton.MovebleObject { obj = platform.transform, axisX = true, distantion = 2, speed = 4, waiting = 0.5f };
        floor.rot = new[] { new FloorButton.RotatableObkects { obj = turner.transform, angle = 90, speed = 180 } };
        floor.lasers = new[] { laser };
        var box = Scenes.Make("Box", new Vector3(2, 0.5f, 3), "Box");
        Scenes.Box(box, Vector3.one * 0.5f);
        var enemy = Scenes.Enemy();
        enemy.transform.position = new Vector3(2, 0.5f, 3);
        Host.Run(0.55f);
        Assert.Equal(new Vector3(-1, 0.5f, 3), platform.transform.position);
        Assert.False(pile.enabled);
        Assert.Equal(90, turner.transform.eulerAngles.y, 2);
        Assert.False(laser.active);
        // Removing the box alone lets the platform return within a second, but the laser stays off
        // until the enemy leaves too.
        box.transform.position = new Vector3(0, 0.5f, 0);
        Host.Run(1);
        Assert.Equal(new Vector3(-3, 0.5f, 3), platform.transform.position);
        Assert.True(pile.enabled);
        Assert.False(laser.active);
        enemy.transform.position = new Vector3(0, 0.5f, -3);
        Host.Run(0.3f);
        Assert.True(laser.active);
    }

    [Fact]
    public void PlatformsSlideThereAndBackAndSpin()
    {
        Game.Fresh();
        Game.Level(1);
        // The moving child sits under a parent raised by one unit, and its world y must stay 0.5
        // for the whole trip.
        var local = Scenes.Make("Local", new Vector3(0, 0.5f, 0), parent: Scenes.Make("Raised", Vector3.up)).AddComponent<LocalMovement>();
        local.ToPosition = new Vector3(2, 0, 0);
        local.speed = 2;
        var pile = Scenes.Make("Pile", new Vector3(0, 0.5f, 2)).AddComponent<PileMove>();
        pile.ToPosition = new Vector3(0, 0, 4);
        pile.speed = 2;
        // At 90 degrees a second, the spinner is at 45 degrees after 0.5 s.
        var spin = Scenes.Make("Spin", Vector3.zero).AddComponent<Rotate>();
        spin.speed = 90;
        Host.Run(0.5f);
        Assert.Equal(45, spin.transform.eulerAngles.y, 1);
        // Speed 2 over a trip of 2 units puts both movers near the far end after 1 s and back near
        // the start at 1.85 s, so each goes out and returns instead of stopping.
        Host.Run(0.5f);
        Assert.InRange(local.transform.position.x, 1.85f, 2);
        Assert.InRange(pile.transform.position.z, 3.85f, 4);
        Host.Run(0.85f);
        Assert.InRange(local.transform.position.x, 0, 0.25f);
        Assert.Equal(0.5f, local.transform.position.y);
        Assert.InRange(pile.transform.position.z, 2, 2.25f);
    }
}
