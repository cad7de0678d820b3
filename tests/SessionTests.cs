/*
 * Runs the example program twice after deleting the save folder. The first run starts with only
 * level 1 open, finishes it and quits with level 2 open, and the second run starts from exactly
 * that save.
 */
using System;
using System.IO;
using Xunit;

public class SessionTests
{
    [Fact]
    public void TheExamplePlaysLevelOneAndTheNextRunGoesOnFromItsSave()
    {
        var save = Path.Combine(AppContext.BaseDirectory, "save");
        if (Directory.Exists(save)) Directory.Delete(save, true);
        var first = Game.Printed(Program.Main);
        Assert.Contains("Save at start: complete [], open [1]", first);
        Assert.Contains("Key taken: True", first);
        Assert.Contains("Level finished: True", first);
        Assert.Contains("Playing level 2", first);
        Assert.Contains("Back in LevelSelect, quitting", first);
        Assert.Contains("Save at quit: complete [1], open [1 2]", first);
        Assert.Contains("Save at start: complete [1], open [1 2]", Game.Printed(Program.Main));
    }
}
