/*
 * Plays the LightningBurst animation on every child on the first Update, waits one second, then
 * destroys the object. The run flag keeps the sequence from starting twice.
 */
using UnityEngine;
using System.Collections;

public class LightningBall : MonoBehaviour {
	bool run = false;

	private void Update () {
		if(!run) {
			StartCoroutine("StartExplosion");
		}
		run = true;
	}

	private IEnumerator Explode() {
		foreach(Transform child in this.transform) {
			child.GetComponent<Animation>().Play("LightningBurst");
		}
		yield return new WaitForSeconds(1);
	}

	private IEnumerator StartExplosion() {
		yield return StartCoroutine(Explode()); 
		Destroy(this.gameObject);
	}
}
