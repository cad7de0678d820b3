/*
 * Keeps a single manager alive across scenes for level progress, packed game settings and ad SDK
 * hooks. The first instance to enable marks itself created, survives scene loads, starts ads and
 * login, reads settings and the chosen colour from PlayerPrefs, and fills the completion arrays
 * from gamedata. Any later instance destroys itself. In the LevelSelect scene, Init sorts the
 * objects tagged Level by numeric name and wraps each one in a Level that colours its button. On
 * pause and on quit, gamedata is saved and settings and colour are written back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public class LevelManager : MonoBehaviour {
        [System.Serializable]
    public class Level
    {
        public GameObject LevelObj;
        public ObscuredBool IsComplete;public ObscuredBool isOpened;
        public int id;
        public Text text;
        public Image complete;
        public Level(GameObject obj, bool comp, bool opened)
        {
            LevelObj = obj;
            text = LevelObj.GetComponentInChildren<Text>();complete=LevelObj.transform.GetChild(0).GetComponent<Image>();
            id = int.Parse(text.text)-1;
            IsComplete = comp;isOpened=opened;
            ChangeLevelStatus();
        }
        public void Init()
        {
            text = LevelObj.GetComponentInChildren<Text>();
            complete = LevelObj.GetComponentInChildren<Image>();
            id = int.Parse(text.text);
        }
        public void ChangeLevelStatus()
        {
            // There are three looks. Opened but not completed gives white text with the completion
            // image hidden. Completed gives black text with the image shown, whatever opened says.
            // Anything else gives grey text.
            if(isOpened && !IsComplete){
                complete.enabled = false;
            	text.color = Color.white;	
            }else if(IsComplete){
                complete.enabled = true;
            	text.color = Color.black;
            }
            else { 
            	complete.enabled = false;
				text.color = Color.grey;
			}
        }
    }

	private static bool created = false;
    public LevelsData gamedata;
	int Restarts;
	int SelectedLevel;
	string GameSettings;
    public Level[] levels;
	public delegate void AdWasShowed ();
	public static event AdWasShowed OnVideoShowed;

	public bool AdsInited;

	public void ShowInterstatial(){
		com.apptutti.ad.SuperSDK.getInstance().instl("YOUR_INTERSTITIAL_ID", this.transform.name);
	}
	public void ShowVideo(){
		com.apptutti.ad.SuperSDK.getInstance().video("YOUR_VIDEO_ID", this.transform.name);
	}

	public void ADInitSuccess(){
		AdsInited = true;
	}
	public void ADCallBack(){
		// Invoking a static event with no subscribers would throw, hence the null check.
		if(OnVideoShowed!=null)OnVideoShowed();
	}


	public int failCount;
	void OkgameResult(string json){
		if(OnVideoShowed!=null)OnVideoShowed();
	}


	GameObject[] AllLevels;

	public bool[] completed;
	public bool[] opened;

	public void CompleteLevel(Level l)
	{
		l.IsComplete = true;
		completed[l.id] = true;
		gamedata.data.levelsData[l.id].completed = true;
		gamedata.data.levelsData[l.id].opened = true;
		// Completing a level also opens the next one. Index 47 is the last of the 48 levels, so it
		// has no next.
		if(l.id<47)
		gamedata.data.levelsData[l.id+1].opened = true;
 		gamedata.SaveData();
	}
	public void RefreshAll()
	{
		for (int i = 0; i < levels.Length;i++)
		{
			completed[i] = levels[i].IsComplete;
            opened[i] = levels[i].isOpened;
		}
	}
	public void UpdateLevelIcons()
	{
		for (int i = 0; i < levels.Length; i++)
        {
			// Rebuilds each Level from saved data, and the constructor refreshes each button's
			// look.
			levels[i] = new Level(AllLevels[i], gamedata.data.levelsData[i].completed,gamedata.data.levelsData[i].opened);
		}
	}
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))com.apptutti.ad.SuperSDK.getInstance().exit();
	}
	public void Init(bool reset)
	{
		if (reset)
		{
			// Passing reset reallocates the arrays at 48 entries each and copies the saved flags
			// into them.
			levels = new Level[LevelCount];
			completed = new bool[LevelCount];
			opened = new bool[LevelCount];
			for(int i=0;i<LevelCount;i++)
           { 
				completed[i] = gamedata.data.levelsData[i].completed;
				opened[i] = gamedata.data.levelsData[i].opened;
			}
		}
		if(SceneManager.GetActiveScene().name=="LevelSelect")
		{
			AllLevels = GameObject.FindGameObjectsWithTag("Level");
			// Exchange-sorts the objects by name parsed as an integer, so "10" comes after "9"
			// rather than after "1". Every object tagged Level needs a numeric name, or int.Parse
			// throws.
			for(int i =0; i<AllLevels.Length-1;i++)for(int i2=i+1;i2<AllLevels.Length;i2++)if(int.Parse(AllLevels[i2].name)<int.Parse(AllLevels[i].name)) {GameObject t = AllLevels[i];AllLevels[i]=AllLevels[i2];AllLevels[i2]=t;}
			// Expects at least LevelCount such objects, and expects levels to have been allocated
			// by an earlier Init(true).
			for (int i = 0; i < LevelCount; i++) levels[i] = new Level(AllLevels[i], gamedata.data.levelsData[i].completed,gamedata.data.levelsData[i].opened);
		}
	}
	int LevelCount = 48;
    /// <summary>
    /// Settings live in one string of '0' and '1' characters, one position per key. This returns a
    /// copy with position id set.
    /// </summary>
    private string SetBoolKey(string array,int id,bool key)
    {
		char[] s = array.ToCharArray();
		s[id] = key ? '1' : '0';
		return new string(s);
    }
	private bool GetBoolKey(string array, int id)
    {
		return array[id]=='1';
	}
	public void SetSettingsKey(string KeyName,bool value)
	{
		int ky;
		// Key positions are AudioMute 0, EffectsDisable 1, Eco 2, Timer 3 and Retro 4. Unknown
		// names are ignored when set and read as false.
		switch(KeyName)
		{
			case "AudioMute":ky=0;break;
			case "EffectsDisable":ky=1;break;
			case "Eco":ky=2;break;
			case "Timer":ky=3;break;
			case "Retro":ky=4;break;
			default:return;
		}
		GameSettings = SetBoolKey(GameSettings,ky,value);
	}
	public bool GetSettingsKey(string KeyName)
	{
		int ky;
		switch(KeyName)
		{
			case "AudioMute":ky=0;break;
			case "EffectsDisable":ky=1;break;
			case "Eco":ky=2;break;
			case "Timer":ky=3;break;
			case "Retro":ky=4;break;
			default:return false;
		}
		return GetBoolKey(GameSettings,ky);
	}
	string fillStringKeys(string s,char value)
	{
		// Pads s with value up to LevelCount characters, so a two-character string gains 46 copies
		// of value.
		for (int i = s.Length; i < LevelCount; i++)
			s+=value;
		return s;
	}
	void OnEnable()
	{
		if (!created)
		{
			created = true;
			DontDestroyOnLoad(this.gameObject);
			com.apptutti.ad.SuperSDK.getInstance().initAd();
			com.apptutti.ad.SuperSDK.getInstance().login(this.transform.name);
			GameSettings = PlayerPrefs.GetString("GameSettings");
			Player.ChoosenColor = PlayerPrefs.GetInt("CC");
			if (GameSettings==string.Empty)
			{
				// With nothing stored, the default "01000" turns on only EffectsDisable.
				GameSettings="01000";
			}
			Init(true);
		}
		else Destroy(this.gameObject);
	}

	int errorCount;
	void onError(string error)
	{
		errorCount++;
		// Login is retried only while fewer than three errors have been counted, so there are at
		// most two retries.
		if(errorCount<3)com.apptutti.ad.SuperSDK.getInstance().login(this.transform.name);
	}

	void SaveData()
	{
		gamedata.SaveData();
	}

	void OnApplicationPause(bool p)
	{
		// Pause saves exactly as quit does, so progress is written each time the app is paused.
		SaveData();
		PlayerPrefs.SetString("GameSettings", GameSettings);
		PlayerPrefs.SetInt("CC", Player.ChoosenColor);

	}
	void OnApplicationQuit()
	{
		SaveData();
		PlayerPrefs.SetString("GameSettings", GameSettings);
		PlayerPrefs.SetInt("CC", Player.ChoosenColor); 
	}
}
