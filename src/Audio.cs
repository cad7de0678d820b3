/*
 * Keeps a single music object alive across scene loads, destroys any later copy, and lets callers
 * switch its background AudioSource on or off.
 */
using UnityEngine;

public class Audio : MonoBehaviour {

	AudioSource MusicBgAudio;
	public void SwitchMusicMute(bool active)
	{
		MusicBgAudio.enabled = active;
	}
	
	static bool created = false;
	void OnEnable()
	{
		// The static flag outlives scene loads, so a copy made when a scene reloads removes
		// itself.
		if(created ==true)
		{
			Destroy(gameObject);
		}
		else
		{
			created = true;
			DontDestroyOnLoad(gameObject);

			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			MusicBgAudio = GetComponent<AudioSource>();
			
		}
	}
	#region
	GameObject[] temp;

	Transform[] Enemies;
	Transform KeyObject;

	Transform p = null;
	Transform e = null;
	#endregion
}
