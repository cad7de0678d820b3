/*
 * Drives the level select screen. LoadLevel fades into an opened level's scene, which is named by
 * its number. For a locked level it remembers the level and shows an ad popup, and a video watched
 * through UnlockLevelByAd opens and saves that level and then loads it. Share renders the share
 * camera to a PNG and passes it with a text to an Android send intent. Start finds the persistent
 * LevelManager and calls Init(false) so the buttons reflect saved progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class LevelSelect : MonoBehaviour {
    public LevelsData gamedata;
    public EasyTween AdPopup;
    public Camera Cam;
    public Camera ShareCam;
	Animator a;
    int levelGonnaLoad;
    public void LoadLevel(int id)
    {
        // id is one-based: LoadLevel(3) checks levelsData[2] and loads the scene named "3".
        if (gamedata.data.levelsData[id-1].opened)
        {
            StartCoroutine(Fade(id.ToString()));
            return;
        }
        // Stores the zero-based index, and AfterVideoWatch adds the one back.
        levelGonnaLoad=id-1;
        AdPopup.OpenCloseObjectAnimation();
    }
    void AfterVideoWatch()
    {
		// Unsubscribing first means a later video cannot unlock this level again.
		LevelManager.OnVideoShowed-=AfterVideoWatch;
        gamedata.data.levelsData[levelGonnaLoad].opened=true;
        gamedata.SaveData();
        // The level is now opened, so this call takes the fade path.
        LoadLevel(levelGonnaLoad+1);
    }
    LevelManager lm;
    public void UnlockLevelByAd(){
		// The event is static, so the handler is added only when an unlock is asked for, once
		// even when an earlier video was not watched to the end.
		LevelManager.OnVideoShowed-=AfterVideoWatch;
		LevelManager.OnVideoShowed+=AfterVideoWatch;
        lm.ShowVideo();
    }
    // A video not watched to the end leaves the handler on the static event, so it goes with this
    // object.
    void OnDestroy()
    {
		LevelManager.OnVideoShowed-=AfterVideoWatch;
    }
    public void Back()
    {
        StartCoroutine(Fade("Menu"));
    }
    IEnumerator Fade(string level)
    {
        a.SetTrigger("Fade");
        // The animator takes the trigger at its next update, so the fade clip is current a frame
        // later.
        yield return null;
        AnimatorClipInfo[] inf = a.GetCurrentAnimatorClipInfo(0);
        yield return new WaitForSeconds(inf[0].clip.length);
        SceneManager.LoadScene(level);
    }

	public static int shared;

	IEnumerator S()
	{
		// Waiting for the end of the frame means this frame's rendering is done before the
		// capture.
		yield return new WaitForEndOfFrame ();
		RenderTexture rt = new RenderTexture (Screen.width,Screen.height,24);
		ShareCam.targetTexture=rt;
		ShareCam.Render ();
		// ReadPixels copies from the active render texture, so rt is made active before the read
		// and cleared afterwards.
		RenderTexture.active = rt;
		ShareCam.targetTexture = null;
		Texture2D screenTexture = new Texture2D(Screen.width,Screen.height,TextureFormat.RGB24,true);
		RenderTexture.active = rt;
		screenTexture.ReadPixels(new Rect(0,0,Screen.width,Screen.height),0,0);
		screenTexture.Apply ();
		RenderTexture.active = null;
		Destroy (rt);
		string toShare;
		if(Application.systemLanguage==SystemLanguage.Russian)
		toShare = "Мне нравится #lastlightgame http://studio.example/lastlight";
		else toShare = "i like #lastlightgame http://studio.example/lastlight";

		byte[] dataToSave = screenTexture.EncodeToPNG();
		Destroy (screenTexture);
		// The file is named by local time to the second, which gives each capture its own file
		// under persistentDataPath.
		string destination = System.IO.Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
		System.IO.File.WriteAllBytes(destination, dataToSave);
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), toShare);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "Challenge");
		intentObject.Call<AndroidJavaObject>("setType", "image/png");

		AndroidJavaClass  unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity",intentObject);
	}
	public void Share(){
		StartCoroutine(S());
	}
	public void PlayInfinity(){
		StartCoroutine(Fade("Infinity"));
	}
    void Start ()
    {
        // Caps the frame rate at 60.
        Application.targetFrameRate = 60;
		a = GetComponent<Animator>();
        lm=GameObject.FindGameObjectWithTag("LevelManager").GetComponent<LevelManager>();
        lm.Init(false);
    }
}
