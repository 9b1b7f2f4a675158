/*
 * Records an obstacle's world position and local rotation in Awake, and Reset restores both.
 */
using UnityEngine;

public class FH_Obstacle : MonoBehaviour {
    public Vector3 startPosition;
    public Quaternion startRotation;

    public void Awake() {
        startPosition = transform.position;
        startRotation = transform.localRotation;
    }

    public void Reset() {
        transform.position = startPosition;
        transform.localRotation = startRotation;
    }

}
