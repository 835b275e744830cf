// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. Destroy is deferred to the end of the frame and a destroyed object
// compares equal to null, as in Unity; the player loop that drives them is Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool Dead (Object o) { return ReferenceEquals (o, null) || o.destroyed; }

		public static implicit operator bool (Object o) { return !Dead (o); }
		public static bool operator == (Object a, Object b) { return Dead (a) ? Dead (b) : !Dead (b) && ReferenceEquals (a, b); }
		public static bool operator != (Object a, Object b) { return !(a == b); }

		public static void Destroy (Object obj)
		{
			if (obj)
				Engine.destroyQueue.Add (obj);
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			// Only a GameObject can be copied here, and any other Object throws an
			// InvalidCastException; Unity also accepts a component, clones its GameObject and
			// returns the matching component of the copy.
			GameObject copy = Engine.Copy ((GameObject)original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.Awaken (copy);
			return copy;
		}

		public static T[] FindObjectsOfType<T> () where T : Component
		{
			List<T> found = new List<T> ();
			foreach (GameObject o in Engine.objects)
				if (o.activeInHierarchy)
					foreach (Component c in o.components)
						if (c is T)
							found.Add ((T)c);
			return found.ToArray ();
		}

		internal Object Clone () { return (Object)MemberwiseClone (); }
	}

	public sealed class GameObject : Object
	{
		public int layer;
		public bool isStatic;
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		internal bool active = true, prefab;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform ();
			transform.gameObject = this;
			components.Add (transform);
			Engine.objects.Add (this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get {
				Transform p = transform.parent;
				return active && !destroyed && (p == null ? !prefab : p.gameObject.activeInHierarchy);
			}
		}

		public void SetActive (bool value)
		{
			// Deactivating only clears the flag, unlike Unity, which also calls OnDisable on the
			// enabled behaviours of the object and of its children that become inactive.
			active = value;
			if (value)
				Engine.Awaken (this);
		}

		public T AddComponent<T> () where T : Component, new()
		{
			T c = new T ();
			c.gameObject = this;
			components.Add (c);
			if (c is MonoBehaviour)
				Engine.behaviours.Add (c as MonoBehaviour);
			Engine.Awaken (this);
			return c;
		}

		public T GetComponent<T> () where T : Component
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					return (T)c;
			return null;
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Camera camera { get { return GetComponent<Camera> (); } }

		/// <summary>"A/B" finds an active B whose parent is named A.</summary>
		public static GameObject Find (string path)
		{
			string[] parts = path.Split ('/');
			foreach (GameObject o in Engine.objects) {
				if (!o.activeInHierarchy || o.name != parts[parts.Length - 1])
					continue;
				Transform t = o.transform;
				int i = parts.Length - 2;
				while (i >= 0 && t.parent != null && t.parent.name == parts[i]) {
					t = t.parent;
					i--;
				}
				if (i < 0)
					return o;
			}
			return null;
		}

		/// <summary>
		/// Unity's SendMessage returns nothing and by default logs an error when no component has
		/// the method; here the result instead tells whether any behaviour received the message.
		/// </summary>
		public bool SendMessage (string methodName, params object[] args)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray ())
					if (c is Behaviour)
						received |= Engine.Call (c, methodName, args);
			return received;
		}

		public void BroadcastMessage (string methodName)
		{
			SendMessage (methodName);
			foreach (Transform child in transform)
				child.gameObject.BroadcastMessage (methodName);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awoken;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T> (); }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
		public AudioSource audio { get { return GetComponent<AudioSource> (); } }
		public Camera camera { get { return GetComponent<Camera> (); } }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void Invoke (string methodName, float time) { InvokeRepeating (methodName, time, -1); }

		public void InvokeRepeating (string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add (new Engine.Timer { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
		}

		public void CancelInvoke (string methodName)
		{
			Engine.invokes.RemoveAll (t => ReferenceEquals (t.owner, this) && t.method == methodName);
		}

		public bool IsInvoking (string methodName)
		{
			return Engine.invokes.Exists (t => ReferenceEquals (t.owner, this) && t.method == methodName);
		}

		public void StartCoroutine (string methodName)
		{
			Engine.Call (this, methodName);
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		Transform p;
		internal List<Transform> children = new List<Transform> ();

		public Transform parent {
			get { return p; }
			set {
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (p != null)
					p.children.Remove (this);
				p = value;
				if (p != null)
					p.children.Add (this);
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				ls = new Vector3 (scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler (value); } }
		public Vector3 lossyScale { get { return p == null ? ls : Vector3.Scale (p.lossyScale, ls); } }

		public Vector3 position {
			get { return p == null ? lp : p.TransformPoint (lp); }
			set { lp = p == null ? value : p.InverseTransformPoint (value); }
		}

		public Quaternion rotation {
			get { return p == null ? lr : p.rotation * lr; }
			set { lr = p == null ? value : Quaternion.Inverse (p.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint (Vector3 v)
		{
			Vector3 local = lr * Vector3.Scale (ls, v) + lp;
			return p == null ? local : p.TransformPoint (local);
		}

		public Vector3 InverseTransformPoint (Vector3 v)
		{
			Vector3 d = Quaternion.Inverse (lr) * ((p == null ? v : p.InverseTransformPoint (v)) - lp);
			return new Vector3 (d.x / ls.x, d.y / ls.y, d.z / ls.z);
		}

		public IEnumerator GetEnumerator () { return children.ToArray ().GetEnumerator (); }
	}
}
