/*
 * Runs the menu flow by switching six HUD groups with broadcast messages: each screen method sends
 * FadeIn to one group and FadeOut to the rest, while the instant pause uses SetOut and SetTarget
 * to snap groups into place instead of animating them. Awake only collects the music, settings and
 * advertising components, and the car is looked up in Initialize, which runs from Start when no
 * splash object exists or is called later by SplashManager. The top score and play count live in
 * ObscuredPrefs, and milestone plays and bucketed record scores are sent as analytics events.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

 
public class HUDManager : MonoBehaviour
{
	private CarDrive car;
	private BGMusic music;
	private CloudManager cloud;
	private MenuSettings settings;
	private AdvertisingManager ads;

	public GameObject HUD_Main;
	public GameObject HUD_InGame;
	public GameObject HUD_Retry;
	public GameObject HUD_Pause;
	public GameObject HUD_Settings;
	public GameObject HUD_Credits;

	public GameObject NewRecordLabel;
	public ParticleSystem NewRecordParticles;

	public UILabel topScoreMain;
	public UILabel topScoreRetry;

	/// <summary>
	/// Holds "Start" until the retry screen is first shown, then "Retry"; nothing here sets it
	/// back, so after the first finished game both Back methods return to the retry screen.
	/// </summary>
	private string prevMenu = "Start";
	

	void Awake ()
 	{
		music = GameObject.Find ("BGM").GetComponent<BGMusic> (); //start the music player as soon as possible
		settings = GameObject.Find ("HUD_Settings").GetComponent<MenuSettings> (); //start the settings as soon as possible
		ads = GameObject.Find ("UI").GetComponent<AdvertisingManager> ();
	}

	void Start ()
	{
		// GameObject.Find returns null when no active object has that name, so this runs
		// Initialize only when there is no splash; otherwise SplashManager calls Initialize once
		// its fade-out reaches zero.
		if (!GameObject.Find ("SPLASH_SCREEN")) //if theres no splash, init the menus, otherwise wait for the splash to end
			Initialize ();
	}

	public void Initialize () //execution only after the splash ends
	{
		// The car is resolved only here, so OpenPause checks it for null, while EndGame,
		// UpdateTopScoreLabels, DoPause and Resume use it directly and need Initialize to have run
		// first.
		car = GameObject.Find ("PlayerCar").GetComponent<CarDrive> ();
		//reference the car manager

		HUD_Main.BroadcastMessage ("SetIn"); //set ALL huds to the IN position
		HUD_Main.BroadcastMessage ("FadeIn");
		HUD_InGame.BroadcastMessage ("SetIn");
		HUD_Retry.BroadcastMessage ("SetIn");
		HUD_Pause.BroadcastMessage ("SetIn");
		HUD_Credits.BroadcastMessage ("SetIn");
		HUD_Settings.BroadcastMessage ("SetIn");
		
		gameObject.GetComponent<AdvertisingManager> ().ShowBanner ();
		FirstScoreUpdate ();
		Invoke ("StartSounds", 0.2f);
	}

	void StartSounds ()
	{
		// Starts the ambient track at zero volume; this class never raises that volume afterwards.
		music.ambient.volume = 0;
		music.ambient.Play ();
	}

	/// <summary>
	/// Hides every HUD group, then settles the top score before adding the run's meters to the ad
	/// counter and scheduling an interstitial 0.5 s later. The play counter is read, incremented
	/// and stored, so a stored 9 becomes 10, which TrackPlays reports as a milestone.
	/// </summary>
	public void EndGame ()
	{
		HUD_Main.BroadcastMessage ("FadeOut");
		HUD_InGame.BroadcastMessage ("FadeOut"); 
		HUD_Retry.BroadcastMessage ("FadeOut");
		HUD_Pause.BroadcastMessage ("FadeOut"); 
		HUD_Settings.BroadcastMessage ("FadeOut");
		HUD_Credits.BroadcastMessage ("FadeOut");

		// Must run while car.score still holds the finished run, because it compares that score
		// with the stored top and decides whether NewRecordLabel is shown.
		UpdateTopScoreLabels ();

		// The cast truncates, so a run of 123.9 meters adds 123.
		ads.metersCount += (int)car.score;

		ads.Invoke ("ShowInterstitial", 0.5f);

		var plays = ObscuredPrefs.GetInt ("TimesPlayed");

		plays += 1;

		ObscuredPrefs.SetInt ("TimesPlayed", plays);

		TrackPlays (plays);
	}

	/// <summary>
	/// Records Retry as the menu to return to and resets the ticker to x 820, the right-hand start
	/// position that TickerText also wraps back to.
	/// </summary>
	public void ShowRetryScreen () 
	{
		prevMenu = "Retry";
		HUD_Main.BroadcastMessage ("FadeOut");
		HUD_InGame.BroadcastMessage ("FadeOut"); 
		HUD_Retry.BroadcastMessage ("FadeIn");
		HUD_Pause.BroadcastMessage ("FadeOut"); 
		HUD_Settings.BroadcastMessage ("FadeOut");
		HUD_Credits.BroadcastMessage ("FadeOut");

		gameObject.GetComponent<TickerText> ().Xpos = 820;

		gameObject.GetComponent<AdvertisingManager> ().ShowBanner ();

		// NewRecordLabel is only active if UpdateTopScoreLabels found a record at EndGame, so the
		// confetti sequence depends on EndGame having run before this screen opens.
		if (NewRecordLabel.activeSelf) {
			StartCoroutine ("RecordConfetti");
		}
	}

	public void ShowCreditsScreen () 
	{
		HUD_Main.BroadcastMessage ("FadeOut");
		HUD_InGame.BroadcastMessage ("FadeOut"); 
		HUD_Retry.BroadcastMessage ("FadeOut");
		HUD_Pause.BroadcastMessage ("FadeOut");
		HUD_Settings.BroadcastMessage ("FadeOut");
		HUD_Credits.BroadcastMessage ("FadeIn");

		// Rewinds the credits label's tween so its movement starts from the first position each
		// time the credits open.
		GameObject.Find ("LBL_TestingPeople").GetComponent<TweenPosition> ().ResetToBeginning ();

		// Stopping and clearing removes any record particles still on screen from the retry menu.
		NewRecordParticles.Stop ();
		NewRecordParticles.Clear ();
	}

	public void ShowSettingsScreen () 
	{
		HUD_Main.BroadcastMessage ("FadeOut");
		HUD_InGame.BroadcastMessage ("FadeOut"); 
		HUD_Retry.BroadcastMessage ("FadeOut");
		HUD_Pause.BroadcastMessage ("FadeOut");
		HUD_Settings.BroadcastMessage ("FadeIn");
		HUD_Credits.BroadcastMessage ("FadeOut");

		
		NewRecordParticles.Stop ();
		NewRecordParticles.Clear ();
	}

	/// <summary>
	/// Any prevMenu value other than "Start" leads back to the retry screen.
	/// </summary>
	public void BackFromCredits ()
	{
		if (prevMenu == "Start")
			HUD_Main.BroadcastMessage ("FadeIn");
		else
			HUD_Retry.BroadcastMessage ("FadeIn");

		HUD_Credits.BroadcastMessage ("FadeOut");

		gameObject.GetComponent<TickerText> ().Xpos = 820;
	}

	/// <summary>
	/// Same choice of menu as BackFromCredits, but closes the settings group instead.
	/// </summary>
	public void BackFromSettings ()
	{
		if (prevMenu == "Start")
			HUD_Main.BroadcastMessage ("FadeIn");
		else
			HUD_Retry.BroadcastMessage ("FadeIn");
		
		HUD_Settings.BroadcastMessage ("FadeOut");
		
		gameObject.GetComponent<TickerText> ().Xpos = 820;
		
	}

	/// <summary>
	/// Waits the record label's GUIAnimator delay before playing this object's sound, then waits
	/// its animation time before starting the particles. It is started by name from
	/// ShowRetryScreen.
	/// </summary>
	IEnumerator RecordConfetti ()
	{
		yield return new WaitForSeconds (NewRecordLabel.GetComponent<GUIAnimator> ().delay);

		// With soundsOff at 0 the volume is 1, and with soundsOff at 1 it is 0.
		audio.volume = 1 - settings.soundsOff;
		audio.Play ();

		yield return new WaitForSeconds (NewRecordLabel.GetComponent<GUIAnimator> ().time);

		NewRecordParticles.Play ();
	}
	
	/// <summary>
	/// Shows only the in-game HUD, silences and clears the record effects, hides the banner and
	/// then restarts the run through RestartGame on the UI object.
	/// </summary>
	public void StartGame ()
	{
		HUD_Main.BroadcastMessage ("FadeOut");
		HUD_InGame.BroadcastMessage ("FadeIn"); 
		HUD_Retry.BroadcastMessage ("FadeOut");
		HUD_Pause.BroadcastMessage ("FadeOut");
		HUD_Settings.BroadcastMessage ("FadeOut");
		HUD_Credits.BroadcastMessage ("FadeOut");

		audio.Stop ();

		NewRecordParticles.Stop ();
		NewRecordParticles.Clear ();

		gameObject.GetComponent<AdvertisingManager> ().HideBanner ();

		GameObject.Find ("UI").GetComponent<RestartGame> ().Restart ();
	}
	
	
	/// <summary>
	/// Unlike RecordConfetti, this starts the particles at once with no delay.
	/// </summary>
	public void NewRecord ()
	{
		NewRecordLabel.BroadcastMessage ("SetIn"); //set the animation in
		NewRecordParticles.Play ();
	}
	

	/// <summary>
	/// Pausing is refused when the car has not been found yet, the run is lost, or the car may not
	/// drive yet; otherwise the pause group fades in and DoPause freezes play.
	/// </summary>
	public void OpenPause ()
	{
		if (car != null) {
			if (car.lost || !car.canDrive)
				return; //don't pause if the game was lost
		} else
			return;

		HUD_Main.BroadcastMessage ("FadeOut");
		HUD_InGame.BroadcastMessage ("FadeOut");
		HUD_Retry.BroadcastMessage ("FadeOut");
		HUD_Pause.BroadcastMessage ("FadeIn");
		HUD_Settings.BroadcastMessage ("FadeOut");
		HUD_Credits.BroadcastMessage ("FadeOut");

		DoPause ();

	}

	/// <summary>
	/// Same guards as OpenPause, but every group snaps to its end position without animation;
	/// OnApplicationPause calls this when the app goes into the background.
	/// </summary>
	public void OpenPauseInstant ()
	{
		if (car != null) {
			if (car.lost || !car.canDrive)
				return; //don't pause if the game was lost
		} else
			return;

		HUD_Main.BroadcastMessage ("SetOut");
		HUD_InGame.BroadcastMessage ("SetOut");
		HUD_Retry.BroadcastMessage ("SetOut");
		HUD_Pause.BroadcastMessage ("SetTarget"); //only the pause HUD will be showing when you "alt+f4" the game
		HUD_Settings.BroadcastMessage ("SetOut");
		HUD_Credits.BroadcastMessage ("SetOut");

		DoPause ();
	}

	/// <summary>
	/// Resume undoes exactly these two flags, so anything frozen here must also be released there.
	/// </summary>
	private void DoPause ()
	{
		car.freeze = true;
		
		music.paused = true;

	}
	
	public void ClosePause ()
	{
		HUD_Main.BroadcastMessage ("FadeOut");
		HUD_InGame.BroadcastMessage ("FadeIn");
		HUD_Retry.BroadcastMessage ("FadeOut");
		HUD_Pause.BroadcastMessage ("FadeOut");
		HUD_Settings.BroadcastMessage ("FadeOut");
		HUD_Credits.BroadcastMessage ("FadeOut");

		// The HUD starts fading first and Resume runs 0.2 s later, so play restarts a moment after
		// the pause group begins to leave.
		Invoke ("Resume", 0.2f);
	}

	void FirstScoreUpdate ()
	{
		var top = ObscuredPrefs.GetInt ("TopScore");
		
		// A stored top of 0 or less leaves both labels empty, so no "Top score: 0 mt" text is
		// shown before the first scored run.
		if (top > 0) {
			topScoreMain.text = "Top score: " + top + " mt";
			topScoreRetry.text = "Top score: " + top + " mt";

		} else {

			topScoreMain.text = string.Empty;
			topScoreRetry.text = string.Empty;
		}
	}

	public void UpdateTopScoreLabels () //only in Start and Retry menus
	{
		var top = ObscuredPrefs.GetInt ("TopScore");
		// The truncated score must beat the stored top strictly. For example, top 120 and score
		// 150.7 give 150, which is stored, submitted and bucketed to 100 by TrackScore; a score of
		// exactly 120 is not a record.
		var score = (int)car.score;
		
		// On a new record the stored top score, main menu label, leaderboard and analytics all
		// receive the new score, and the retry label is swapped for the record label.
		if (score > top) {

			topScoreRetry.gameObject.SetActive (false);
			NewRecordLabel.SetActive (true);
			ObscuredPrefs.SetInt ("TopScore", score);
			top = score;

			gameObject.GetComponent<LeaderboardManager> ().SubmitScore (score);
			TrackScore (score);

		} else {
			topScoreRetry.gameObject.SetActive (true);
			topScoreRetry.text = "Top score: " + top + " mt";
			NewRecordLabel.SetActive (false);
		}

		topScoreMain.text ="Top score: " + top + " mt";
	}

	/// <summary>
	/// Overwrites the stored top and both labels without comparing, so a lower value replaces a
	/// higher one and no record effects run.
	/// </summary>
	public void SilentScoreUpdate (int newScore)
	{
		ObscuredPrefs.SetInt ("TopScore", newScore);
		topScoreMain.text = "Top score: " + newScore + " mt";
		topScoreRetry.text = "Top score: " + newScore + " mt";
	}
	
	/// <summary>
	/// Each social method sends one analytics event before opening the external page.
	/// </summary>
	public void SocialFacebook () 
	{
		GoogleAnalytics.Client.SendEventHit ("Sky Driver", "Social", "Going to Facebook", 1); //Analytics event

		Application.OpenURL ("http://www.facebook.com/example-studio");
		
	}
	
	public void SocialTwitter () 
	{
		GoogleAnalytics.Client.SendEventHit ("Sky Driver", "Social", "Going to Twitter", 1); //Analytics event

		Application.OpenURL ("http://www.twitter.com/example-studio");

	}
	
	public void SocialWebsite () 
	{
		GoogleAnalytics.Client.SendEventHit ("Sky Driver", "Social", "Going to Website", 1); //Analytics event

		Application.OpenURL ("http://www.studio.example");
		
	}
	
	void Resume ()
	{
		car.freeze = false;
		
		music.paused = false;
	}
	
	void OnApplicationPause (bool pauseStatus)
	{
		// Prefs are saved on both pause and resume; only pausing opens the instant pause screen,
		// whose guards skip it outside a running game.
		ObscuredPrefs.Save ();
		if (pauseStatus == true) {
			OpenPauseInstant ();
		}
	}

	void TrackScore (int score)
	{
		// Rounds down to the nearest bucket from 50 to 2000. For example, 1234 becomes 1000 and is
		// sent as "Scored 1000+ mt.", and every score of 2000 or more reports 2000.
		if (score >= 2000)
			score = 2000;
		else if (score >= 1500)
			score = 1500;
		else if (score >= 1000)
			score = 1000;
		else if (score >= 750)
			score = 750;
		else if (score >= 500)
			score = 500;
		else if (score >= 300)
			score = 300;
		else if (score >= 100)
			score = 100;
		else if (score >= 50)
			score = 50;

		// Scores under 50 match no branch and stay as they are, so for example 42 fails this check
		// and nothing is sent.
		if (score >= 50) { //only track record scores over 50 mt
			GoogleAnalytics.Client.SendEventHit ("Sky Driver", "Score", "Scored " + score + "+ mt.", 1); //Analytics event

		}
	}

	void TrackPlays (int plays)
	{
		var send = false;

		// Only an exact match with a listed count sends an event, so 50 is reported and 51 is not;
		// because EndGame adds one per game, each milestone count is reached by a single game.
		switch (plays) {
		case 10:
			send = true;
			break;
		case 20:
			send = true;
			break;
		case 50:
			send = true;
			break;
		case 100:
			send = true;
			break;
		case 150:
			send = true;
			break;
		case 200:
			send = true;
			break;
		case 300:
			send = true;
			break;
		case 500:
			send = true;
			break;
		case 750:
			send = true;
			break;
		case 1000:
			send = true;
			break;
		case 1500:
			send = true;
			break;
		case 2000:
			send = true;
			break;
		case 5000:
			send = true;
			break;
		case 7500:
			send = true;
			break;
		case 10000:
			send = true;
			break;
		}

		if (send) {
			GoogleAnalytics.Client.SendEventHit ("Sky Driver", "Plays", "Played " + plays + " times", 1); //Analytics event
		}
		

	}
}
