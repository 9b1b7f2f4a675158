/*
 * While run is set, rotates the object each frame by spinSpeed degrees per frame about each
 * enabled axis.
 */
using UnityEngine;

public class SpinAnimation : MonoBehaviour {
    public bool run = false;
    public bool random = false;
    public float spinSpeed = 2.0f;
    public float maxSpeed = 2.0f;
    public float randomThresh = 2.0f;
    float randomMultiplier = 1.0f;
    public bool x = false;
    public bool y = false;
    public bool z = false;

    // Use this for initialization
    void Start () {
        float randNum = Random.Range(10.0f, 20.0f);
        // With random set, Start replaces spinSpeed with a value from 10 to 20.
        if(random == true)
        {
            spinSpeed = randNum;
        }
      
    }
	
	// Update is called once per frame
	void Update () {
       
        if(run)
        {
            // randomMultiplier stays 1, so each axis factor is 0 or 1.
            int _x = (int)((x ? 1 : 0) * randomMultiplier);
            int _y = (int)((y ? 1 : 0) * randomMultiplier);
            int _z = (int)((z ? 1 : 0) * randomMultiplier);
            transform.Rotate(_x * spinSpeed, _y * spinSpeed,_z * spinSpeed);
        }
	}    
}
