/*
 * Plays each game job end to end through Play, which starts a Host on a fresh data folder, with
 * seed 18 unless a test gives another. Each test feeds host command lines, usually with waits,
 * then checks scene objects, label text, panel alphas, lines in Engine.log, entries in GUI.drawn,
 * prefs and files. Prefs set before Relaunch survive because Relaunch saves them first. Values in
 * the checks, such as the score of 10, follow from the seed and the wait lengths. Engine and GUI
 * state are static, which is why Play turns off parallel test runs.
 */
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of the game, played as the start plays it.</summary>
public class JobTests
{
	[Fact]
	public void J1_LaunchShowsTheSplashThenTheMenuWithRemindersAdsAndTheStoredTopScore ()
	{
		// At 0.05 s the splash is drawn; three seconds later it is gone and the menu is up.
		Play p = new Play ().Run ("wait 0.05");
		Assert.Contains (GUI.drawn, d => d.StartsWith ("splash"));
		p.Run ("wait 3");
		Assert.DoesNotContain (GUI.drawn, d => d.StartsWith ("splash"));
		// Four quoted reminder lines are scheduled after the old reminders are cancelled.
		Assert.Equal (4, Engine.log.FindAll (l => l.StartsWith ("[notify] \"")).Count);
		Assert.True (Play.Printed ("[notify] all reminders cancelled") && Play.Printed ("[ads] init") && Play.Printed ("[games] connected"));
		Assert.True (Play.Printed ("[ads] banner 1 requested"));
		Assert.True (Play.Alpha ("HUD_Main") > 0.8f);
		// A fresh folder holds no top score, so the label is empty.
		Assert.Equal ("", Play.Text ("topScoreMain"));
		Assert.True (Play.Music.ambient.isPlaying);
		// The top score is set while the game runs; Relaunch saves it, and the next launch shows
		// it.
		ObscuredPrefs.SetInt ("TopScore", 12);
		p.Relaunch ().Run ("wait 4");
		Assert.Equal ("Top score: 12 mt", Play.Text ("topScoreMain"));

		// Loading the main scene directly, without the splash, still brings up the menu.
		new Play (Scenes.Main).Run ("wait 1");
		Assert.True (Play.Alpha ("HUD_Main") > 0.8f);
	}

	[Fact]
	public void J2_StartGameShowsTheGameHudResetsTheTrackAndPlaysTheIntroThenTheLoop ()
	{
		Play p = new Play ().Run ("wait 4", "UI StartGame", "wait 1");
		Assert.True (Play.Alpha ("HUD_Main") < 0.1f && Play.Alpha ("HUD_InGame") > 0.9f);
		Assert.True (Play.Printed ("[ads] banner 1 hidden"));
		// Right after StartGame, the car already moves faster than 5.
		Assert.True (Play.Car.canDrive && Play.Car.rigidbody.velocity.magnitude > 5);
		Assert.True (Play.Get<UISprite> ("BTN_ArrowSX").alpha > 1);
		Assert.True (Play.Music.intro.isPlaying && !Play.Music.loop.isPlaying);
		Renderer platform = Play.Get<Renderer> ("StartPlatform");
		Assert.Equal ("TrackBase", platform.sharedMaterial.name);
		// After 3.6 s more, the platform is lit, the intro has given way to the loop and the drum,
		// and the arrows have dropped from above 1 to 0.3.
		p.Run ("wait 3.6");
		Assert.Equal ("TrackLit", platform.sharedMaterial.name);
		Assert.True (Play.Music.loop.isPlaying && Play.Music.drum.isPlaying && Play.Music.intro == null);
		Assert.Equal (0.3f, Play.Get<UISprite> ("BTN_ArrowDX").alpha);
	}

	[Fact]
	public void J3_SteeredFromTheScreenTheCarClimbsTheRoadThroughCurvesForAMinute ()
	{
		// Drive steers every 0.05 s for 60 s, which is 1200 steps, by reading the road text from
		// Show.
		Play p = new Play ().Run ("wait 4", "UI StartGame").Drive (60);
		CarDrive car = Play.Car;
		Assert.True (car.score > 30 && !car.lost && !car.fallDown);
		Assert.Equal (car.score + " mt", Play.Text ("MetersLabel"));
		Assert.Equal ("TrackLit", Play.Get<Renderer> ("Road").sharedMaterial.name);
		int pieces = 0, shadows = 0, curves = 0;
		foreach (Transform t in GameObject.Find ("TrackGenerator").transform)
			if (t.name == "Shadow")
				shadows++;
			else if (t.name.EndsWith ("_curve"))
				curves++;
			else
				pieces++;
		// Each placed piece gets one shadow, so the shadows equal the straights and curves
		// together.
		Assert.True (curves > 10 && shadows == pieces + curves);
	}

	[Fact]
	public void J4_AFallEndsTheRunWithTheScoreARecordAndTheRetryScreen ()
	{
		// With seed 18, an unsteered run climbs to 10 m and has fallen by 14 s.
		Play p = new Play ().Run ("wait 4", "UI StartGame", "wait 14");
		Assert.True (Play.Car.lost && Play.Get<CameraManager> ("MainCamera").loose);
		Assert.Equal (2, (int)Play.Music.phase);
		Assert.Equal ("nature", Play.Music.ambient.clip.name);
		// The score of 10 is also a new top score, so it is stored, counted as one game played and
		// submitted.
		Assert.Equal ("10", Play.Text ("ScoreNumber"));
		Assert.Equal ("METERS", Play.Text ("ScoreLabel"));
		Assert.True (Play.Alpha ("HUD_Retry") > 0.9f && Play.Alpha ("HUD_InGame") < 0.1f);
		Assert.Equal ("NEW RECORD!", Play.Text ("NewRecordLabel"));
		Assert.Equal ("Top score: 10 mt", Play.Text ("topScoreMain"));
		Assert.Equal (10, Play.Pref ("TopScore"));
		Assert.Equal (1, Play.Pref ("TimesPlayed"));
		Assert.True (Play.Printed ("[games] top_score: 10 submitted"));
		Assert.True (Play.Get<ParticleSystem> ("NewRecordParticles").isPlaying);
		// StartGame on the retry screen starts a new run at once.
		p.Run ("UI StartGame", "wait 1");
		Assert.True (!Play.Car.lost && Play.Car.rigidbody.velocity.magnitude > 5 && Play.Alpha ("HUD_InGame") > 0.9f);
	}

	[Fact]
	public void J5_PauseFreezesTheCarAndResumeGivesItsMotionBack ()
	{
		// Half a second lets the pause take hold before the car's position is taken.
		Play p = new Play ().Run ("wait 4", "UI StartGame", "wait 2", "UI OpenPause", "wait 0.5");
		Vector3 at = Play.Car.transform.position;
		p.Run ("wait 1");
		Assert.Equal (at, Play.Car.transform.position);
		Assert.True (Play.Alpha ("HUD_Pause") > 0.9f);
		// The car stays still for the first 0.1 s after ClosePause and moves faster than 20 by 0.3
		// s.
		p.Run ("UI ClosePause", "wait 0.1");
		Assert.Equal (at, Play.Car.transform.position);
		p.Run ("wait 0.2");
		Assert.True (Play.Car.rigidbody.velocity.magnitude > 20);
		// Suspending shows the pause HUD at full alpha at once, freezes the car and writes the
		// prefs file.
		p.Run ("suspend");
		Assert.Equal (1f, Play.Alpha ("HUD_Pause"));
		Assert.True (Play.Car.freeze);
		Assert.Contains ("Quality", File.ReadAllText (Path.Combine (p.dir, "prefs.txt")));
	}

	[Fact]
	public void J6_SettingsSwitchesShowStoreAndSurviveALaunch ()
	{
		// The main scene loads straight away, and each switch stores its state in prefs.
		Play p = new Play (Scenes.Main).Run ("wait 4", "UI ShowSettingsScreen", "wait 4", "HUD_Settings SwitchMusic", "HUD_Settings SwitchSound");
		Assert.True (Play.Alpha ("HUD_Settings") > 0.9f);
		Assert.Equal ("Music is [DD6666]OFF[-]", Play.Text ("MusicLabel"));
		Assert.Equal ("Sounds are [DD6666]OFF[-]", Play.Text ("SoundLabel"));
		Assert.Equal (1, Play.Pref ("MusicOff"));
		p.Run ("MainCamera SwitchQuality");
		Assert.Equal ("Quality is [00AADD]HIGH[-]", Play.Text ("QualityLabel"));
		// Switching quality to high sets lodBias to 1.
		Assert.Equal (1f, QualitySettings.lodBias);
		p.Run ("UI BackFromSettings", "wait 4", "UI ShowCreditsScreen", "wait 0.05");
		// 0.05 s after the credits open, the label is still within 2 of its start at −300.
		Assert.InRange (GameObject.Find ("LBL_TestingPeople").transform.localPosition.y, -300, -298);
		p.Run ("wait 4");
		Assert.True (Play.Alpha ("HUD_Main") < 0.1f && Play.Alpha ("HUD_Credits") > 0.9f);
		p.Run ("UI BackFromCredits", "wait 4");
		Assert.True (Play.Alpha ("HUD_Main") > 0.9f);
		// Right after Relaunch, with no wait, the stored music setting is already shown.
		p.Relaunch ();
		Assert.Equal ("Music is [DD6666]OFF[-]", Play.Text ("MusicLabel"));
		// Sound was off, so one switch turns it on and stores 0.
		p.Run ("wait 4", "HUD_Settings SwitchSound");
		Assert.Equal ("Sounds are [66DD66]ON[-]", Play.Text ("SoundLabel"));
		Assert.Equal (0, Play.Pref ("SoundOff"));
	}

	[Fact]
	public void J7_SocialButtonsSendAnEventAndOpenTheirPage ()
	{
		new Play ().Run ("wait 4", "UI SocialFacebook", "UI SocialTwitter", "UI SocialWebsite");
		// Each social button logs an event line and opens its page.
		Assert.True (Play.Printed ("/ Social / Going to Facebook / 1"));
		Assert.True (Play.Printed ("[url] http://www.facebook.com/example-studio"));
		Assert.True (Play.Printed ("[url] http://www.twitter.com/example-studio"));
		Assert.True (Play.Printed ("[url] http://www.studio.example"));
	}

	[Fact]
	public void J8_OfflineTheHouseBannerIsDrawnAndATapOnItOpensTheBannerPage ()
	{
		// Offline, the house banner is drawn and the interstitial fails, and no page opens without
		// a tap.
		new Play ().Run ("offline", "wait 5");
		Assert.Contains ("houseBanner at (0, 520, 1280x200) alpha 1.00", GUI.drawn);
		Assert.True (Play.Printed ("on_interstitial_ad_failed_loading"));
		Assert.False (Play.Printed ("[url]"));
		// A tap at (640, 600) lands on the drawn banner and opens the banner page.
		new Play ().Run ("offline", "wait 5", "tap 640 600", "wait 0.05");
		Assert.True (Play.Printed ("[url] http://www.studio.example"));
		// Online, GUI draws nothing and the banner is reported on screen.
		new Play ().Run ("wait 5");
		Assert.Empty (GUI.drawn);
		Assert.True (Play.Printed ("[ads] banner 1 on screen"));
	}

	[Fact]
	public void J9_BuyingRemoveAdsUnpaidFailsAndRestoreFindsNothing ()
	{
		// Without pays set, the purchase fails after the loading HUD shows, restoring finds
		// nothing, and ads stay on.
		Play p = new Play ().Run ("wait 4", "UI BuyItem", "wait 0.5");
		Assert.True (Play.Alpha ("HUD_Loading") > 0.5f);
		p.Run ("wait 3");
		Assert.True (Play.Printed ("[dialog] Attention: Transaction failed. Please try again later."));
		Assert.True (Play.Alpha ("HUD_Loading") < 0.1f);
		p.Run ("UI RestorePurchase");
		Assert.True (Play.Printed ("There are no previous purchases to restore."));
		Assert.False (Play.Get<AdvertisingManager> ("UI").NO_ADS);
	}

	[Fact]
	public void J9_APaidRemoveAdsTurnsAdsOffNowAndOnEveryLaunch ()
	{
		Play p = new Play ().Run ("wait 4");
		// Setting pays makes the next purchase succeed.
		UM_InAppPurchaseManager.instance.pays = true;
		p.Run ("UI BuyItem", "wait 3");
		Assert.True (Play.Get<AdvertisingManager> ("UI").NO_ADS);
		Assert.True (Play.Printed ("[ads] banner 1 destroyed"));
		Assert.Null (GameObject.Find ("BTN_RemoveAds"));
		// After a relaunch, ads stay off and the restore button is removed.
		p.Relaunch ().Run ("wait 4");
		Assert.True (Play.Get<AdvertisingManager> ("UI").NO_ADS);
		Assert.False (Play.Printed ("[ads]"));
		Assert.Null (GameObject.Find ("BTN_Restore"));
	}

	[Fact]
	public void J10_AfterFourteenGamesWithATopScoreOf50TheRatePopUpAsks ()
	{
		Play p = new Play ();
		// Thirteen games played plus the crash make fourteen, with a top score of 50.
		ObscuredPrefs.SetInt ("PlayedGames", 13);
		ObscuredPrefs.SetInt ("TopScore", 50);
		p.Run ("wait 4").Crash ();
		Assert.True (Play.Printed (": Have some feedback"));
		Assert.False (Play.Music.loop.isPlaying);
		// No host message is printed, so an open dialog took REMIND; it resets the game count and
		// leaves the app unrated.
		p.Run ("answer REMIND");
		Assert.False (Play.Printed ("[host]"));
		Assert.Equal (0, Play.Pref ("HasRatedApp"));
		Assert.Equal (0, Play.Pref ("PlayedGames"));
	}

	[Fact]
	public void J11_ICloudAskedOnceThenKeepsTheHigherTopScoreAcrossDevices ()
	{
		Play p = new Play ();
		ObscuredPrefs.SetInt ("TopScore", 12);
		// The 1 s wait reaches the cloud question; YES turns cloud saving on and writes the top
		// score to the cloud file.
		p.Run ("wait 1", "answer YES", "wait 4");
		Assert.Equal ("true", ObscuredPrefs.GetString ("CloudSave"));
		Assert.Equal ("iCloud is [66DD66]ON[-]", Play.Text ("CloudLabel"));
		Assert.Equal ("TopScore\t12\n", File.ReadAllText (iCloudManager.file));
		// A higher score in the cloud file wins on the next launch, which shows an update dialog
		// and does not ask about cloud saving again.
		File.WriteAllText (iCloudManager.file, "TopScore\t40\n");
		p.Relaunch ().Run ("wait 4");
		Assert.True (Play.Printed ("[dialog] Top score update"));
		Assert.Equal (40, Play.Pref ("TopScore"));
		Assert.Equal ("Top score: 40 mt", Play.Text ("topScoreMain"));
		Assert.False (Play.Printed ("Enable iCloud"));
		p.Run ("UI SwitchCloud");
		Assert.Equal ("iCloud is [DD6666]OFF[-]", Play.Text ("CloudLabel"));
		Assert.Equal ("false", ObscuredPrefs.GetString ("CloudSave"));
	}

	[Fact]
	public void J12_MusicFollowsTheHeightDucksWhenPausedAndMutes ()
	{
		Play p = new Play ().Run ("wait 4", "UI StartGame", "wait 5", "UI OpenPause");
		// The car is lifted to y 450 while paused. The music then expects loop pitch 1 + 350/3000
		// ≈ 1.117, drum volume 0.1 and loop volume 0.2 under pause.
		Play.Car.transform.position = new Vector3 (0, 450, 0);
		p.Run ("wait 0.1");
		Assert.Equal (1 + 350 / 3000f, Play.Music.loop.pitch, 3);
		Assert.Equal (0.5f / 5, Play.Music.drum.volume, 3);
		Assert.Equal (0.2f, Play.Music.loop.volume);
		// Switching the music off takes the loop volume to 0 within 0.1 s.
		p.Run ("HUD_Settings SwitchMusic", "wait 0.1");
		Assert.Equal (0f, Play.Music.loop.volume);
	}

	[Fact]
	public void J13_TheCameraFollowsTheCarAndSizesTheViews ()
	{
		Play p = new Play ().Run ("wait 4", "UI StartGame", "wait 2");
		Transform cam = GameObject.Find ("MainCamera").transform, car = Play.Car.transform;
		float v = Play.Car.rigidbody.velocity.magnitude;
		// The camera rides 40 above the car plus a twelfth of its speed, checked to one decimal;
		// at speed 24 it is 42 above the car.
		Assert.Equal (car.position.y + 40 + v / 12, cam.position.y, 1);
		Assert.Equal (7.5f, cam.GetComponent<Camera> ().fieldOfView, 3);
		Assert.Equal (15, Play.Get<UIRoot> ("UI").manualHeight);
		Camera viewport = Play.Get<Camera> ("ViewportCamera");
		Assert.Equal (1.526f, viewport.rect.height, 3);
		Assert.Equal (viewport.rect.height, viewport.orthographicSize);
		// While the game is paused, the camera stops moving too.
		p.Run ("UI OpenPause", "wait 0.5");
		Vector3 at = cam.position;
		p.Run ("wait 0.5");
		Assert.Equal (at, cam.position);
	}

	[Fact]
	public void J14_SceneryMovesWithTheCameraAndTime ()
	{
		new Play ().Run ("wait 4");
		// After 4 s, the third main button is gone, the tree has come down to the ground, the
		// water scrolls, the clouds are transparent and the fog starts at 150.
		Assert.Null (GameObject.Find ("BTN_GameCenter"));
		Assert.False (Play.Get<TreeRandomizer> ("Tree").execute);
		Assert.InRange (GameObject.Find ("Tree").transform.position.y, -2, -0.5f);
		Assert.NotEqual (0, Play.Get<Renderer> ("Water").sharedMaterial.GetTextureOffset ("_SecondTex").y);
		Assert.Equal (0, Play.Get<Renderer> ("CloudStratus_Low").sharedMaterial.color.a);
		Assert.False (Play.Get<Renderer> ("Universe").enabled);
		Assert.Equal (150, RenderSettings.fogStartDistance);
		Assert.True (RenderSettings.fog);
		Assert.NotEqual (0, GameObject.Find ("Title").transform.localPosition.x);
	}

	[Fact]
	public void J15_TheTickerShowsTheDownloadedTextOrHidesItsPanels ()
	{
		Play p = new Play ();
		// The ticker file has to exist before the main scene builds, so it is written first and
		// the game relaunched.
		File.WriteAllText (Path.Combine (p.dir, "ticker.txt"), "News");
		p.Relaunch ().Run ("wait 5");
		Assert.Equal ("News", Play.Text ("TickerLabel"));
		float x = GameObject.Find ("TickerLabel").transform.localPosition.x;
		p.Run ("wait 1");
		// One second scrolls the label left by about 209 to 214.
		Assert.InRange (GameObject.Find ("TickerLabel").transform.localPosition.x, x - 214, x - 209);
		// With no ticker file, the ticker panel is disabled.
		new Play ().Run ("wait 5");
		Assert.False (Play.Get<UIPanel> ("TickerPanel").enabled);
	}

	[Fact]
	public void J16_AnalyticsKeepsAlive5SecondsAfterStartThenEveryMinute ()
	{
		// No keep-alive is sent in the first 5 s; 65 s later, two have been sent.
		Play p = new Play ().Run ("wait 5");
		Assert.False (Play.Printed ("[analytics] screen Playing"));
		p.Run ("wait 65");
		Assert.Equal (2, Engine.log.FindAll (l => l == "[analytics] screen Playing").Count);
	}

	[Fact]
	public void J17_ImpactsPlayTheirParticleAndSoundAndRestartResetsThem ()
	{
		// Seed 13 lays a track where a road impact happens within 11 s; a restart stops its
		// particles.
		Play p = new Play (seed: 13).Run ("wait 4", "UI StartGame", "wait 11");
		ParticleSystem road = Play.Get<ParticleSystem> ("RoadImpact");
		Assert.True (road.isPlaying);
		Assert.Equal ("roadHit", road.audio.oneShot.name);
		p.Run ("UI StartGame");
		Assert.False (road.isPlaying);
	}
}
