/*
 * Plays a movie section with audio. OnGUI draws the movie full-screen, or a fallback texture when
 * nothing is playing. Any key or click starts PlayMovie, which waits until the movie is ready,
 * plays picture and sound, and sets atEnd when playback finishes so the next press moves to the
 * next section. Space pauses and resumes, F5 restarts, and Escape or Tab skips ahead.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class ShowSWFLevel : Level {
	public string MovieTexture;
	public MovieTexture movTexture;
	public Texture2D noMovieTexture;
	private AudioSource movieAS;

	public bool overrideAudio = false;
	public AudioClip newAudio;

	private bool isPaused = false, atEnd = false;
	
	private void Awake () {
		// Audio comes from newAudio when the movie has none or overrideAudio is set; otherwise it
		// comes from the movie itself. A movie without audio and no newAudio leaves the clip as it
		// is.
		movieAS = GetComponent<AudioSource>();
		if(movTexture.audioClip == null)
		{
			if(newAudio != null)
				movieAS.clip = newAudio;
		}
		else if(overrideAudio && newAudio != null)
		{
			movieAS.clip = newAudio;
		}
		else movieAS.clip = movTexture.audioClip;
	}

	public override void Reset () {
		Stop ();
		atEnd = false; isPaused = false;
	}
	
	private void Update () {
		// Space on a stopped movie is left to the any-key branch, which starts it.
		bool stopped = !movTexture.isPlaying && !isPaused;
		// Holding Control keeps key presses from starting or advancing the movie. The F5, Space
		// and Escape checks below still run.
		if(Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
		{
			
		}
		else if(Input.anyKeyDown || Input.GetMouseButtonDown(0))
		{//按任何键都开始播放视频
			if(!movTexture.isPlaying && !isPaused)
			{
				if(atEnd) {
					Stop ();
					Game.instance.NextSection();
				}
				else { 
					StopCoroutine("PlayMovie");
					StartCoroutine("PlayMovie");
				}
			}
		}
		
		if(Input.GetKeyDown(KeyCode.F5)) { StopCoroutine("PlayMovie");
			StartCoroutine("PlayMovie");
		}
		else if(Input.GetKeyDown(KeyCode.Space) && !stopped) {
			if(isPaused)
				Resume();
			else
				Pause();
		}
		else if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Tab))
		{
			Stop ();
			Game.instance.NextSection();
		}
	}
	
	/// <summary>
	/// Also halts PlayMovie and every other coroutine on this component.
	/// </summary>
	public void Stop() {
		if(movieAS!= null) movieAS.Stop ();
		if(movTexture != null) movTexture.Stop ();
		StopCoroutine("PlayMovie");
		StopAllCoroutines();
	}
	
	public void Pause() {
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "PauseMovie", gameObject.name);
		isPaused = true;
		movTexture.Pause ();
		movieAS.Pause ();
	}
	public void Resume() {
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "ResumeMovie", gameObject.name);
		isPaused = false;
		movTexture.Play ();
		movieAS.Play ();
	}
	public IEnumerator PlayMovie() {
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "MovieStart", gameObject.name);
		
		if(movTexture != null)
		{
			while(!movTexture.isReadyToPlay) yield return null;
			if(movTexture != null) { movTexture.Stop(); movTexture.Play(); }
			else Debug.LogError("ERROR: no movie");
			if(movieAS != null) { 
				movieAS.Stop ();
				Debug.Log ("PLAY AUDIO NOW");
				movieAS.Play ();
			}
			else Debug.LogError("ERROR: no movie sound");
			
			// Keeps waiting while paused, since a paused movie is not playing but must not count
			// as finished.
			while(movTexture.isPlaying || isPaused)
				yield return null;
		}
		if(WELVEVELData.instance != null)
			WELVEVELData.instance.Log(Game.instance.userID, "MovieEnd", gameObject.name);
		Stop ();
		atEnd = true;
		yield return null;
	}
	
	public void OnGUI()
	{
		if(movTexture.isPlaying || isPaused)
			GUI.Label (new Rect(0, 0, Screen.width, Screen.height), movTexture);
		else GUI.Label (new Rect(0, 0, Screen.width, Screen.height), noMovieTexture);
	}
}
