/*
 * Each frame aligns the object with the camera's rotation, using the main camera by default, then
 * flips it 180 degrees about z.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
	public Camera m_Camera;
	
	void Start () {
		if (m_Camera==null)
			m_Camera = Camera.main;
	}
	
	void Update()
	{
		transform.LookAt(transform.position + m_Camera.transform.rotation*Vector3.back,m_Camera.transform.rotation*Vector3.up );
	
		Vector3 rot = new Vector3(0, 0, 180);
		transform.Rotate (rot);
	
	}
	
}
