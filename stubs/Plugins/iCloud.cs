// Stand-in for the iOS native iCloud key-value store: a file whose path the host sets (the cloud).
// The device remembers the content it last read or wrote in a second file; when the cloud file
// differs, init first raises the data-changed event, then succeeds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class ISN_Result
{
	public bool IsSucceeded;
}

public class iCloudData
{
	public bool IsEmpty;
	public float floatValue;
}

public class iCloudManager
{
	public static iCloudManager instance = new iCloudManager ();
	/// <summary>The cloud's file, and the device's record of what it last saw there.</summary>
	public static string file, seenFile;
	public event Action<ISN_Result> OnCloundInitAction;
	public event Action OnCloundDataChangedAction;
	public event Action<iCloudData> OnCloudDataReceivedAction;

	static string Read (string path)
	{
		return File.Exists (path) ? File.ReadAllText (path) : "";
	}

	Dictionary<string, string> Store ()
	{
		Dictionary<string, string> store = new Dictionary<string, string> ();
		foreach (string line in Read (file).Split ('\n')) {
			string[] kv = line.Split ('\t');
			if (kv.Length == 2)
				store[kv[0]] = kv[1];
		}
		File.WriteAllText (seenFile, Read (file));
		return store;
	}

	public void init ()
	{
		Engine.Print ("[icloud] init");
		if (Read (file) != Read (seenFile)) {
			Engine.Print ("[icloud] data changed on another device");
			if (OnCloundDataChangedAction != null)
				OnCloundDataChangedAction ();
		}
		if (OnCloundInitAction != null)
			OnCloundInitAction (new ISN_Result { IsSucceeded = true });
	}

	public void requestDataForKey (string key)
	{
		string v;
		iCloudData data = new iCloudData { IsEmpty = !Store ().TryGetValue (key, out v) };
		if (!data.IsEmpty)
			data.floatValue = float.Parse (v, CultureInfo.InvariantCulture);
		Engine.Print ("[icloud] " + key + " read: " + (data.IsEmpty ? "empty" : v));
		if (OnCloudDataReceivedAction != null)
			OnCloudDataReceivedAction (data);
	}

	public void setFloat (string key, float value)
	{
		Dictionary<string, string> store = Store ();
		store[key] = value.ToString (CultureInfo.InvariantCulture);
		string text = "";
		foreach (KeyValuePair<string, string> pair in store)
			text += pair.Key + "\t" + pair.Value + "\n";
		File.WriteAllText (file, text);
		File.WriteAllText (seenFile, text);
		Engine.Print ("[icloud] " + key + " written: " + store[key]);
	}
}
