// Stand-in for the Google Analytics client: each hit prints an [analytics] line.
using UnityEngine;

public class GoogleAnalytics
{
	public static readonly GoogleAnalytics Client = new GoogleAnalytics ();

	public void SendScreenHit (string screenName)
	{
		Engine.Print ("[analytics] screen " + screenName);
	}

	public void SendEventHit (string category, string action, string label, int value)
	{
		Engine.Print ("[analytics] event " + category + " / " + action + " / " + label + " / " + value);
	}
}
