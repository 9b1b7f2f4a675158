using UnityEngine;

/// <summary>
/// A spark between two ions: a line from startPoint to endPoint, drawn for lifeTime seconds and then
/// destroyed. The spark maker sets both points right after making it, before Start runs.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class SL_Spark : MonoBehaviour {

	public Vector3 startPoint;
	public Vector3 endPoint;
	public float lifeTime = 0.25f;

	void Start () {
		LineRenderer line = GetComponent<LineRenderer>();
		line.SetVertexCount(2);
		line.SetPosition(0, startPoint);
		line.SetPosition(1, endPoint);
		Destroy(gameObject, lifeTime);
	}
}
