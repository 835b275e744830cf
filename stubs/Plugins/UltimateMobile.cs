// Stand-in for the Ultimate Mobile plug-in: in-app billing, local notifications and the game
// service. Billing connects a second after Init (it fails while the device is offline) and answers
// every purchase unpaid; only a test's own call can make it pay. Notifications print their delay
// and the time they come to; the game service keeps the best score per leaderboard.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UM_InAppProduct
{
	public string id;
}

/// <summary>The project's product list; the scene registers its products.</summary>
public class UltimateMobileSettings
{
	public static UltimateMobileSettings Instance = new UltimateMobileSettings ();
	public List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct> ();

	public UM_InAppProduct GetProductById (string id)
	{
		return InAppProducts.Find (p => p.id == id);
	}
}

public class UM_BillingConnectionResult
{
	public bool isSuccess;
	public string message;
}

public class UM_PurchaseResult
{
	public bool isSuccess;
}

public class UM_InAppPurchaseManager
{
	public static UM_InAppPurchaseManager instance = new UM_InAppPurchaseManager ();
	public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
	public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;
	/// <summary>Whether the store takes the payment: only a test sets it.</summary>
	internal bool pays;
	internal HashSet<string> owned = new HashSet<string> ();

	public bool IsInited { get; private set; }

	internal static void Reset ()
	{
		instance = new UM_InAppPurchaseManager ();
		OnBillingConnectFinishedAction = null;
		OnPurchaseFlowFinishedAction = null;
	}

	public void Init ()
	{
		Engine.Print ("[billing] connecting");
		Engine.After (1, () => {
			IsInited = !Device.offline;
			Engine.Print (IsInited ? "[billing] connected" : "[billing] can't connect: no network");
			if (OnBillingConnectFinishedAction != null)
				OnBillingConnectFinishedAction (new UM_BillingConnectionResult { isSuccess = IsInited, message = IsInited ? "" : "no network" });
		});
	}

	public void Purchase (string productId)
	{
		Engine.Print ("[billing] purchase " + productId);
		Engine.After (2, () => {
			if (pays)
				owned.Add (productId);
			Engine.Print ("[billing] " + productId + (pays ? " paid" : " not paid"));
			if (OnPurchaseFlowFinishedAction != null)
				OnPurchaseFlowFinishedAction (new UM_PurchaseResult { isSuccess = pays });
		});
	}

	public bool IsProductPurchased (string productId)
	{
		return owned.Contains (productId);
	}
}

public class UM_NotificationController
{
	public static readonly UM_NotificationController instance = new UM_NotificationController ();

	public void CancelAllLocalNotifications ()
	{
		Engine.Print ("[notify] all reminders cancelled");
	}

	public void ScheduleLocalNotification (string title, string message, int seconds)
	{
		Engine.Print (string.Format ("[notify] \"{0}: {1}\" in {2} s, at {3:yyyy-MM-dd HH:mm}", title, message, seconds, DateTime.Now.AddSeconds (seconds)));
	}
}

public class UM_GameServiceManager
{
	public static UM_GameServiceManager instance = new UM_GameServiceManager ();
	public readonly Dictionary<string, long> best = new Dictionary<string, long> ();

	public void Connect ()
	{
		Engine.Print ("[games] connected");
	}

	public void SubmitScore (string leaderboardId, long score)
	{
		long old;
		best.TryGetValue (leaderboardId, out old);
		best[leaderboardId] = Math.Max (old, score);
		Engine.Print ("[games] " + leaderboardId + ": " + score + " submitted, best " + best[leaderboardId]);
	}
}
