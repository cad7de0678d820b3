/*
 * Checks sharing: each share prints an Android ACTION_SEND intent whose PNG is read back to
 * confirm what was captured, and whose text depends on the case and the system language. It also
 * renders the Colorful camera effects and captures the analytics output written by native code.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Colorful;
using UnityEngine;
using Xunit;

public class ShareTests
{
    /// <summary>
    /// Exposes the protected Material, so the test can read the shader parameters after a render.
    /// </summary>
    class Vignette : TVVignette
    {
        public Material Used => Material;
    }

    /// <summary>
    /// dup and dup2 from libc copy and replace file descriptor 1, letting the test catch what
    /// native code writes to standard output.
    /// </summary>
    [DllImport("libc")] static extern int dup(int fd);
    [DllImport("libc")] static extern int dup2(int from, int to);

    // The first pixel of the PNG that the printed intent shares.
    static (byte, byte, byte) Shared(string printed)
    {
        Assert.Contains("startActivity ACTION_SEND image/png EXTRA_STREAM=file://", printed);
        var png = File.ReadAllBytes(Regex.Match(printed, "file://(\\S+)").Groups[1].Value);
        Assert.StartsWith(Application.persistentDataPath, Regex.Match(printed, "file://(\\S+)").Groups[1].Value);
        // 137, 80, 78 and 71 are the first four bytes of the PNG signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);
        var row = new byte[4];
        // Skipping the 8-byte signature, the 25-byte IHDR chunk and the 8-byte length and type of
        // the next chunk gives offset 41, where the zlib stream starts when the image data follows
        // the header directly. The first decompressed row begins with a filter byte, so bytes 1 to
        // 3 are the red, green and blue of the first pixel.
        new ZLibStream(new MemoryStream(png, 41, png.Length - 41), CompressionMode.Decompress).ReadExactly(row);
        return (row[1], row[2], row[3]);
    }

    [Fact]
    public void ALevelSharesItsScreenshotWithTheTextForTheCase()
    {
        Game.Fresh();
        var player = Game.Level(1);
        // The screenshot shows the camera's background colour, so red here and green later
        // identify which capture was shared.
        Camera.main.backgroundColor = new Color(1, 0, 0);
        player.KillByLaser();
        Host.Run(0.3f);
        var gm = Game.Find<GameManager>("GameManager");
        var printed = Game.Printed(gm.Share);
        Assert.Equal((255, 0, 0), Shared(printed));
        Assert.Contains("EXTRA_TEXT=Can`t complete level 1! Can you help me?", printed);
        Assert.Contains("EXTRA_SUBJECT=My game news", printed);
        // The share text follows Application.systemLanguage, which is set back to English right
        // after.
        Application.systemLanguage = SystemLanguage.Russian;
        printed = Game.Printed(gm.Share);
        Application.systemLanguage = SystemLanguage.English;
        Assert.Equal((255, 0, 0), Shared(printed));
        Assert.Contains("EXTRA_TEXT=Не могу пройти уровень 1!", printed);

        Game.Level(1);
        Camera.main.backgroundColor = new Color(0, 1, 0);
        Game.Find<Player>("Player").success();
        Host.Run(0.2f);
        printed = Game.Printed(Game.Find<GameManager>("GameManager").Share);
        Assert.Equal((0, 255, 0), Shared(printed));
        Assert.Contains("EXTRA_TEXT=Just comleted level 1!", printed);
        // In infinity mode the text reports the seconds survived: 2 after running for 2 s.
        Game.Load("Infinity");
        Host.Run(2);
        Game.Find<Player>("Player").KillByLaser();
        Host.Run(0.3f);
        Assert.Contains("EXTRA_TEXT=I withstood 2 seconds in infinity level!", Game.Printed(Game.Find<GameManager>("GameManager").Share));
    }

    [Fact]
    public void TheLevelSelectSharesWhatShareCamSees()
    {
        Game.Boot();
        Game.Load("LevelSelect");
        var printed = Game.Printed(() =>
        {
            // The step runs inside the capture, so output printed during the next frame is caught
            // too. The blue pixel shows the render from ShareCam.
            Game.Find<LevelSelect>("LevelSelect").Share();
            Host.Step();
        });
        Assert.Equal((0, 0, 255), Shared(printed));
        Assert.Contains("EXTRA_TEXT=i like #lastlightgame", printed);
        Assert.Contains("EXTRA_SUBJECT=Challenge", printed);
    }

    [Fact]
    public void CameraEffectsRenderThroughTheirMaterials()
    {
        var cam = Scenes.Make("Cam", Vector3.zero).AddComponent<Camera>();
        // A 4 x 4 target texture is enough for the effects to render through their materials.
        cam.targetTexture = new RenderTexture(4, 4, 0);
        var vignette = cam.gameObject.AddComponent<Vignette>();
        var vintage = cam.gameObject.AddComponent<VintageFast>();
        vignette.Offset = 1;
        vintage.Filter = Vintage.InstragramFilter.Warm;
        cam.Render();
        // The Warm filter loads the "InstagramFast/Warm" lookup, and the same texture is kept
        // across renders while only the vignette changes. With Offset 0.5, the _Params vector
        // holds 25 and 0.5.
        var lookup = vintage.LookupTexture;
        Assert.Equal("InstagramFast/Warm", lookup.name);
        vignette.Offset = 0.5f;
        cam.Render();
        Assert.Same(lookup, vintage.LookupTexture);
        Assert.Equal((25f, 0.5f), (vignette.Used.GetVector("_Params").x, vignette.Used.GetVector("_Params").y));
        Assert.Equal("Hidden/Colorful/TV Vignette", vignette.Used.shader.name);
        // Filter None releases the lookup, and a disabled component loads none even after its
        // filter changes.
        vintage.Filter = Vintage.InstragramFilter.None;
        cam.Render();
        Assert.Null(vintage.LookupTexture);
        vintage.enabled = false;
        vintage.Filter = Vintage.InstragramFilter.Faded;
        cam.Render();
        Assert.Null(vintage.LookupTexture);
    }

    [Fact]
    public void AnalyticsReachTheNativeFunctions()
    {
        Game.Boot();
        // getInstance returns the same agent after a scene load.
        var agent = DCAgent.getInstance();
        Game.Load("Menu");
        Assert.Same(agent, DCAgent.getInstance());
        Assert.Equal("DCAgent", agent.name);
        var file = Path.GetTempFileName();
        using (var f = File.OpenWrite(file))
        {
            // Standard output is redirected into the temp file around the native calls and
            // restored before the file is closed.
            int stdout = dup(1);
            dup2((int)f.SafeFileHandle.DangerousGetHandle(), 1);
            agent.initWithAppIdAndChannelId("APP-1", "store");
            DCVirtualCurrency.paymentSuccess("order-7", "gems", 0.99, "USD", "card");
            dup2(stdout, 1);
        }
        Assert.Equal("initDataEye APP-1 store\npayment order-7 gems 0.99 USD card\n", File.ReadAllText(file));
    }
}
