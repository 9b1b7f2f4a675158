// Stand-in for the Unity engine (headless): cameras projected for real, and plain physics.
// Colliders are spheres (a character controller counts as a sphere of its radius); raycasts hit the
// nearest; rigidbodies integrate forces, impulses and gravity; overlaps send trigger and collision
// messages with no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>
		/// Cameras start orthographic in this stub, unlike Unity, where a new camera is
		/// perspective.
		/// </summary>
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Color backgroundColor = Color.black;

		public static Camera main
		{
			get
			{
				foreach (GameObject g in Host.SceneObjects())
				{
					if (g.tag != "MainCamera" || !g.activeInHierarchy) continue;
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		float aspect { get { return (float)Screen.width / Screen.height; } }
		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = HalfHeight(p.z);
			Vector3 local = new Vector3((p.x / Screen.width * 2f - 1f) * h * aspect, (p.y / Screen.height * 2f - 1f) * h, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(local.z);
			if (h == 0f) h = 1e-6f;
			return new Vector3((local.x / (h * aspect) + 1f) / 2f * Screen.width, (local.y / h + 1f) / 2f * Screen.height, local.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			if (orthographic)
				return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
			return new Ray(transform.position, ScreenToWorldPoint(new Vector3(p.x, p.y, 1f)) - transform.position);
		}

		internal bool Sees(Vector3 world)
		{
			Vector3 s = WorldToScreenPoint(world);
			return s.z >= nearClipPlane && s.z <= farClipPlane && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider.transform; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		internal virtual float WorldRadius { get { return 0f; } }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal static float MaxScale(Transform t) { Vector3 s = t.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override float WorldRadius { get { return radius * MaxScale(transform); } }
	}

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		internal override float WorldRadius { get { return radius * MaxScale(transform); } }
		/// <summary>
		/// Moves the transform by the whole motion with no collision and returns nothing, unlike
		/// Unity's Move, which stops at colliders and returns CollisionFlags.
		/// </summary>
		public void Move(Vector3 motion) { transform.position += motion; }
	}

	public enum ForceMode { Force, Impulse }

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		Vector3 force, impulse;
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode) { if (mode == ForceMode.Impulse) impulse += f; else force += f; }
		internal void Integrate(float dt)
		{
			velocity += force / mass * dt + impulse / mass;
			if (useGravity) velocity += Physics.gravity * dt;
			transform.position += velocity * dt;
			force = impulse = Vector3.zero;
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.GetComponent<Rigidbody>(); } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		static IEnumerable<Collider> Colliders()
		{
			return Host.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && !c.destroyed);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.PositiveInfinity); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			float best = maxDistance;
			foreach (Collider c in Colliders())
			{
				Vector3 oc = ray.origin - c.WorldCenter;
				float r = c.WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
				if (disc < 0f) continue;
				float t = -b - (float)Math.Sqrt(disc);
				// A ray that starts inside a sphere hits it at distance 0 in this stub, unlike
				// Unity, whose raycasts do not detect colliders that contain the ray's origin.
				if (t < 0f) t = q <= 0f ? 0f : -1f;
				if (t < 0f || t > best) continue;
				best = t;
				hit = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) };
			}
			return hit.collider != null;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit)
		{
			return Raycast(new Ray(start, end - start), out hit, Vector3.Distance(start, end));
		}

		static bool HasBody(Collider c) { return c is CharacterController || c.GetComponent<Rigidbody>() != null; }

		/// <summary>After FixedUpdate: integrate the rigidbodies, then message the overlaps.</summary>
		internal static void Step(List<GameObject> active)
		{
			foreach (Rigidbody rb in active.SelectMany(g => g.components).OfType<Rigidbody>().ToList())
				if (!rb.destroyed) rb.Integrate(Time.fixedDeltaTime * Time.timeScale);

			List<Collider> cs = Colliders().ToList();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < cs.Count; i++)
				for (int j = i + 1; j < cs.Count; j++)
				{
					Collider a = cs[i], b = cs[j];
					if (a.gameObject == b.gameObject || !(HasBody(a) || HasBody(b))) continue;
					if (Vector3.Distance(a.WorldCenter, b.WorldCenter) > a.WorldRadius + b.WorldRadius) continue;
					// Only OnTriggerStay is sent, never OnTriggerEnter or OnTriggerExit as in
					// Unity, and OnCollisionExit is never sent when a pair stops touching.
					if (a.isTrigger || b.isTrigger)
					{
						Host.SendTo(a.gameObject, "OnTriggerStay", b, true, false);
						Host.SendTo(b.gameObject, "OnTriggerStay", a, true, false);
						continue;
					}
					Tuple<Collider, Collider> pair = Tuple.Create(a, b);
					now.Add(pair);
					string msg = touching.Contains(pair) ? "OnCollisionStay" : "OnCollisionEnter";
					Host.SendTo(a.gameObject, msg, new Collision { collider = b }, true, false);
					Host.SendTo(b.gameObject, msg, new Collision { collider = a }, true, false);
				}
			touching = now;
		}
	}
}
