/*
 * Shows a splash image while the main scene loads additively, and begins the fade-out only after
 * both the 1.5 s timer and the load have finished, with whichever finishes last calling SetAds.
 * FixedUpdate raises alpha while waiting and lowers it once canFade is set; at zero it calls
 * HUDManager.Initialize and removes this component. Start also cancels pending local
 * notifications, sets up mobile ads unless a stored marker matches, and connects to the game
 * service.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class SplashManager : MonoBehaviour
{

	public Texture2D splash;
	public Texture2D underSplash;
	private ObscuredBool NO_ADS = false;
	private ObscuredBool showingBanner = false;

	private float alpha;
	private bool canFade;
	private bool splashEnded;
	private bool loadEnded;

	private float multiplier = 1;

	void Start () 
	{
		UM_NotificationController.instance.CancelAllLocalNotifications ();
		// The splash is drawn at its pixel size scaled by screen height over 2048, so a
		// 1024-pixel-high screen shows it at half size.
		multiplier = Screen.height/2048f;
		StartCoroutine ("LoadScene");
		Invoke ("SplashEnded",1.5f);

		// When the stored obscured string equals this fixed value, ads stay off for the session;
		// SetAds later passes both flags to AdvertisingManager.
		if (ObscuredPrefs.GetString ("dsjQJoFn9767MKdsDpa7D") == "fhJIO63Alknsd87SNb") {
			NO_ADS = true;
			showingBanner = false;
		}

		if (!NO_ADS) {
					showingBanner = true;
					GoogleMobileAd.Init ();
		}
		
		UM_GameServiceManager.instance.Connect ();
	}

	IEnumerator LoadScene () 
	{
		yield return new WaitForSeconds (0.1f);
		
		AsyncOperation loading = Application.LoadLevelAdditiveAsync ("MainScene");
		
		yield return loading;

		loadEnded = true;

		// The same check appears in SplashEnded, so the fade starts from whichever of the two
		// steps finishes second.
		if (splashEnded) {
			canFade = true;
			SetAds ();
		}
	}

	void SplashEnded () 
	{
		CreateNotifications ();

		splashEnded = true;
		
		if (loadEnded) {
			canFade = true;
			SetAds();
		}
	}

	void SetAds ()
	{
		AdvertisingManager ads = GameObject.Find ("UI").GetComponent<AdvertisingManager> ();
		
		ads.NO_ADS = NO_ADS;
		ads.showingBanner = showingBanner;

		// Begin is called directly only when it is not already scheduled by Invoke on the
		// advertising manager.
		if (!ads.IsInvoking ("Begin"))
			ads.Begin ();
	
	}

	void FixedUpdate () 
	{
		// While waiting, alpha climbs by 0.02 per fixed step and this clamp holds it at 1, so the
		// splash fades in over about 50 steps.
		alpha = Mathf.Clamp01 (alpha);

		if (canFade) {
				alpha -= 0.02f;
		} else {
			alpha += 0.02f;
		}
			
		// Fading out from 1 takes about 50 steps. Clearing canFade makes any later step climb
		// again instead of calling Initialize a second time.
		if (alpha <= 0) {
			canFade = false;
			alpha = 0f;
			GameObject.Find ("UI").GetComponent<HUDManager> ().Initialize();
			Destroy (this);
		}
	}
	
	void OnGUI ()
	{	
		// The backdrop is drawn only until fading begins, after which the splash fades over
		// whatever the loaded scene shows.
		if (!canFade) {
			GUI.color = Color.white;
			
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), underSplash, ScaleMode.StretchToFill, true);
		}

		GUI.color = new Color (1, 1, 1, alpha);
		
		// Centered horizontally and aligned to the top edge.
		GUI.DrawTexture (new Rect (Screen.width / 2 - (splash.width*multiplier / 2), 0, splash.width*multiplier, splash.height*multiplier), splash, ScaleMode.StretchToFill, true);
	}

	/// <summary>
	/// Schedules four reminders for 15:00 on the days 3, 7, 15 and 30 days from today, each with
	/// its delay counted in seconds from now. For example, at 10:00 the first waits 3 days and 5
	/// hours, which is 277200 s. Start cancels pending notifications before this runs.
	/// </summary>
	void CreateNotifications ()
	{
		var toFire = System.DateTime.Today.AddDays (3);
		// Each reminder is set for 15:00 on its day; its delay is counted from now.
		toFire = new System.DateTime (toFire.Year, toFire.Month, toFire.Day, 15, 0, 0);
		var timeString = toFire - System.DateTime.Now;
		
		UM_NotificationController.instance.ScheduleLocalNotification ("Sky Driver", "Your car is ready: how high can you drive?", (int)timeString.TotalSeconds);
		
		var toFire2 = System.DateTime.Today.AddDays (7);
		toFire2 = new System.DateTime (toFire2.Year, toFire2.Month, toFire2.Day, 15, 0, 0);
		var timeString2 = toFire2 - System.DateTime.Now;
		
		UM_NotificationController.instance.ScheduleLocalNotification ("Sky Driver", "The sky is waiting for you!", (int)timeString2.TotalSeconds);
		
		var toFire3 = System.DateTime.Today.AddDays (15);
		toFire3 = new System.DateTime (toFire3.Year, toFire3.Month, toFire3.Day, 15, 0, 0);
		var timeString3 = toFire3 - System.DateTime.Now;
		
		UM_NotificationController.instance.ScheduleLocalNotification ("Sky Driver", "Start your engine and reach the clouds!", (int)timeString3.TotalSeconds);
		
		var toFire4 = System.DateTime.Today.AddDays (30);
		toFire4 = new System.DateTime (toFire4.Year, toFire4.Month, toFire4.Day, 15, 0, 0);
		var timeString4 = toFire4 - System.DateTime.Now;
		
		UM_NotificationController.instance.ScheduleLocalNotification ("Sky Driver", "The clouds are missing you! Want to race again?", (int)timeString4.TotalSeconds);
	}
}
