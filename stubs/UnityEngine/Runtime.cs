// Stand-in for the rest of the Unity engine that the game's scripts call: time, screen,
// application, settings, audio, renderers, materials, particles, cameras, textures, immediate GUI,
// WWW downloads, yield instructions, Debug.Log and the attributes. Nothing is drawn or heard: the
// state is kept so that the host can print it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime = 0.02f, fixedDeltaTime = 0.02f;
		public static int frameCount;
	}

	public static class Screen
	{
		public static int width = 1280, height = 720, sleepTimeout;
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static string loadedLevelName = "";

		public static AsyncOperation LoadLevelAdditiveAsync (string name)
		{
			AsyncOperation op = new AsyncOperation ();
			Engine.Load (name, op);
			return op;
		}

		public static void OpenURL (string url) { Engine.Print ("[url] " + url); }
	}

	public static class QualitySettings
	{
		public static float lodBias = 1;
	}

	public static class RenderSettings
	{
		public static bool fog = true;
		public static float fogStartDistance, fogEndDistance;
	}

	public static class Debug
	{
		public static void Log (object message) { Engine.Print ("[log] " + message); }
	}

	public class AudioClip
	{
		public string name;
		public float length;

		public AudioClip (string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		public float pitch = 1;
		float vol = 1, start, oneShotEnd = -1;
		bool playing;

		/// <summary>The last clip given to PlayOneShot (host's view, not Unity API).</summary>
		public AudioClip oneShot { get; private set; }

		public float volume { get { return vol; } set { vol = Mathf.Clamp01 (value); } }

		public bool isPlaying {
			get { return playing && Time.time >= start && (loop || clip == null || Time.time < start + clip.length) || Time.time < oneShotEnd; }
		}

		public void Play () { PlayDelayed (0); }

		public void PlayDelayed (float delay)
		{
			playing = true;
			start = Time.time + delay;
		}

		public void PlayOneShot (AudioClip c)
		{
			oneShot = c;
			oneShotEnd = Time.time + c.length;
		}

		public void Stop ()
		{
			playing = false;
			oneShotEnd = -1;
		}
	}

	public class Material
	{
		public string name;
		public Color color = Color.white;
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2> ();

		public Material (string name) { this.name = name; }

		public Material (Material source)
		{
			name = source.name + " (Instance)";
			color = source.color;
			offsets = new Dictionary<string, Vector2> (source.offsets);
		}

		public void SetTextureOffset (string property, Vector2 offset) { offsets[property] = offset; }

		public Vector2 GetTextureOffset (string property)
		{
			Vector2 v;
			offsets.TryGetValue (property, out v);
			return v;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool instanced;

		/// <summary>The renderer's own copy of its shared material, made on first use.</summary>
		public Material material {
			get {
				if (!instanced) {
					sharedMaterial = new Material (sharedMaterial);
					instanced = true;
				}
				return sharedMaterial;
			}
			set {
				sharedMaterial = value;
				instanced = false;
			}
		}

		/// <summary>
		/// Unity reports whether any camera sees the renderer, but here only the enabled flag and
		/// the object's active state count.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
		/// <summary>
		/// Does nothing in this stub, whereas Unity removes every particle already emitted.
		/// </summary>
		public void Clear () { }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, orthographicSize = 5;
		public Rect rect = new Rect (0, 0, 1, 1);

		/// <summary>
		/// Looks up an object named MainCamera, unlike Unity, which returns the first enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				GameObject o = GameObject.Find ("MainCamera");
				return o == null ? null : o.GetComponent<Camera> ();
			}
		}

		/// <summary>Perspective projection through the camera's rect; z is the depth in front.</summary>
		public Vector3 WorldToScreenPoint (Vector3 p)
		{
			Vector3 v = Quaternion.Inverse (transform.rotation) * (p - transform.position);
			float w = Screen.width * rect.width, h = Screen.height * rect.height;
			float f = (float)Math.Tan (fieldOfView * Mathf.Deg2Rad / 2) * v.z;
			return new Vector3 (Screen.width * rect.x + (v.x / (f * w / h) + 1) * w / 2, Screen.height * rect.y + (v.y / f + 1) * h / 2, v.z);
		}
	}

	public class Texture
	{
		public string name;
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D (int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public enum ScaleMode { StretchToFill }

	public enum TextAnchor { LowerCenter }

	public static class GUI
	{
		public static Color color = Color.white;
		/// <summary>What OnGUI drew this frame (host's view).</summary>
		public static readonly List<string> drawn = new List<string> ();

		public static void DrawTexture (Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
			drawn.Add (string.Format ("{0} at {1} alpha {2:0.00}", image.name, position, color.a));
		}

		/// <summary>
		/// Draws nothing and ignores the text. It is true when the host's tap lies inside the rect,
		/// whereas Unity draws a button and returns true on the frame it is clicked.
		/// </summary>
		public static bool Button (Rect position, string text)
		{
			return Engine.tap.HasValue && position.Contains (Engine.tap.Value);
		}
	}

	public class WWW
	{
		static HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds (10) };
		Task<string> task;

		/// <summary>Starts a GET; a file: address is read at once, an http: one off the loop.</summary>
		public WWW (string url)
		{
			if (url.StartsWith ("file:")) {
				try {
					task = Task.FromResult (File.ReadAllText (new Uri (url).LocalPath));
				} catch (Exception e) {
					task = Task.FromException<string> (e);
				}
			} else
				task = http.GetStringAsync (url);
		}

		public bool isDone { get { return task.IsCompleted; } }
		public string error { get { return task.IsFaulted ? task.Exception.InnerException.Message : null; } }
		public string text { get { return task.Status == TaskStatus.RanToCompletion ? task.Result : ""; } }
	}

	public class WaitForSeconds
	{
		internal float seconds, until;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	public class HideInInspector : Attribute { }

	public class ExecuteInEditMode : Attribute { }

	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored, so no component is added, unlike Unity, which adds the required
		/// component alongside.
		/// </summary>
		public RequireComponent (Type type) { }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu (string menuName) { }
	}
}
