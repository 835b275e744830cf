// Stand-in for the Unity engine's physics: rigid bodies integrated once per fixed step, oriented
// box colliders, raycasts, and enter messages for new contacts (a solid contact stops the body
// where it was before the step).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class PhysicMaterial
	{
		public string name;

		public PhysicMaterial (string name) { this.name = name; }
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int (LayerMask m) { return m.value; }
		public static implicit operator LayerMask (int v) { return new LayerMask { value = v }; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool isKinematic, useGravity = true, freezeRotation;
		internal Vector3 force, torque;
		internal HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>> ();

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce (Vector3 f) { force += f; }
		public void AddTorque (Vector3 t) { torque += t; }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial material;

		internal virtual Physics.Box World () { return new Physics.Box (); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;

		internal override Physics.Box World ()
		{
			Quaternion r = transform.rotation;
			Vector3 s = transform.lossyScale;
			return new Physics.Box {
				c = transform.TransformPoint (center),
				a = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
				h = new[] { Math.Abs (s.x * size.x) / 2, Math.Abs (s.y * size.y) / 2, Math.Abs (s.z * size.z) / 2 }
			};
		}
	}

	public static class Physics
	{
		internal struct Box
		{
			public Vector3 c;
			public Vector3[] a;
			public float[] h;

			public Vector3 Closest (Vector3 p)
			{
				Vector3 d = p - c, q = c;
				for (int i = 0; i < 3; i++)
					q += a[i] * Mathf.Clamp (Vector3.Dot (d, a[i]), -h[i], h[i]);
				return q;
			}
		}

		public static Vector3 gravity = new Vector3 (0, -9.81f, 0);

		static IEnumerable<T> Active<T> (GameObject root) where T : Component
		{
			List<GameObject> list = root == null ? Engine.objects : new List<GameObject> { root };
			foreach (GameObject o in list.ToArray ()) {
				if (!o.activeInHierarchy)
					continue;
				foreach (Component c in o.components)
					if (c is T && (!(c is Collider) || ((Collider)c).enabled))
						yield return (T)c;
				if (root != null)
					foreach (Transform child in o.transform)
						foreach (T c in Active<T> (child.gameObject))
							yield return c;
			}
		}

		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			return Raycast (ray.origin, ray.direction, out hit, maxDistance, layerMask);
		}

		/// <summary>Nearest hit among active colliders of the mask's layers; a box holding the origin is not hit.</summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit ();
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (Collider col in Active<Collider> (null)) {
				if ((layerMask & (1 << col.gameObject.layer)) == 0)
					continue;
				Box b = col.World ();
				Vector3 d = origin - b.c, normal = Vector3.zero;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				bool inside = true, miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					float e = Vector3.Dot (b.a[i], d), f = Vector3.Dot (b.a[i], dir);
					inside &= Math.Abs (e) <= b.h[i];
					if (Math.Abs (f) < 1e-6f) {
						miss = Math.Abs (e) > b.h[i];
						continue;
					}
					float t1 = (-b.h[i] - e) / f, t2 = (b.h[i] - e) / f;
					if (Math.Min (t1, t2) > near) {
						near = Math.Min (t1, t2);
						normal = b.a[i] * (f > 0 ? -1 : 1);
					}
					far = Math.Min (far, Math.Max (t1, t2));
				}
				if (!miss && !inside && near <= far && near >= 0 && near <= best) {
					best = near;
					found = true;
					hit = new RaycastHit { point = origin + dir * near, normal = normal, collider = col };
				}
			}
			return found;
		}

		static bool Overlap (Box a, Box b, float margin)
		{
			List<Vector3> axes = new List<Vector3> (a.a);
			axes.AddRange (b.a);
			foreach (Vector3 x in a.a)
				foreach (Vector3 y in b.a)
					axes.Add (Vector3.Cross (x, y));
			Vector3 t = b.c - a.c;
			foreach (Vector3 l in axes) {
				if (l.magnitude < 1e-5f)
					continue;
				float r = 0;
				for (int i = 0; i < 3; i++)
					r += a.h[i] * Math.Abs (Vector3.Dot (a.a[i], l)) + (b.h[i] + margin) * Math.Abs (Vector3.Dot (b.a[i], l));
				if (Math.Abs (Vector3.Dot (t, l)) > r)
					return false;
			}
			return true;
		}

		internal static void Step ()
		{
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody rb in Active<Rigidbody> (null)) {
				if (rb.isKinematic) {
					rb.velocity = rb.angularVelocity = rb.force = rb.torque = Vector3.zero;
					continue;
				}
				rb.velocity += (rb.force / rb.mass + (rb.useGravity ? gravity : Vector3.zero)) * dt;
				rb.velocity *= Mathf.Clamp01 (1 - rb.drag * dt);
				// Torque is divided by mass rather than by an inertia tensor as in Unity, so a
				// body's shape and size do not change how fast it spins up.
				rb.angularVelocity += rb.torque / rb.mass * dt;
				rb.angularVelocity *= Mathf.Clamp01 (1 - rb.angularDrag * dt);
				rb.force = rb.torque = Vector3.zero;
				Transform t = rb.transform;
				Vector3 pos = t.position;
				Quaternion rot = t.rotation;
				t.position += rb.velocity * dt;
				if (!rb.freezeRotation)
					t.rotation = Quaternion.AngleAxis (rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;
				Contacts (rb, pos, rot);
			}
		}

		static void Contacts (Rigidbody rb, Vector3 pos, Quaternion rot)
		{
			List<Collider> own = new List<Collider> (Active<Collider> (rb.gameObject));
			List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>> ();
			List<Box> ownBoxes = own.ConvertAll (c => c.World ());
			bool blocked = false;
			foreach (Collider other in Active<Collider> (null)) {
				if (own.Contains (other))
					continue;
				Box box = other.World ();
				for (int i = 0; i < own.Count; i++) {
					Collider mine = own[i];
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider> (mine, other);
					if (Overlap (ownBoxes[i], box, 0)) {
						blocked |= !mine.isTrigger && !other.isTrigger;
						if (rb.contacts.Add (pair))
							entered.Add (pair);
					} else if (!Overlap (ownBoxes[i], box, 0.5f))
						rb.contacts.Remove (pair);
				}
			}
			rb.contacts.RemoveWhere (p => !own.Contains (p.Key));
			if (blocked) {
				// Zeroing both velocities along with restoring the pose differs from Unity, which
				// separates overlapping bodies and can keep sliding or bouncing motion.
				rb.transform.position = pos;
				rb.transform.rotation = rot;
				rb.velocity = rb.angularVelocity = Vector3.zero;
			}
			// Only the moving body's object gets a message, and only when a contact begins; Unity
			// also messages the other object and sends Stay and Exit messages.
			foreach (KeyValuePair<Collider, Collider> pair in entered) {
				if (pair.Key.isTrigger || pair.Value.isTrigger)
					rb.gameObject.SendMessage ("OnTriggerEnter", pair.Value);
				else
					rb.gameObject.SendMessage ("OnCollisionEnter", new Collision {
						gameObject = pair.Value.gameObject,
						contacts = new[] { new ContactPoint { point = pair.Value.World ().Closest (pair.Key.World ().c) } }
					});
			}
		}
	}
}
