/*
 * Loads the Logo scene on a new save, loads it again after a change, then goes on to the menu. A
 * new save has 48 levels with only level 1 open, and the stored prefs keep it under a "Data" key
 * without its field names in plain text. A reload builds a new array from the save, and the menu
 * keeps the level manager from boot as the only one.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartUpTests
{
    [Fact]
    public void LogoMakesOrLoadsTheSaveAndMenuKeepsOneLevelManager()
    {
        var lm = Game.Boot();
        var dir = Game.NewSave();
        Host.Load("Logo");
        Host.Step();
        var levels = Scenes.Data.data.levelsData;
        Assert.Equal(48, levels.Length);
        Assert.Equal(new[] { 0 }, Enumerable.Range(0, 48).Where(i => levels[i].opened));
        Assert.DoesNotContain(levels, l => l.completed);
        var prefs = File.ReadAllText(Path.Combine(dir, "prefs.json"));
        Assert.Contains("\"Data\"", prefs);
        Assert.DoesNotContain("opened", prefs);

        levels[5].opened = true;
        Scenes.Data.SaveData();
        Host.Load("Logo");
        Host.Step();
        Assert.NotSame(levels, Scenes.Data.data.levelsData);
        Assert.True(Scenes.Data.data.levelsData[5].opened);

        Game.Find<logo>("logo").load();
        Host.Step();
        Assert.Equal("Menu", Game.Scene);
        Assert.Same(lm, Assert.Single(GameObject.FindGameObjectsWithTag("LevelManager")).GetComponent<LevelManager>());
        // The settings string with no save is "01000": only EffectsDisable.
        Assert.True(lm.GetSettingsKey("EffectsDisable"));
        Assert.False(lm.GetSettingsKey("Eco"));
    }
}
