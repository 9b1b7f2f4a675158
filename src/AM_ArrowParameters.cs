/*
 * Groups the body, head and sphere of one arrow model so a drawing script can place, aim, lengthen
 * and recolour them together. Stretch sets the body's local Y scale and moves the head to that
 * same local Y.
 */
using UnityEngine;

public class AM_ArrowParameters : MonoBehaviour {
	
	public GameObject body;
	public GameObject head;
	public GameObject sphere;

	public Material arrowMat;
	public Material traceMat;
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	
	public void Stretch(float  amt)  {
		body.transform.localScale = new Vector3 (body.transform.localScale.x, amt, body.transform.localScale.z);
		head.transform.localPosition = new Vector3 (0, amt, 0);
	}
	
	public void Position(Vector3 pos)  {
		transform.position = pos;
	}
	
	public void LookAt(Vector3 pos)  {
		// transform.LookAt points the local Z axis at the target. The fixed 90-degree turns then
		// reorient the model relative to that direction.
		transform.LookAt (pos);
		transform.Rotate(0, 90, 90);
	}
	
	public void TraceMaterial() {
		head.GetComponent<Renderer>().material = traceMat;
		body.GetComponent<Renderer>().material = traceMat;
		sphere.GetComponent<Renderer>().material = traceMat;
	}
	
	public void SetMaterial(Material newMat)  {
		head.GetComponent<Renderer>().material = newMat;
		body.GetComponent<Renderer>().material = newMat;
		sphere.GetComponent<Renderer>().material = newMat;
	}
}
