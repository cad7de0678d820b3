/*
 * Drives the tutorial components through scripted scenes and checks what they show. Each test
 * builds a fresh level and wires the component's fields by hand. It then alternates between giving
 * input or moving the player and running the host, and asserts on destinations, alphas, texts and
 * enabled flags. The swipe test follows the slider to the agent's destination and the swap of
 * prompts. The path test follows the guide from the key to the exit, and the last test checks that
 * floor hints fade with distance and on death.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    /// <summary>
    /// Builds a white UI image at a fixed spot. The alpha argument lets a prompt start invisible,
    /// as the tap prompt does.
    /// </summary>
    static Image Image(string name, float alpha = 1)
    {
        var image = Scenes.Make(name, new Vector3(2, 0.5f, -2)).AddComponent<Image>();
        image.color = new Color(1, 1, 1, alpha);
        return image;
    }

    [Fact]
    public void SwipingWalksThePlayerAndSwapsThePrompts()
    {
        Game.Fresh();
        var player = Game.Level(1);
        var agent = player.GetComponent<NavMeshAgent>();
        var tutorial = Scenes.Make("Tutorial", Vector3.zero).AddComponent<Tutorial>();
        tutorial.to = Scenes.Make("To", new Vector3(0, 0.5f, 5)).transform;
        tutorial.to2 = Scenes.Make("To2", new Vector3(0, 0.5f, 7)).transform;
        (tutorial.SwipeIm, tutorial.TapIm, tutorial.BlackFade) = (Image("Swipe"), Image("Tap", 0), Image("Black"));
        // The tap prompt and the animator start off so that the later asserts can show that
        // finishing the swipe turns them on.
        tutorial.TapIm.enabled = false;
        tutorial.Arrows = Enumerable.Range(0, 6).Select(i => Image("Arrow")).ToArray();
        tutorial.SwipeSlider = tutorial.gameObject.AddComponent<Slider>();
        tutorial.a = tutorial.gameObject.AddComponent<Animator>();
        tutorial.a.enabled = false;
        Host.Step();

        tutorial.SwipeSlider.value = 0.2f;
        tutorial.SetPosition();
        Assert.Equal(tutorial.SwipeIm.transform.position, agent.destination);
        // The test expects lowering the slider to be undone, with the value held at 0.2, so the
        // swipe never walks backwards.
        tutorial.SwipeSlider.value = 0.1f;
        tutorial.SetPosition();
        Assert.Equal(0.2f, tutorial.SwipeSlider.value);
        Host.Run(2);
        // At 0.2 of the swipe, the first two of the six arrows are expected to be faded out and
        // the other four still shown.
        Assert.Equal(new[] { 0f, 0, 1, 1, 1, 1 }, tutorial.Arrows.Select(a => a.color.a));

        // At 0.8 the agent is expected to head for the to point instead of the swipe image, and
        // the swipe prompt then gives way to the tap prompt.
        tutorial.SwipeSlider.value = 0.8f;
        tutorial.SetPosition();
        Assert.Equal(tutorial.to.position, agent.destination);
        Host.Run(6);
        Assert.False(tutorial.SwipeIm.enabled);
        Assert.All(tutorial.Arrows, a => Assert.Equal(0, a.color.a));
        Assert.True(tutorial.TapIm.enabled && tutorial.a.enabled);
        Assert.Equal(Color.white, tutorial.TapIm.color);

        // GoToExit followed by HideFirstSwipeTut is expected to send the agent on to to2 and fade
        // out both the tap prompt and the black fade.
        tutorial.GoToExit();
        tutorial.HideFirstSwipeTut();
        Assert.Equal(tutorial.to2.position, agent.destination);
        Host.Run(2);
        Assert.Equal(0, tutorial.TapIm.color.a);
        Assert.False(tutorial.BlackFade.enabled);
        Assert.Equal(Color.clear, tutorial.BlackFade.color);
    }

    [Fact]
    public void TheGuideGoesToTheKeyWaitsForTheDoorAndShowsTheExit()
    {
        Game.Fresh();
        var player = Game.Level(1);
        var path = Scenes.Make("Path", new Vector3(0, 0.5f, -4)).AddComponent<TutorialPath>();
        Scenes.Box(path.gameObject, Vector3.one, true);
        for (int i = 0; i < 10; i++)
        {
            // The five key points step 0.8 along x and z from the path's start, so the last one is
            // (4, 0.5, 0). The ten exit points lerp from there to (0, 0.5, 7) and end on it.
            if (i < 5) path.toKey[i] = Scenes.Make("K", new Vector3(0.8f * (i + 1), 0.5f, -4 + 0.8f * (i + 1))).transform;
            path.toExit[i] = Scenes.Make("E", Vector3.Lerp(new Vector3(4, 0.5f, 0), new Vector3(0, 0.5f, 7), (i + 1) / 10f)).transform;
        }
        path.p = Scenes.Make("P", Vector3.zero).AddComponent<ParticleSystem>();
        path.p1 = Scenes.Make("P1", Vector3.zero).AddComponent<ParticleSystem>();
        path.FloorInstruction = Scenes.Make("Floor text", new Vector3(0, 0.5f, 6)).AddComponent<TextMesh>();
        path.FloorInstruction.gameObject.AddComponent<Renderer>();
        var hint = path.FloorInstruction.gameObject.AddComponent<Instructions>();
        path.c = Game.Find<Collider>("Exit");
        Host.Run(10);
        Assert.InRange(path.p.emission.rate.constantMax, 35, 35.1f);
        Assert.Equal(path.p.emission.rate.constantMax, path.p1.emission.rate.constantMax);
        // Until the player arrives, the guide is expected to stay at its start.
        Assert.Equal(new Vector3(0, 0.5f, -4), path.transform.position);

        // Placing the player on the guide's box sets the guide off toward the last key point. Once
        // it arrives there, its collider is expected to be off.
        player.SetTo(new Vector3(0, 0, -4));
        Host.Run(2);
        Assert.True(Vector3.Distance(path.transform.position, new Vector3(4, 0.5f, 0)) < 0.1f);
        Assert.False(path.GetComponent<Collider>().enabled);
        Host.Run(1);
        // The floor text is expected to stay empty until the door opens and then read EXIT.
        Assert.Equal("", path.FloorInstruction.text);
        Game.Find<ExitDoor>("Exit").OpenDoor();
        Host.Run(3);
        Assert.True(Vector3.Distance(path.transform.position, new Vector3(0, 0.5f, 7)) < 0.1f);
        Assert.Equal("EXIT", path.FloorInstruction.text);
        Assert.True(hint.fromColor >= 0.8f);
    }

    [Fact]
    public void FloorHintsFadeWithDistanceAndWhenThePlayerDies()
    {
        Game.Boot();
        var player = Game.Level(1);
        var hint = Scenes.Make("Hint", new Vector3(0, 0.5f, -2));
        var look = hint.AddComponent<Renderer>();
        var instructions = hint.AddComponent<Instructions>();
        var hide = hint.AddComponent<HideTutorial>();
        hide.text = hint.AddComponent<TextMesh>();
        hide.border = hint.AddComponent<SpriteRenderer>();
        Host.Step();
        // Right after the first step, the hint's alpha is expected to be 0.9 minus 0.4, checked to
        // four decimal places.
        Assert.Equal(0.9f - 0.4f, look.material.color.a, 4);
        // After a laser death, the hint, its text and its border are all expected to be fully
        // faded.
        player.KillByLaser();
        Host.Run(1.5f);
        Assert.True(instructions.fromColor <= 0 && look.material.color.a < 0);
        Assert.Equal(Color.clear, hide.text.color);
        Assert.Equal(Color.clear, hide.border.color);
    }
}
