// Stand-in for the Unity engine's physics and camera (UnityEngine): box colliders, rigid bodies
// integrated each fixed step, trigger and collision messages, ray and capsule casts, a perspective camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3 (0, -9.81f, 0);
		static HashSet<Tuple<Rigidbody, Collider>> touching = new HashSet<Tuple<Rigidbody, Collider>> ();

		// The nearest collider hit from outside within the distance.
		public static bool Raycast (Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit ();
			float best = distance, d;
			// Only box colliders count and the hit holds no point, normal or distance, unlike
			// Unity, which fills these for any collider type.
			foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider> ()) {
				Vector3 o = c.transform.InverseTransformPoint (ray.origin);
				if (new Bounds (c.center, c.size).IntersectRay (new Ray (o, c.transform.InverseTransformPoint (ray.origin + ray.direction) - o), out d) && d > 0 && d <= best) {
					best = d;
					hit.collider = c;
				}
			}
			return hit.collider != null;
		}

		// Every collider on the mask that the capsule from p1 to p2 sweeps along direction.
		public static RaycastHit[] CapsuleCastAll (Vector3 p1, Vector3 p2, float radius, Vector3 direction, float distance, int layerMask)
		{
			float grow = 2 * radius + Vector3.Distance (p1, p2), d;
			Ray ray = new Ray ((p1 + p2) / 2, direction.normalized);
			// Widened bounds stand in for a true capsule sweep, so this can report colliders
			// beside the path that Unity's sweep would miss.
			return Object.FindObjectsOfType<Collider> ().Where (c => (layerMask & 1 << c.gameObject.layer) != 0)
				.Where (c => new Bounds (c.bounds.center, c.bounds.size + new Vector3 (grow, grow, grow)).IntersectRay (ray, out d) && d <= distance)
				.Select (c => new RaycastHit { collider = c }).ToArray ();
		}

		// Moves the bodies, then sends OnTriggerEnter/Stay and OnCollisionEnter for their colliders' overlaps.
		internal static void Step (float dt)
		{
			// Unlike Unity, overlapping bodies are never pushed apart here, and no Exit or
			// OnCollisionStay messages are sent.
			Rigidbody[] bodies = Object.FindObjectsOfType<Rigidbody> ();
			Collider[] colliders = Object.FindObjectsOfType<Collider> ();
			HashSet<Tuple<Rigidbody, Collider>> now = new HashSet<Tuple<Rigidbody, Collider>> ();
			foreach (Rigidbody body in bodies) {
				body.Step (dt);
			}
			foreach (Rigidbody body in bodies) {
				Collider[] own = body.GetComponentsInChildren<Collider> ();
				foreach (Collider other in colliders.Except (own)) {
					Collider mine = own.FirstOrDefault (c => c.bounds.Intersects (other.bounds));
					if (mine == null) {
						continue;
					}
					Tuple<Rigidbody, Collider> pair = Tuple.Create (body, other);
					bool first = !touching.Contains (pair);
					now.Add (pair);
					if (other.isTrigger || mine.isTrigger) {
						foreach (string message in first ? new[] { "OnTriggerEnter", "OnTriggerStay" } : new[] { "OnTriggerStay" }) {
							body.gameObject.Send (message, other);
							other.gameObject.Send (message, mine);
						}
					} else if (first) {
						body.gameObject.Send ("OnCollisionEnter", new Collision { gameObject = other.gameObject });
						other.gameObject.Send ("OnCollisionEnter", new Collision { gameObject = body.gameObject });
					}
				}
			}
			touching = now;
		}
	}

	public enum RigidbodyInterpolation { None, Interpolate }

	public class Rigidbody : Component
	{
		public float mass = 1, angularDrag = 0.05f;
		public Vector3 velocity, centerOfMass;
		public RigidbodyInterpolation interpolation;
		Vector3 angularVelocity, force, torque;

		public void AddForce (Vector3 f) { force += f; }
		public void AddTorque (Vector3 t) { torque += t; }

		public void AddForceAtPosition (Vector3 f, Vector3 position)
		{
			force += f;
			torque += Vector3.Cross (position - transform.TransformPoint (centerOfMass), f);
		}

		// Semi-implicit Euler about the centre of mass, with a box inertia from the first box collider
		// and Unity's angular damping.
		internal void Step (float dt)
		{
			BoxCollider box = GetComponentInChildren<BoxCollider> ();
			Vector3 s = box ? box.size : new Vector3 (1, 1, 1);
			Vector3 inertia = new Vector3 (s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (mass / 12);
			Quaternion r = transform.rotation;
			Vector3 com = transform.TransformPoint (centerOfMass), t = Quaternion.Inverse (r) * torque;
			velocity += (force / mass + Physics.gravity) * dt;
			angularVelocity += r * new Vector3 (t.x / inertia.x, t.y / inertia.y, t.z / inertia.z) * dt;
			angularVelocity *= 1 / (1 + dt * angularDrag);
			transform.rotation = Quaternion.AngleAxis (angularVelocity.magnitude * dt * 180 / Mathf.PI, angularVelocity) * r;
			transform.position += com + velocity * dt - transform.TransformPoint (centerOfMass);
			force = torque = Vector3.zero;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds (transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = new Vector3 (1, 1, 1);

		public override Bounds bounds { get { return Bounds.Of (transform, center, size); } }
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public struct RaycastHit
	{
		public Collider collider;

		public Transform transform { get { return collider.transform; } }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f;
		public int pixelWidth = 1024, pixelHeight = 768;

		public static Camera main {
			get {
				GameObject g = GameObject.FindGameObjectWithTag ("MainCamera");
				return g ? g.GetComponent<Camera> () : null;
			}
		}

		public Ray ScreenPointToRay (Vector3 p)
		{
			return new Ray (transform.position, (ViewportToWorldPoint (new Vector3 (p.x / pixelWidth, p.y / pixelHeight, 1)) - transform.position).normalized);
		}

		// x and y across the view from 0 to 1, z the distance along the camera's forward.
		public Vector3 ViewportToWorldPoint (Vector3 v)
		{
			float h = (float)Math.Tan (fieldOfView * Mathf.PI / 360) * 2 * v.z;
			return transform.position + transform.TransformDirection (new Vector3 ((v.x - 0.5f) * h * pixelWidth / pixelHeight, (v.y - 0.5f) * h, v.z));
		}
	}
}
