/*
 * Fades by stepping the material's "_Cutoff" value between 0 and 1 once per frame in coroutines
 * that callers start. FadeOut goes from 1 to 0, and FadeIn goes from 0 to 1 and then shows
 * myCanvas. The step size is per frame, so the fade's duration depends on the frame rate.
 */
using UnityEngine;
using System.Collections;

public class Fader : MonoBehaviour {

    public bool startFull;
    public GameObject myCanvas;
    public float blendSpeed = 0.01f;

    public float cutoff {
        get {
            return GetComponent<Renderer>().material.GetFloat("_Cutoff");
        }
        set {
            GetComponent<Renderer>().material.SetFloat("_Cutoff", value);
        }
    }

    void Start () {
        if (startFull) {
            GetComponent<Renderer>().material.SetFloat("_Cutoff", 0f);
        } else {
            GetComponent<Renderer>().material.SetFloat("_Cutoff", 1f);
        }
    }
    
	void Update () {
	
	}
 

    public IEnumerator FadeOut() {
        if (Game.instance.sounds.fadeOut != null) {
            AudioSource.PlayClipAtPoint(Game.instance.sounds.fadeOut, Camera.main.transform.position, Game.instance.options.FXVolume);
        }
        Debug.Log("Fading Out");
        GetComponent<Renderer>().material.SetFloat("_Cutoff", 1f);
        // Steps down by blendSpeed each frame, then snaps to 0; with 0.01 it stops stepping at or
        // below 0.11, after about 89 frames.
        while (cutoff > 0.1f + blendSpeed) {
            GetComponent<Renderer>().material.SetFloat("_Cutoff", Mathf.MoveTowards(cutoff, 0f, blendSpeed));
            yield return null;
        }
        GetComponent<Renderer>().material.SetFloat("_Cutoff", 0f);
        yield return null;
    }

    public IEnumerator FadeIn() {
        if (Game.instance.sounds.fadeIn != null) {
            AudioSource.PlayClipAtPoint(Game.instance.sounds.fadeIn, Camera.main.transform.position, Game.instance.options.FXVolume);
        }
        Debug.Log("Fading In");
        GetComponent<Renderer>().material.SetFloat("_Cutoff", 0f);
        // With blendSpeed 0.01, stepping stops at or above 0.97, and the value then snaps to 1.
        while (cutoff < 0.98f - blendSpeed) {
            GetComponent<Renderer>().material.SetFloat("_Cutoff", Mathf.MoveTowards(cutoff, 1f, blendSpeed));
            yield return null;
        }
        GetComponent<Renderer>().material.SetFloat("_Cutoff", 1f);

        if (myCanvas != null) {
            myCanvas.SetActive(true);
        }
        yield return null;
    }
}
