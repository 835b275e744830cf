// The device behind the mobile plug-in stand-ins (host's side, not a plug-in API): the network
// switch, the open dialogs waiting for the host's answer, and a reset for a new launch.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Device
{
	/// <summary>No network: ad loads fail and billing can't connect.</summary>
	public static bool offline;
	static List<Func<string, bool>> dialogs = new List<Func<string, bool>> ();

	internal static void Open (string text, Func<string, bool> answer)
	{
		Engine.Print ("[dialog] " + text);
		dialogs.Add (answer);
	}

	internal static bool Answers<T> (string word, Action<T> complete, params T[] allowed) where T : struct
	{
		T result;
		if (!Enum.TryParse (word, out result) || Array.IndexOf (allowed, result) < 0)
			return false;
		if (complete != null)
			complete (result);
		return true;
	}

	/// <summary>Answers the newest open dialog, the one on top; false when none is open or the word doesn't fit it.</summary>
	public static bool Answer (string word)
	{
		int top = dialogs.Count - 1;
		if (top < 0 || !dialogs[top] (word))
			return false;
		dialogs.RemoveAt (top);
		return true;
	}

	public static void Reset ()
	{
		offline = false;
		dialogs.Clear ();
		GoogleMobileAd.IsInited = false;
		GoogleMobileAdBanner.count = 0;
		GoogleMobileAd.controller = new GoogleMobileAdController ();
		UltimateMobileSettings.Instance = new UltimateMobileSettings ();
		UM_InAppPurchaseManager.Reset ();
		iCloudManager.instance = new iCloudManager ();
		UM_GameServiceManager.instance = new UM_GameServiceManager ();
	}
}
