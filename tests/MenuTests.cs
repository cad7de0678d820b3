/*
 * Covers the menu and level-select screens, saving on pause, quit and escape, the SDK callbacks
 * and the music player that lives across scenes. Settings reach the next scene both as static Menu
 * fields and through the level manager's saved settings. The tests clear the statics to prove that
 * a reload restores them from the save.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void MenuReadsAndSavesItsSettings()
    {
        var lm = Game.Boot();
        Game.Load("Menu");
        var menu = Game.Find<Menu>("Menu");
        var music = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioSource>();
        // Each toggle takes effect at once, and muting disables the music AudioSource.
        menu.AudioMute(true);
        menu.EcoMode(true);
        menu.RetroMode(true);
        menu.EffectsDisable(false);
        Assert.False(music.enabled);
        lm.SetSettingsKey("Music", true);
        Assert.False(lm.GetSettingsKey("Music"));

        // Clearing the statics and forcing the music back on lets the reload prove that the Menu
        // scene restores all four values from the save.
        Menu.Eco = Menu.Retro = false;
        Menu.DisableEffects = true;
        music.enabled = true;
        Game.Load("Menu");
        Assert.True(Menu.Eco && Menu.Retro && !Menu.DisableEffects);
        Assert.False(music.enabled);

        menu = Game.Find<Menu>("Menu");
        // Reversing the toggles enables the music again straight away.
        menu.AudioMute(false);
        menu.EcoMode(false);
        menu.RetroMode(false);
        menu.EffectsDisable(true);
        Assert.True(music.enabled);
        menu.Play();
        Host.Step();
        Assert.Equal("LevelSelect", Game.Scene);
    }

    [Fact]
    public void LevelSelectShowsTheSaveAndOpensLevels()
    {
        var lm = Game.Fresh();
        var data = Scenes.Data.data.levelsData;
        data[0].completed = true;
        data[1].opened = true;
        Game.Load("LevelSelect");
        // The grid holds 48 entries named "1" to "48" with ids 0 to 47. Colour shows the state:
        // black with the complete mark for completed, white for opened and grey for locked.
        Assert.Equal(Enumerable.Range(1, 48).Select(i => i.ToString()), lm.levels.Select(l => l.LevelObj.name));
        Assert.Equal(Enumerable.Range(0, 48), lm.levels.Select(l => l.id));
        Assert.Equal((Color.black, true), (lm.levels[0].text.color, lm.levels[0].complete.enabled));
        Assert.Equal((Color.white, false), (lm.levels[1].text.color, lm.levels[1].complete.enabled));
        Assert.Equal((Color.grey, false), (lm.levels[2].text.color, lm.levels[2].complete.enabled));
        // UpdateLevelIcons picks up the changed save, so opening entry 2 turns its text white.
        // RefreshAll copies the save into the opened and completed arrays.
        data[2].opened = true;
        lm.UpdateLevelIcons();
        Assert.Equal(Color.white, lm.levels[2].text.color);
        lm.RefreshAll();
        Assert.True(lm.opened[2] && lm.completed[0] && !lm.completed[1]);

        // LoadLevel takes the level number, so 2 loads scene "2". The fade trigger fires first,
        // and the scene changes between 0.45 s and 0.55 s.
        Game.Find<LevelSelect>("LevelSelect").LoadLevel(2);
        Assert.Equal(new[] { "Fade" }, Game.Find<Animator>("LevelSelect").triggers);
        Host.Run(0.45f);
        Assert.Equal("LevelSelect", Game.Scene);
        Host.Run(0.1f);
        Assert.Equal("2", Game.Scene);
        Game.Load("LevelSelect");
        Game.Find<LevelSelect>("LevelSelect").Back();
        Host.Run(0.6f);
        Assert.Equal("Menu", Game.Scene);
        Game.Load("LevelSelect");
        Game.Find<LevelSelect>("LevelSelect").PlayInfinity();
        Host.Run(0.6f);
        Assert.Equal("Infinity", Game.Scene);
    }

    [Fact]
    public void AVideoUnlocksALockedLevelOnce()
    {
        var lm = Game.Fresh();
        Game.Load("LevelSelect");
        var select = Game.Find<LevelSelect>("LevelSelect");
        var triggers = Game.Find<Animator>("LevelSelect").triggers;
        // Level 5 is locked on a fresh save, so the popup opens and no fade starts.
        // UnlockLevelByAd writes entry 4 as opened immediately, and the fade starts only when
        // ShowVideo reports the video.
        select.LoadLevel(5);
        Assert.NotNull(GameObject.Find("Popup"));
        Assert.Empty(triggers);
        select.UnlockLevelByAd();
        Assert.True(Game.Saved(4));
        lm.ShowVideo();
        Assert.Single(triggers);
        Host.Run(0.6f);
        Assert.Equal("5", Game.Scene);
    }

    [Fact]
    public void PauseAndQuitSaveLevelsSettingsAndColour()
    {
        var lm = Game.Fresh();
        Scenes.Data.data.levelsData[7].opened = true;
        lm.SetSettingsKey("Timer", true);
        Player.ChoosenColor = 3;
        // Pausing and quitting each write the level save, the chosen colour under "CC" and the
        // settings string, where index 3 holds Timer as '1' or '0'.
        Host.Pause(true);
        Assert.True(Game.Saved(7));
        Assert.Equal('1', PlayerPrefs.GetString("GameSettings")[3]);
        Assert.Equal(3, PlayerPrefs.GetInt("CC"));

        Scenes.Data.data.levelsData[8].opened = true;
        lm.SetSettingsKey("Timer", false);
        Player.ChoosenColor = 0;
        Host.Quit();
        Assert.True(Game.Saved(8));
        Assert.Equal('0', PlayerPrefs.GetString("GameSettings")[3]);
        Assert.Equal(0, PlayerPrefs.GetInt("CC"));
    }

    [Fact]
    public void EscapeQuitsThroughTheSdkAndSaves()
    {
        Game.Fresh();
        Scenes.Data.data.levelsData[9].opened = true;
        // Host.quit is cleared first, so only the escape handling can set it.
        Host.quit = false;
        Host.Press(KeyCode.Escape);
        Assert.Contains("SuperSDK exit", Game.Printed(() => Host.Step()));
        Assert.True(Host.quit);
        Assert.True(Game.Saved(9));
    }

    [Fact]
    public void SdkCallbacksReachTheLevelManager()
    {
        var lm = Game.Boot();
        Assert.True(lm.AdsInited);
        int logins = 0;
        // With AdsInited cleared before each of three onError messages, the manager sets it again
        // after only two of them.
        for (int i = 0; i < 3; i++)
        {
            lm.AdsInited = false;
            lm.gameObject.SendMessage("onError", "no network");
            if (lm.AdsInited) logins++;
        }
        Assert.Equal(2, logins);
        int shown = 0;
        // Both the OkgameResult message and ADCallBack raise OnVideoShowed, which gives a count of
        // 2.
        LevelManager.AdWasShowed count = () => shown++;
        LevelManager.OnVideoShowed += count;
        lm.gameObject.SendMessage("OkgameResult", "{}");
        lm.ADCallBack();
        LevelManager.OnVideoShowed -= count;
        Assert.Equal(2, shown);
    }

    [Fact]
    public void OneMusicPlayerLivesAcrossScenes()
    {
        Game.Boot();
        var audio = GameObject.FindGameObjectWithTag("Audio").GetComponent<Audio>();
        Game.Load("Menu");
        // Loading Menu twice must leave the first Audio object as the only one. The screen sleep
        // timeout of -1 is Unity's value for never sleeping.
        Game.Load("Menu");
        Assert.Same(audio, Assert.Single(GameObject.FindGameObjectsWithTag("Audio")).GetComponent<Audio>());
        Assert.Equal(-1, Screen.sleepTimeout);
        // SwitchMusicMute(false) disables the source, and SwitchMusicMute(true) enables it.
        audio.SwitchMusicMute(false);
        Assert.False(audio.GetComponent<AudioSource>().enabled);
        audio.SwitchMusicMute(true);
        Assert.True(audio.GetComponent<AudioSource>().enabled);
    }
}
