using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The main menu. Its statics hold the settings that the levels read; each handler saves its
/// setting through LevelManager.
/// </summary>
public class Menu : MonoBehaviour
{
    public static bool DisableEffects;
    public static bool Eco;
    public static bool Retro;
    /// <summary>
    /// The same as Enemy's own default.
    /// </summary>
    public static float EnemySpeed = 4.5f;

    LevelManager lm;
    Audio music;

    void Start()
    {
        lm = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();
        music = GameObject.FindGameObjectWithTag("Audio").GetComponent<Audio>();
        DisableEffects = lm.GetSettingsKey("EffectsDisable");
        Eco = lm.GetSettingsKey("Eco");
        Retro = lm.GetSettingsKey("Retro");
        // SwitchMusicMute takes whether the music plays.
        music.SwitchMusicMute(!lm.GetSettingsKey("AudioMute"));
    }

    public void AudioMute(bool mute)
    {
        lm.SetSettingsKey("AudioMute", mute);
        music.SwitchMusicMute(!mute);
    }

    public void EffectsDisable(bool disable)
    {
        DisableEffects = disable;
        lm.SetSettingsKey("EffectsDisable", disable);
    }

    public void EcoMode(bool eco)
    {
        Eco = eco;
        lm.SetSettingsKey("Eco", eco);
    }

    public void RetroMode(bool retro)
    {
        Retro = retro;
        lm.SetSettingsKey("Retro", retro);
    }

    public void Play()
    {
        SceneManager.LoadScene("LevelSelect");
    }
}
