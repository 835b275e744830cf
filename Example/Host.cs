/*
 * Drives the game from typed command lines in place of a player and a device. The constructor
 * resets the engine and device, points prefs and cloud storage at files in the data folder,
 * registers the scene builders and loads the first scene, so it has to run before Run or Show. Run
 * turns each line into a device change, an engine step, a dialog answer, a tap point or a method
 * sent to a named object. Show reads the live scene back as text, and Quit saves the prefs so that
 * the next Host on the same folder sees them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The host's part that the Unity player would do: loads a scene, runs frames, turns typed lines
/// into taps and device events, and prints what the screen shows.
/// </summary>
public class Host
{
	public Host (string dataDir, string scene = Scenes.Splash, int seed = 0)
	{
		// A seed of 0 takes the tick count instead, so only a nonzero seed, such as the 18 the
		// tests use, repeats a run.
		Engine.Reset (seed == 0 ? Environment.TickCount : seed);
		Device.Reset ();
		// The banner list is static, so without clearing it a second Host in the same process
		// would still hold the first one's banners.
		AdvertisingManager.registerdBanners.Clear ();
		Directory.CreateDirectory (dataDir);
		ObscuredPrefs.Open (Path.Combine (dataDir, "prefs.txt"));
		iCloudManager.file = Path.Combine (dataDir, "cloud.txt");
		iCloudManager.seenFile = Path.Combine (dataDir, "cloud-seen.txt");
		// This has to come before LoadScene because it fills Engine.scenes, and the main builder
		// keeps dataDir for its ticker file.
		Scenes.Register (dataDir);
		Engine.LoadScene (scene);
	}

	/// <summary>Runs one command; false when the program should end.</summary>
	public bool Run (string line)
	{
		// A null separator splits on any whitespace, and RemoveEmptyEntries drops the gaps, so
		// "wait   0.5" gives the two words wait and 0.5.
		string[] w = line.Split ((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith ("#"))
			return true;
		// A single word is matched as it is; a longer line becomes its first word plus " _", so
		// "wait 3" hits "wait _". A three-word "tap 640 600" gives "tap _", which has no case and
		// so falls to default.
		switch (w.Length == 1 ? w[0] : w[0] + " _") {
		case "quit":
			return false;
		case "show":
			Console.Write (Show ());
			break;
		case "offline":
			Device.offline = true;
			break;
		case "suspend":
		case "resume":
			Engine.Send ("OnApplicationPause", w[0] == "suspend");
			break;
		case "wait _":
			// The invariant culture makes "0.05" parse the same way on every locale; a malformed
			// number throws out of Run.
			Engine.Run (float.Parse (w[1], CultureInfo.InvariantCulture));
			break;
		case "answer _":
			if (!Device.Answer (w[1]))
				Engine.Print ("[host] no open dialog takes " + w[1]);
			break;
		default:
			// Any other two-word line, even "quit now", is read as an object name and a method, as
			// in "UI StartGame".
			if (w[0] == "tap" && w.Length == 3)
				Engine.tap = new Vector2 (float.Parse (w[1], CultureInfo.InvariantCulture), float.Parse (w[2], CultureInfo.InvariantCulture));
			else if (w.Length != 2)
				Engine.Print ("[host] unknown command: " + line);
			else
				Tap (w[0], w[1]);
			break;
		}
		return true;
	}

	/// <summary>A tap on a button: the message goes to the active object of that name.</summary>
	void Tap (string name, string method)
	{
		GameObject target = GameObject.Find (name);
		// The tap is refused only while the UI camera's UICamera is disabled; if the scene has no
		// UI camera, the tap goes through.
		GameObject camera = GameObject.Find ("UI/Camera");
		if (target == null)
			Engine.Print ("[host] no active object " + name);
		else if (camera != null && !camera.GetComponent<UICamera> ().enabled)
			Engine.Print ("[host] UI input is off while a menu fades: tap ignored");
		else if (!target.SendMessage (method))
			Engine.Print ("[host] " + name + " has no " + method);
	}

	public void Quit ()
	{
		ObscuredPrefs.Save ();
	}

	public string Show ()
	{
		StringBuilder s = new StringBuilder ();
		s.AppendFormat ("--- screen at {0:0.00} s\n", Time.time);
		GameObject ui = GameObject.Find ("UI");
		if (ui != null)
			foreach (Transform hud in ui.transform) {
				UIPanel panel = null;
				foreach (Transform child in hud)
					panel = panel ?? child.GetComponent<UIPanel> ();
				if (panel != null) {
					s.AppendFormat ("{0} alpha {1:0.00}\n", hud.name, panel.alpha);
					Labels (hud, s);
				}
			}
		GameObject car = GameObject.Find ("PlayerCar");
		if (car != null) {
			CarDrive drive = car.GetComponent<CarDrive> ();
			s.AppendFormat ("car at {0} heading {1:0} speed {2:0.0} score {3}{4}\n", car.transform.position,
				car.transform.eulerAngles.y, car.rigidbody.velocity.magnitude, drive.score, drive.lost ? " (lost)" : "");
			Road (car.transform, s);
		}
		foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource> ())
			if (a.isPlaying)
				s.AppendFormat ("audio {0} {1} volume {2:0.00} pitch {3:0.00}\n", a.name, a.clip != null && (a.loop || a.oneShot == null) ? a.clip.name : a.oneShot.name, a.volume, a.pitch);
		foreach (ParticleSystem p in UnityEngine.Object.FindObjectsOfType<ParticleSystem> ())
			if (p.isPlaying)
				s.AppendFormat ("particles {0}\n", p.name);
		foreach (string d in GUI.drawn)
			s.AppendFormat ("drawn {0}\n", d);
		return s.ToString ();
	}

	static void Labels (Transform t, StringBuilder s)
	{
		// An inactive child, or one whose own UIPanel is disabled, is skipped together with its
		// whole subtree, so a disabled TickerPanel also hides its TickerLabel.
		foreach (Transform child in t) {
			UIPanel panel = child.GetComponent<UIPanel> ();
			if (!child.gameObject.activeSelf || panel != null && !panel.enabled)
				continue;
			UILabel label = child.GetComponent<UILabel> ();
			if (label != null)
				s.AppendFormat ("  {0}: {1}\n", child.name, label.text);
			Labels (child, s);
		}
	}

	/// <summary>The road the player sees ahead: the piece nearest the car and the next three.</summary>
	static void Road (Transform car, StringBuilder s)
	{
		GameObject track = GameObject.Find ("TrackGenerator");
		if (track == null)
			return;
		List<Transform> pieces = new List<Transform> ();
		foreach (Transform piece in track.transform)
			if (piece.name != "Shadow")
				pieces.Add (piece);
		// The nearest piece is the one whose Road child lies closest to the car; the list then
		// holds that piece and up to three after it in child order, with Shadow children left out.
		int near = 0;
		for (int i = 1; i < pieces.Count; i++)
			if (Vector3.Distance (Child (pieces[i], "Road").position, car.position) < Vector3.Distance (Child (pieces[near], "Road").position, car.position))
				near = i;
		// The car's local x axis is its forward, since Scenes puts the front wheels at +x.
		// Flattening drops the height, so a climb does not change the bearing.
		Vector3 heading = Flat (car.right);
		s.Append ("road ahead:");
		for (int i = near; i < Math.Min (near + 4, pieces.Count); i++) {
			Vector3 exit = Flat (Child (pieces[i], "ExitHandle").position - car.position);
			// Vector3.Angle is unsigned, so the sign of the cross product's y is attached to it.
			// For example, heading (1,0,0) and exit (0,0,1) give a cross y of -1 and a bearing of
			// -90, printed as "90° left".
			float bearing = Vector3.Angle (heading, exit) * Mathf.Sign (Vector3.Cross (heading, exit).y);
			// Play.Drive parses this text with the pattern "exit N m N° word", so changing the
			// wording or the units breaks its steering.
			s.AppendFormat ("{0} {1} {2:0} m, exit {3:0} m {4:0}° {5}", i == near ? "" : ";", pieces[i].name,
				Vector3.Distance (pieces[i].position, car.position), exit.magnitude, Math.Abs (bearing), bearing < 0 ? "left" : "right");
		}
		s.Append ("\n");
	}

	static Vector3 Flat (Vector3 v)
	{
		return new Vector3 (v.x, 0, v.z);
	}

	static Transform Child (Transform piece, string name)
	{
		foreach (Transform child in piece)
			if (child.name == name)
				return child;
		// If the piece has no child of that name, the piece's own transform stands in for it.
		return piece;
	}
}
