// Stand-in for the AdMob plug-in: banners and interstitials that load after a second while the
// device is online and fail to load while it is offline. An interstitial closes 3 s after it is
// shown. Each call prints an [ads] line.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GADBannerSize { SMART_BANNER }

public class GoogleMobileAdController
{
	Dictionary<string, Action> listeners = new Dictionary<string, Action> ();

	public void addEventListener (string eventName, Action handler)
	{
		Action old;
		listeners.TryGetValue (eventName, out old);
		listeners[eventName] = old + handler;
	}

	public void removeEventListener (string eventName, Action handler)
	{
		Action old;
		if (listeners.TryGetValue (eventName, out old))
			listeners[eventName] = old - handler;
	}

	internal void Raise (string eventName)
	{
		Engine.Print ("[ads] " + eventName);
		Action handler;
		if (listeners.TryGetValue (eventName, out handler))
			handler ();
	}
}

public class GoogleMobileAdBanner
{
	internal static int count;
	public readonly int id = ++count;
	public bool ShowOnLoad = true;
	internal bool destroyed;

	public bool IsLoaded { get; private set; }
	public bool IsOnScreen { get; private set; }

	internal void Load ()
	{
		if (destroyed || Device.offline)
			return;
		IsLoaded = true;
		Engine.Print ("[ads] banner " + id + " loaded");
		if (ShowOnLoad)
			Show ();
	}

	public void Show ()
	{
		IsOnScreen = true;
		Engine.Print ("[ads] banner " + id + " on screen");
	}

	public void Hide ()
	{
		IsOnScreen = false;
		Engine.Print ("[ads] banner " + id + " hidden");
	}
}

public static class GoogleMobileAd
{
	public static bool IsInited;
	public static GoogleMobileAdController controller = new GoogleMobileAdController ();
	static Dictionary<int, GoogleMobileAdBanner> banners = new Dictionary<int, GoogleMobileAdBanner> ();

	public static void Init ()
	{
		IsInited = true;
		Engine.Print ("[ads] init");
	}

	public static void LoadInterstitialAd ()
	{
		Engine.Print ("[ads] interstitial loading");
		Engine.After (1, () => controller.Raise (Device.offline ? "on_interstitial_ad_failed_loading" : "on_interstitial_ad_loaded"));
	}

	public static void ShowInterstitialAd ()
	{
		Engine.Print ("[ads] interstitial on screen");
		Engine.After (3, () => controller.Raise ("on_interstitial_ad_closed"));
	}

	public static GoogleMobileAdBanner CreateAdBanner (TextAnchor anchor, GADBannerSize size)
	{
		GoogleMobileAdBanner banner = new GoogleMobileAdBanner ();
		banners[banner.id] = banner;
		Engine.Print ("[ads] banner " + banner.id + " requested, " + size + " at " + anchor);
		Engine.After (1, banner.Load);
		return banner;
	}

	public static void DestroyBanner (int id)
	{
		GoogleMobileAdBanner banner;
		if (banners.TryGetValue (id, out banner) && !banner.destroyed) {
			banner.destroyed = true;
			banner.Hide ();
		}
		Engine.Print ("[ads] banner " + id + " destroyed");
	}
}
