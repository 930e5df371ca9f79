/*
 * Keeps this object across scene loads and switches its audio source between the game and menu
 * clips, replaying only when the track changes.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour {

	public AudioClip GameTheme;
	public AudioClip MenuTheme;
	
	/// <summary>
	/// Starts at 0, the menu value, so menumusic() does nothing until gamemusic() has run once.
	/// </summary>
	private int musicplaying;

	void Start () {
		DontDestroyOnLoad(this.gameObject);
	}

	void Update () {
	
	}
	
	public void gamemusic(){
		if(musicplaying != 1)
		{
			musicplaying = 1;
			audio.clip = GameTheme;
			audio.Play ();
		}
	}
	
	public void menumusic(){
		if(musicplaying != 0)
		{
			musicplaying = 0;
			audio.clip = MenuTheme;
			audio.Play ();
		}
	}
}
