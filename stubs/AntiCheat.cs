// Stand-in for the Anti-Cheat Toolkit's obscured types and prefs: the values are kept plainly (no
// obfuscation), and ObscuredPrefs is a key-value file whose path the host sets.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		int v;

		public static implicit operator ObscuredInt (int value) { return new ObscuredInt { v = value }; }
		public static implicit operator int (ObscuredInt value) { return value.v; }
		public static ObscuredInt operator ++ (ObscuredInt value) { return value.v + 1; }
		public override string ToString () { return v.ToString (); }
	}

	public struct ObscuredFloat
	{
		float v;

		public static implicit operator ObscuredFloat (float value) { return new ObscuredFloat { v = value }; }
		public static implicit operator float (ObscuredFloat value) { return value.v; }
		public override string ToString () { return v.ToString (); }
	}

	public struct ObscuredBool
	{
		bool v;

		public static implicit operator ObscuredBool (bool value) { return new ObscuredBool { v = value }; }
		public static implicit operator bool (ObscuredBool value) { return value.v; }
		public override string ToString () { return v.ToString (); }
	}

	public struct ObscuredString
	{
		string v;

		public static implicit operator ObscuredString (string value) { return new ObscuredString { v = value }; }
		public static implicit operator string (ObscuredString value) { return value.v; }
		public override string ToString () { return v; }
	}

	public struct ObscuredVector3
	{
		Vector3 v;

		public static implicit operator ObscuredVector3 (Vector3 value) { return new ObscuredVector3 { v = value }; }
		public static implicit operator Vector3 (ObscuredVector3 value) { return value.v; }
		public override string ToString () { return v.ToString (); }
	}

	public static class ObscuredPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string> ();
		static string file;

		/// <summary>Reads the prefs file (one key and value per line, tab between); a missing file is empty prefs.</summary>
		public static void Open (string path)
		{
			file = path;
			values.Clear ();
			if (File.Exists (path))
				foreach (string line in File.ReadAllLines (path)) {
					int tab = line.IndexOf ('\t');
					if (tab > 0)
						values[line.Substring (0, tab)] = line.Substring (tab + 1);
				}
		}

		public static int GetInt (string key)
		{
			int v;
			int.TryParse (GetString (key), out v);
			return v;
		}

		public static void SetInt (string key, int value) { values[key] = value.ToString (); }

		public static string GetString (string key)
		{
			string v;
			return values.TryGetValue (key, out v) ? v : "";
		}

		public static void SetString (string key, string value) { values[key] = value; }

		public static void Save ()
		{
			List<string> lines = new List<string> ();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add (pair.Key + "\t" + pair.Value);
			File.WriteAllLines (file, lines);
		}
	}
}
