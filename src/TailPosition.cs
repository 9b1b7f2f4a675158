/*
 * Serializable record of a tail position, with its target charge and win flag.
 */
using UnityEngine;

[System.Serializable]
public class TailPosition {
	public float targetCharge;
	public bool isWin;
	public Vector3 position = new Vector3 (1, 0, 0);
}
