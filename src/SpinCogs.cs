/*
 * Starts and stops the motion of every object tagged Cogs, found once in Start, by running one
 * coroutine per cog. Play coroutines raise an AnimatedTexture frame rate or a SpinAnimation speed
 * each frame, and stop coroutines ease it down to zero. The shared play flag links the two: Stop
 * clears it, and each play loop ends on its next frame. Holding N or M calls Play or Stop every
 * frame.
 */
using UnityEngine;
using System.Collections;

public class SpinCogs : MonoBehaviour {

    public const string cogs = "Cogs";

    public static SpinCogs instance;

    public bool play = false;

    GameObject[] cogList;
    GameObject[] allCogs;

	// Use this for initialization
	void Start () {
        instance = this;
        allCogs = GameObject.FindGameObjectsWithTag(cogs);
    }
	
	// Update is called once per frame
	void Update () {

        #region PLAY-STOP CONTROL DEBUG
        if (Input.GetKey("n"))
        {
            Play();
        }
        if (Input.GetKey("m"))
        {
            Stop();
        }
        #endregion
    }

    public void Play()
    {
        // The guard keeps repeat calls, such as a held N key, from starting a second set of
        // coroutines while the first set runs.
        if(play == false)
        {
            foreach (GameObject g in allCogs)
            {
                StartCoroutine(PlayCogAnimation(g));
            }
        }
    }

    public void Stop()
    {
        foreach (GameObject g in allCogs)
        {
            StartCoroutine(StopCogAnimation(g));
        }
    }

    public IEnumerator PlayCogAnimation(GameObject g)
    {
        play = true;
        while (play)
        {
            if (g.GetComponent<AnimatedTexture>() != null)
            {
                AnimatedTexture e = g.GetComponent<AnimatedTexture>();
                if (e._fps < e._maxFps)
                {
                    e._fps += 1;
                }
            }
            else if (g.GetComponent<SpinAnimation>() != null)
            {
                SpinAnimation s = g.GetComponent<SpinAnimation>();
                // Lerp with Time.deltaTime moves the speed by that fraction of the remaining gap
                // each frame, so 2 toward 4 at 0.02 s gives 2.04. The speed nears maxSpeed without
                // a fixed end time.
                if (Mathf.Abs(s.spinSpeed) < Mathf.Abs(s.maxSpeed))
                    s.spinSpeed = Mathf.Lerp(s.spinSpeed, s.maxSpeed, Time.deltaTime);
            }

            yield return null;
        }
    }

    public IEnumerator StopCogAnimation(GameObject g)
    {
        play = false;

        bool stopping = true;
        while (stopping)
        {
            if (g.GetComponent<AnimatedTexture>() != null)
            {
                AnimatedTexture e = g.GetComponent<AnimatedTexture>();

                if (e._fps > 0)
                {
                    // The int cast drops the fraction: 30 at 0.02 s becomes 29.4 and then 29. The
                    // rate therefore falls by at least one per frame while deltaTime is above
                    // zero.
                    e._fps = (int)Mathf.Lerp(e._fps, 0, Time.deltaTime);
                }
                else
                {
                    stopping = false;
                }
            }
            else if (g.GetComponent<SpinAnimation>() != null)
            {
                SpinAnimation s = g.GetComponent<SpinAnimation>();

                s.spinSpeed = Mathf.Lerp(s.spinSpeed, 0, Time.deltaTime);
                // Below 0.08 the speed is snapped to 0 and the loop ends, since the lerp alone
                // only approaches zero.
                if (Mathf.Abs(s.spinSpeed) < 0.08)
                {
                    stopping = false;
                    s.spinSpeed = 0;
                }
            }

            
            yield return null;
        }
    }
}
