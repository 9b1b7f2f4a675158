/*
 * Flash yields a one-second wait numberOfFlashes times, so the default of 5 takes about five
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class AM_VectorStart : MonoBehaviour {

	public int numberOfFlashes = 5;
	public float lengthOfFlashing = 1;
	
	IEnumerator Flash()  {
		for (int i = 0; i < numberOfFlashes; i++) {
			yield return new WaitForSeconds(1);
		}

	}
}
