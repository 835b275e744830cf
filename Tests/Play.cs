using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>A launch of the game as the start makes it, on its own data folder.</summary>
public class Play
{
	static readonly string root = Path.Combine (Path.GetTempPath (), "skytest-" + Environment.ProcessId);
	public readonly string dir = Path.Combine (root, Guid.NewGuid ().ToString ("N"));

	static Play ()
	{
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete (root, true);
	}
	public Host host;
	readonly string scene;

	readonly int seed;

	/// <summary>Seed 18 lays a track that a run without steering climbs to 10 m before falling to the ground.</summary>
	public Play (string scene = Scenes.Splash, int seed = 18)
	{
		this.scene = scene;
		this.seed = seed;
		host = new Host (dir, scene, seed);
	}

	public Play Run (params string[] lines)
	{
		foreach (string line in lines)
			host.Run (line);
		return this;
	}

	/// <summary>Quits and launches again on the same data.</summary>
	public Play Relaunch ()
	{
		host.Quit ();
		host = new Host (dir, scene, seed);
		return this;
	}

	/// <summary>A run steered off the start piece, then the retry screen.</summary>
	public Play Crash ()
	{
		return Run ("UI StartGame", "wait 0.1", "PlayerCar StartSteer_SX", "wait 3", "PlayerCar EndSteer", "wait 4");
	}

	/// <summary>Steers as a player reading `show` would: toward the exit of the first piece whose exit is more than 10 m away, looking every 0.05 s.</summary>
	public Play Drive (float seconds)
	{
		for (float t = 0; t < seconds; t += 0.05f) {
			Match exit = Regex.Matches (host.Show (), @"exit (\d+) m (\d+)° (\w+)").First (m => int.Parse (m.Groups[1].Value) > 10);
			Run (int.Parse (exit.Groups[2].Value) < 3 ? "PlayerCar EndSteer" : exit.Groups[3].Value == "left" ? "PlayerCar StartSteer_SX" : "PlayerCar StartSteer_DX", "wait 0.05");
		}
		return this;
	}

	public static CarDrive Car { get { return Get<CarDrive> ("PlayerCar"); } }
	public static BGMusic Music { get { return Get<BGMusic> ("BGM"); } }

	public static float Alpha (string hud)
	{
		return Get<UIPanel> (hud + "/Panel").alpha;
	}

	public static T Get<T> (string name) where T : Component
	{
		return GameObject.Find (name).GetComponent<T> ();
	}

	public static string Text (string name)
	{
		return Get<UILabel> (name).text;
	}

	public static int Pref (string key)
	{
		return ObscuredPrefs.GetInt (key);
	}

	public static bool Printed (string text)
	{
		return Engine.log.Exists (l => l.Contains (text));
	}
}
