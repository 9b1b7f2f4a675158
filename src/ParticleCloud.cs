/*
 * Describes a sphere or box region and draws it as a yellow gizmo when selected. IsInCloud answers
 * whether a point lies inside it.
 */
using UnityEngine;

public class ParticleCloud : MonoBehaviour {
	public CloudType type = CloudType.Sphere;
	public float width = 1;
	public float height = 0;
	public float depth = 0;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		if(type == CloudType.Sphere)
		{
			Gizmos.DrawWireSphere(transform.position, width);
		}
		else if(type == CloudType.Rectangle)
		{
			Vector3 scale = new Vector3(width, height, depth);

			Gizmos.DrawWireCube(transform.position, scale);
		}
	}

	public bool IsInCloud(Vector3 position)
	{
		if(type == CloudType.Sphere)
		{
			// A sphere uses width as its radius, compared squared. A box uses width, height and
			// depth as full extents centred on the position. Boundary points count as inside, and
			// any other type counts as outside.
			if((position - transform.position).sqrMagnitude > width * width)
				return false;
			return true;
		}
		else if (type == CloudType.Rectangle)
		{
			if(position.x > transform.position.x + width/2 || position.x < transform.position.x - width/2
			   || position.y >  transform.position.y + height/2 || position.y < transform.position.y - height/2
			   || position.z > transform.position.z + depth / 2 || position.z < transform.position.z - depth/2)
			{
				return false;
			}
			return true;
		}
		return false;
	}
}
