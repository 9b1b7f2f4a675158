/*
 * Plays an assigned movie with its audio on a GUITexture. Awake sizes the inset from the screen
 * size and the movie's aspect ratio.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
[RequireComponent (typeof (GUITexture))]
public class PlayVideoLetterbox : MonoBehaviour {
	private GUITexture videoGUItex;
	private MovieTexture mTex;
	private AudioSource movieAS;
	public MovieTexture movieName;
	
	void Awake(){//修改给这个脚本的GUITexture
		videoGUItex = GetComponent<GUITexture>();
		movieAS = GetComponent<AudioSource>();
		mTex = movieName;
		movieAS.clip = mTex.audioClip;
		// For a 1024x768 screen and a 16:9 movie, the fitted height is 576, so guitHeight is -192
		// and guitYPos is -288.
		float guitHeight = -(Screen.height - (Screen.width/(mTex.width/(float)mTex.height)));
		float guitYPos = (-Screen.height - guitHeight) / 2;
		videoGUItex.pixelInset = new Rect (Screen.width /2, guitYPos, 0, guitHeight);
	}
	
	void Start () {
		videoGUItex.texture = mTex;
		mTex.Play();
		movieAS.Play();
	}
}
