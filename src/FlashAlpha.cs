/*
 * Blinks the renderer's material between two alpha values while keeping its colour, using a
 * coroutine started through Flash. The on and off colours are taken once from the material colour
 * when the coroutine begins.
 */
using UnityEngine;
using System.Collections;

public class FlashAlpha : MonoBehaviour {

    public float alphaAtOff;
    public float secondsToFlash = 1.0f;
    public int numberOfFlashes = 4;
    public float alphaAtOn = 1.0f;

    // Use this for initialization
    void Start () {
        if (GetComponent<Renderer>() == null)
        {
            Debug.Log("ERROR: Flash component on object with no renderer: " + gameObject.name);
        }
    }

    void Flash()
    {
        StartCoroutine("DoFlash");
    }

    IEnumerator DoFlash()
    {
        Color onColor = new Color(GetComponent<Renderer>().material.color.r, GetComponent<Renderer>().material.color.g, GetComponent<Renderer>().material.color.b, alphaAtOn);
        Color offColor = new Color(GetComponent<Renderer>().material.color.r, GetComponent<Renderer>().material.color.g, GetComponent<Renderer>().material.color.b, alphaAtOff);

        // The total time is split evenly: 1 second and 4 flashes give 0.25 s per flash, 0.125 s on
        // and 0.125 s off. With zero flashes the loop never runs.
        float secondsOfOneFlash = secondsToFlash / numberOfFlashes;
        for (int i = 0; i < numberOfFlashes; i++)
        {
            GetComponent<Renderer>().material.color = onColor;
            yield return new WaitForSeconds(secondsOfOneFlash / 2);
            GetComponent<Renderer>().material.color = offColor;
            yield return new WaitForSeconds(secondsOfOneFlash / 2);
            // Each pass ends with the on colour set, so the material is left at alphaAtOn after
            // the last flash.
            GetComponent<Renderer>().material.color = onColor;
        }
        yield return null;
    }
}
