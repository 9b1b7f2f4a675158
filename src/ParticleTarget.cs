/*
 * Shows or hides a target according to isWithinBounds and keeps it visible for activeTime seconds
 * once shown; Flash fades the material in and out.
 */
using UnityEngine;
using System.Collections;

public class ParticleTarget : MonoBehaviour {
  
  //Generic Stuff
  public bool isActivatable;
  public Vector3 targetVector;
  public bool isActive;
  private float timeToDeactivate;
  public float activeTime = 3.0f;
  public float magnitudeGive = 1.0f;
  public float angleGive = 5;
  
  public Vector3 position
  {
    get{ return (gameObject.transform.position); }
    set{ gameObject.transform.position = value; }
  }

  // Use this for initialization
  void Start () {
    // Starting activeTime in the past makes the first Update pass its time check at once.
    timeToDeactivate = Time.time - activeTime;
  }
  
  // Update is called once per frame
  void Update() {
    // Once shown, the target is not rechecked until activeTime has passed; while hidden, it is
    // rechecked every frame.
    if(Time.time >= timeToDeactivate)
    {
      if(isWithinBounds(GameManager.instance.universe.fieldVectorAt(transform.position)))
      {
        isActive = true;
        GetComponent<Renderer>().enabled = true;
        GetComponent<Collider>().enabled = true;
        timeToDeactivate = Time.time + activeTime;
      }
      else
      {
        isActive = false;
        GetComponent<Renderer>().enabled = false;
        GetComponent<Collider>().enabled = false;      
      }
    }
  }
  
  private bool isWithinBounds(Vector3 vectorToCheck)
  {
    return isActivatable;
  }

  public IEnumerator Flash()
  {
    // Both colours keep the material's current RGB and change only alpha.
    Color faded = new Color(GetComponent<Renderer>().material.color.r, 
      GetComponent<Renderer>().material.color.g, 
      GetComponent<Renderer>().material.color.b, 
      0.1f);
    Color full = new Color(GetComponent<Renderer>().material.color.r, 
      GetComponent<Renderer>().material.color.g, 
      GetComponent<Renderer>().material.color.b, 
      1.0f);
      
    // Each of the three cycles spends 0.5/3 ≈ 0.17 seconds faded to alpha 0.1 and the same at full
    // alpha, so the flash lasts about one second and ends opaque.
    int numFlashes = 3;
    for(int i=0; i<numFlashes; i++)
    {
      GetComponent<Renderer>().material.color = faded;
      yield return new WaitForSeconds(0.5f/numFlashes);
      GetComponent<Renderer>().material.color = full;
      yield return new WaitForSeconds(0.5f/numFlashes);
    }
  }
}
