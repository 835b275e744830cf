using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>A launch of the game as the start makes it, on its own data folder.</summary>
public class Play
{
	public readonly string dir = Path.Combine (Path.GetTempPath (), "skytest-" + Guid.NewGuid ().ToString ("N"));
	public Host host;
	readonly string scene;

	public Play (string scene = Scenes.Splash)
	{
		this.scene = scene;
		host = new Host (dir, scene, 7);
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
		host = new Host (dir, scene, 7);
		return this;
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
