/*
 * Runs one level scene. It watches the frame rate and strips camera effects when the rate stays
 * low. It answers death, success, skip and restart requests by setting Animator triggers or
 * loading scenes, and routes rewarded-video callbacks from LevelManager to one-shot handlers. It
 * also captures a frame that Share posts through an Android send intent. Level scenes are expected
 * to be named by their number, since several methods parse the scene name to find their slot in
 * the saved level data.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Colorful;
using UnityStandardAssets.ImageEffects;
using System.Collections;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it survives scene loads; it counts low-frame-rate levels, and from the fourth one
    /// on, the effects switch-off becomes permanent.
    /// </summary>
    static int lowfpslevels = 0;
    public Image WatchIcon;
    public Text LevelName;

    LevelManager lm;
    Scene t; // Scene
    Animator a; // Animator 
    Camera Cam; // Camera
    /// <summary>
    /// Static count of levels where the frame rate dropped before any death; above 3, Start
    /// disables antialiasing right away.
    /// </summary>
    public static int lowfpsforAntiAnalising = 0;
    int lowfps = 0;
    public float fps = 0;
    Texture2D screenTexture;
    bool first = true;
    RenderTexture rt;
    bool ended;
    bool WatchAdBeforeStart;

    public bool tutorial;

    bool completed;

    /// <summary>
    /// Static, so deaths add up across scene loads; while it is 0, the low-frame-rate counters
    /// still advance.
    /// </summary>
    public static int fails;

    // Включить или отключить эффекты и обмануть Fps
    void SwitchEffects(bool disable)
    {
        // Disabling turns bloom and HDR off and the player's eco mode on.
        Cam.GetComponent<BloomOptimized>().enabled = !disable;
        Cam.allowHDR = !disable;
        GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().EcoMode(disable);
    }

    /// <summary>
    /// Checks once a second after a one-second delay. The first low reading turns antialiasing off,
    /// and a second one with effects still on turns effects off for this level and stops the check.
    /// </summary>
    IEnumerator Check()
    {
        yield return new WaitForSeconds(1);

        while (!ended)
        {
            if (fps < 27)
            {
                if (!Menu.DisableEffects && lowfps > 0)
                {

                    if(fails == 0)
                    {
                        lowfpslevels++;                       
                    }


                    // From the fourth counted level on, the switch-off is stored through
                    // LevelManager as well as in Menu.DisableEffects, and the antialiasing counter
                    // restarts from 0.
                    if (lowfpslevels > 3)
                    {                        
                        Menu.DisableEffects = true;
                        lm.SetSettingsKey("EffectsDisable", true);
                        lowfpsforAntiAnalising = 0;
                    }

                    SwitchEffects(true);
                    ended = true;                  
                    break;
                }
                else
                {
                    Cam.GetComponent<Antialiasing>().enabled = false;
                    lowfps++;
                    if(fails == 0)
                    {
                        lowfpsforAntiAnalising++;
                    }
                }

                // With effects already disabled there is nothing further to drop, so the check
                // ends after turning antialiasing off.
                if(Menu.DisableEffects)
                {
                    ended = true;
                    break;
                }

            }
            yield return new WaitForSeconds(1);
        }
    }
    
    // Расчет FPS
    IEnumerator FPSCounter()
    {
        SwitchEffects(Menu.DisableEffects);
        StartCoroutine(Check());
        float deltaTime = 0;
        
        while (!ended)
        {          
            // Exponential moving average of frame time with weight 0.1; frames steady at 0.04 s
            // settle at 25 fps. It starts from 0, so early values are very high, which the
            // one-second wait in Check skips over.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            fps = 1 / deltaTime;
            yield return null;
        }       
    }

    // Подписка на события
    private void OnEnable()
    {
        // Death sets ended, which stops both FPSCounter and Check, and captures the frame for
        // Share.
        Player.died += MakeScreenShoot;
    }
    private void OnDisable()
    {
        Player.died -= MakeScreenShoot;
    }
    // A video not watched to the end leaves its handler on the static event.
    private void OnDestroy()
    {
        LevelManager.OnVideoShowed -= SkipAfterWatchingAd;
        LevelManager.OnVideoShowed -= TooltipAfterAd;
    }

    // Сделать скриншот
    IEnumerator SS()
    {
        yield return new WaitForSeconds(0.15f);
        yield return new WaitForEndOfFrame();
        // Runs 0.15 s later and at frame end, then renders the camera once into a new screen-sized
        // texture that Share reads.
        rt = new RenderTexture(Screen.width, Screen.height, 24);
        Cam.targetTexture = rt;
        Cam.Render();
        Cam.targetTexture = null;
    }

    // Сделать скриншот с паузой
    private void MakeScreenShoot()
    {
        ended = true;
        StartCoroutine(SS());
    }

    // Смерть
    public void Fail()
    {
        fails++;
        lm.failCount++;
        if (t.name != "Infinity")
        {
            // Scene "12" gives i = 11, so levelsData[12], the next level, is checked; the watch
            // icon appears only when that level is still closed.
            int i = int.Parse(t.name) - 1;
            if (i < 47)
            {
                if (!lm.gamedata.data.levelsData[i + 1].opened)
                {
                    WatchIcon.gameObject.SetActive(true);
                }
            }
        }

        // Every fourth death counted in LevelManager shows an interstitial, at 4, 8 and so on; the
        // count resets when leaving for the menu or the next level.
        if (lm.failCount % 4 == 0)
        {
            print("Showing fullscreen ad");
            lm.ShowInterstatial();
        }

        a.SetTrigger("retry");
    }

    // Пропустить (Следующий уровень)
    public void Skip()
    {
        // Same next-level test as Fail; an open next level, or an i of 47 and above, skips
        // straight through the Animator.
        int i = int.Parse(t.name) - 1;
        if (i < 47)
        {
            if (!lm.gamedata.data.levelsData[i + 1].opened)
            {
                // The handler unsubscribes itself, so it runs once per video, and is added once
                // even when an earlier video was not watched to the end.
                LevelManager.OnVideoShowed -= SkipAfterWatchingAd;
                LevelManager.OnVideoShowed += SkipAfterWatchingAd;
                lm.ShowVideo();
            }
            else
            {
                a.SetTrigger("skip");
            }
        }
        else
        {
            a.SetTrigger("skip");
        }
    }

    // Переход на новый уровень после просмотра видео
    void SkipAfterWatchingAd()
    {
        // Removes itself first so one finished video runs it once; the flag then makes
        // LoadNextLevel open the level before loading it.
        LevelManager.OnVideoShowed -= SkipAfterWatchingAd;
        WatchAdBeforeStart = true;
        a.SetTrigger("skip");
    }

    // Просмотр видео перед загрузкой сейва
    // Дополнительные способы открытия уровней без рекламы
    void WatchAdToOpenNextLevel()
    {
        print("Showing ad to skip");
        WatchAdBeforeStart = false;
        // The parsed scene number is the next level's index: from scene "12" this opens
        // levelsData[12] and saves it.
        lm.gamedata.data.levelsData[int.Parse(t.name)].opened = true;
        lm.gamedata.SaveData();
        // The flag was cleared above, so this second LoadNextLevel call loads the scene instead of
        // coming back here.
        LoadNextLevel();
    }

    void WatchAdForHelp()
    {

    }

    // Уровень пройден
    public void Success()
    {
        completed = true;
        StartCoroutine(SS());
        a.SetTrigger("next");
        // Level scenes are numbered from 1, while levels is indexed from 0.
        lm.CompleteLevel(lm.levels[int.Parse(t.name) - 1]);
    }

    // Загрузить меню
    public void BackToMenu()
    {
        // Leaving the level restarts the every-fourth-death interstitial count.
        lm.failCount = 0;
        SceneManager.LoadScene("LevelSelect");
    }

    // Загрузить следующий уровень
    public void LoadNextLevel()
    {
        lm.failCount = 0;
        if (WatchAdBeforeStart)
        {
            WatchAdToOpenNextLevel();
            return;
        }
        // The next level is taken to be the scene directly after this one in build order.
        SceneManager.LoadScene(t.buildIndex + 1);
    }

    // Перезапуск с туториалом за просмотр
    void TooltipAfterAd()
    {
        // Same one-shot pattern as SkipAfterWatchingAd: unsubscribe, then set Player.Tooltip and
        // restart through the Animator.
        LevelManager.OnVideoShowed -= TooltipAfterAd;
        Player.Tooltip = true;
        a.SetTrigger("frestart");
    }

    // Перезапуск с туториалом
    public void RestartWithTooltip()
    {
        // Removing before adding keeps a single subscription if an earlier video did not finish.
        LevelManager.OnVideoShowed -= TooltipAfterAd;
        LevelManager.OnVideoShowed += TooltipAfterAd;
        lm.ShowVideo();
    }

    // Рестарт
    public void RestartLevel()
    {
        SceneManager.LoadScene(t.buildIndex);
    }

    // Включить или выключить пикселизацию
    public void SwitchRetro(bool active)
    {
        Cam.GetComponent<Pixelate>().enabled = active;
    }

    // Дефолтные переменные
    void Start()
    {
        // Cam must be set before FPSCounter starts, because its first step calls SwitchEffects on
        // the camera; lm is found later, and Check waits a second before using it.
        Cam = Camera.main;

        // Включить или отключить пикселизацию
        if (Menu.Retro)
        {
            SwitchRetro(true);
        }

        // Найти Сцену
        t = SceneManager.GetActiveScene();

        // Выключить антиалиасинг, если чуть выше уровня lowfpsforAntiAnalising
        if (lowfpsforAntiAnalising > 3)
        {
            // Starting lowfps at 1 sends the first low reading in Check straight to switching
            // effects off.
            lowfps = 1;
            Cam.GetComponent<Antialiasing>().enabled = false;
        }

        // ECO
        if (Menu.Eco)
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }

        // Обнулить счетчик lowfps, если эффекты выключены
        if(Menu.DisableEffects)
        {
            lowfpslevels = 0;
        }

        // Включить счетчик FPS
       StartCoroutine(FPSCounter());

       // Менеджер уровней
       lm = GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();

       // Имя уровня
       LevelName.text = t.name;

       // Анимация
       a = GetComponent<Animator>();
    }

    public void Share()
    {
        // Шейр с экрана

        if (first)
        {
            // Read once from rt, and later shares reuse this texture. rt exists once SS has run on
            // a death or a success.
            screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
            RenderTexture.active = rt ;
            screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenTexture.Apply();
            RenderTexture.active = null;
            Destroy(rt);
            first = false;
        }

            string shareString = "     ";

            if (completed)
            {
                // Уровень пройден
                if (Application.systemLanguage == SystemLanguage.Russian)
                {
                    shareString = "Мне удалось пройти уровень " + t.name + "! Попробуй ты! #lastlight http://lastlight-dev.example/lastlight";
                }
                else
                {
                    shareString = "Just comleted level " + t.name + "! Try it! #lastlight http://lastlight-dev.example/lastlight";
                }
            }
            else
            {
                if (Application.systemLanguage == SystemLanguage.Russian)
                {
                    // The last scene in build order counts as the infinity level, and LevelName's
                    // current text is used as its seconds figure.
                    if (t.buildIndex == SceneManager.sceneCountInBuildSettings - 1)
                    {
                        shareString = "Продержался " + LevelName.text + " секунд в infinity уровне! А ты сможешь? #lastlight http://lastlight-dev.example/lastlight";
                    }
                    else
                    {
                        shareString = "Не могу пройти уровень " + t.name + "! Можешь помочь? #lastlight http://lastlight-dev.example/lastlight";
                    }
                }
                else
                {
                    if(t.buildIndex == SceneManager.sceneCountInBuildSettings - 1)
                    {
                        shareString = "I withstood " + LevelName.text + " seconds in infinity level! Can you do it better? #lastlight http://lastlight-dev.example/lastlight";
                    }
                    else
                    {
                        shareString = "Can`t complete level " + t.name + "! Can you help me? #lastlight http://lastlight-dev.example/lastlight";
                    }
                   
                }
            }

            byte[] bytes = screenTexture.EncodeToPNG();

            string file_path = System.IO.Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
            System.IO.File.WriteAllBytes(file_path, bytes);
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + file_path);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareString);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "My game news");
            intentObject.Call<AndroidJavaObject>("setType", "image/png");
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            // The intent is started from Unity's current activity, so this path runs only on
            // Android.
            currentActivity.Call("startActivity", intentObject);
        }   
}
