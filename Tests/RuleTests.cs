using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on, grouped by the class that holds them.</summary>
public class RuleTests
{
	static List<Transform> Pieces ()
	{
		List<Transform> pieces = new List<Transform> ();
		foreach (Transform t in GameObject.Find ("TrackGenerator").transform)
			if (t.name != "Shadow")
				pieces.Add (t);
		return pieces;
	}

	static Transform Exit (Transform piece)
	{
		foreach (Transform t in piece)
			if (t.name == "ExitHandle")
				return t;
		return null;
	}

	[Theory]
	[InlineData (49, null)]
	[InlineData (50, "Scored 50+ mt.")]
	[InlineData (1234, "Scored 1000+ mt.")]
	[InlineData (2600, "Scored 2000+ mt.")]
	public void HUDManager_ARecordSendsItsScoreBucketFrom50 (int score, string sent)
	{
		new Play (Scenes.Main).Run ("wait 0.1");
		Play.Car.score = score;
		Play.Get<HUDManager> ("UI").UpdateTopScoreLabels ();
		Assert.Equal (score, Play.Pref ("TopScore"));
		Assert.Equal (sent != null, Play.Printed ("/ Score /"));
		Assert.True (sent == null || Play.Printed (sent));
	}

	[Theory]
	[InlineData (9, true)]
	[InlineData (10, false)]
	public void HUDManager_EndGameCountsThePlayAndSendsOnlyMilestones (int before, bool sent)
	{
		new Play (Scenes.Main).Run ("wait 0.1");
		ObscuredPrefs.SetInt ("TimesPlayed", before);
		Play.Get<HUDManager> ("UI").EndGame ();
		Assert.Equal (before + 1, Play.Pref ("TimesPlayed"));
		Assert.Equal (sent, Play.Printed ("/ Plays / Played 10 times"));
	}

	[Fact]
	public void HUDManager_WithoutARecordTheRetryScreenShowsTheOldTopScore ()
	{
		Play p = new Play ();
		ObscuredPrefs.SetInt ("TopScore", 30);
		p.Run ("wait 4", "UI StartGame", "wait 12");
		Assert.Equal ("Top score: 30 mt", Play.Text ("topScoreRetry"));
		Assert.Null (GameObject.Find ("NewRecordLabel"));
		Assert.Equal (30, Play.Pref ("TopScore"));
		Assert.False (Play.Printed ("[games] top_score"));
		Assert.False (Play.Get<ParticleSystem> ("NewRecordParticles").isPlaying);
	}

	[Fact]
	public void HUDManager_PauseIsRefusedBeforeInitializeWhileTheCarWaitsAndAfterALoss ()
	{
		Play p = new Play ().Run ("wait 1", "UI OpenPause", "wait 1");
		Assert.Equal (0, Play.Alpha ("HUD_Pause"));
		p.Run ("wait 3", "UI OpenPause", "wait 1");
		Assert.Equal (0, Play.Alpha ("HUD_Pause"));
		p.Run ("UI StartGame", "wait 12", "UI OpenPause", "suspend", "wait 1");
		Assert.Equal (0, Play.Alpha ("HUD_Pause"));
		Assert.False (Play.Car.freeze);
	}

	[Fact]
	public void AdvertisingManager_TheInterstitialFollowsTheTenthPlayStopsTheMusicAndLeadsToTheRetryScreen ()
	{
		Play p = new Play ().Run ("wait 4");
		for (int i = 0; i < 9; i++)
			p.Crash ();
		Assert.False (Play.Printed ("[ads] interstitial on screen"));
		p.Run ("UI StartGame", "wait 0.1", "PlayerCar StartSteer_SX", "wait 3");
		Assert.True (Play.Printed ("[ads] interstitial on screen"));
		Assert.False (Play.Music.loop.isPlaying || Play.Music.drum.isPlaying);
		Assert.True (Play.Alpha ("HUD_Retry") < 0.1f);
		p.Run ("wait 4");
		Assert.True (Play.Printed ("on_interstitial_ad_closed"));
		Assert.True (Play.Alpha ("HUD_Retry") > 0.9f);
	}

	[Theory]
	[InlineData (false, true)]
	[InlineData (true, false)]
	public void AdvertisingManager_TwoPlaysWith100MetresShowALoadedInterstitialOnly (bool offline, bool shown)
	{
		Play p = new Play ().Run (offline ? "offline" : "", "wait 4").Crash ();
		Play.Get<AdvertisingManager> ("UI").metersCount = 100;
		p.Crash ();
		Assert.Equal (shown, Play.Printed ("[ads] interstitial on screen"));
		Assert.True (Play.Alpha ("HUD_Retry") > 0.9f);
	}

	[Fact]
	public void AdvertisingManager_AnchorsMakeRoomForTheBannerOnlyWhileItIsShown ()
	{
		Play p = new Play ().Run ("wait 4");
		Assert.Equal (-0.14f, Play.Get<UIAnchor> ("HUD_Main/Panel").relativeOffset.y);
		Assert.Equal (0.15f, Play.Get<UIAnchor> ("BTN_ArrowSX").relativeOffset.y);
		p.Run ("UI StartGame");
		Assert.Equal (-0.25f, Play.Get<UIAnchor> ("HUD_Retry/Panel").relativeOffset.y);
		Assert.Equal (new Vector2 (-0.02f, 0.02f), Play.Get<UIAnchor> ("BTN_ArrowDX").relativeOffset);
		Assert.NotNull (GameObject.Find ("BTN_RemoveAds"));
	}

	[Theory]
	[InlineData (12, 50)]
	[InlineData (13, 49)]
	public void RatingManager_TheRatePopUpWaitsFor14GamesAndATopScoreOf50 (int played, int top)
	{
		Play p = new Play ();
		ObscuredPrefs.SetInt ("PlayedGames", played);
		ObscuredPrefs.SetInt ("TopScore", top);
		p.Run ("wait 4").Crash ();
		Assert.False (Play.Printed ("Have some feedback"));
		Assert.Equal (played + 1, Play.Pref ("PlayedGames"));
	}

	[Theory]
	[InlineData ("RATED")]
	[InlineData ("DECLINED")]
	public void RatingManager_RatedOrDeclinedStoresTheVersionAndThePopUpIsNotAskedAgain (string answer)
	{
		Play p = new Play ();
		ObscuredPrefs.SetInt ("PlayedGames", 13);
		ObscuredPrefs.SetInt ("TopScore", 50);
		p.Run ("wait 4").Crash ().Run ("answer " + answer);
		Assert.Equal (1, Play.Pref ("HasRatedApp"));
		ObscuredPrefs.SetInt ("PlayedGames", 13);
		p.Relaunch ().Run ("wait 4").Crash ();
		Assert.Null (Play.Get<RatingManager> ("UI"));
		Assert.False (Play.Printed ("Have some feedback"));
	}

	[Theory]
	[InlineData (30, "TopScore\t12\n", "TopScore\t30\n")]
	[InlineData (30, "TopScore\t30\n", "TopScore\t30\n")]
	[InlineData (30, "", "TopScore\t30\n")]
	[InlineData (0, "", "")]
	public void CloudManager_TheLocalTopScoreGoesUpWhenTheCloudIsLowerOrEmpty (int local, string cloud, string after)
	{
		Play p = new Play ();
		ObscuredPrefs.SetInt ("TopScore", local);
		ObscuredPrefs.SetString ("CloudSave", "true");
		File.WriteAllText (iCloudManager.file, cloud);
		File.WriteAllText (iCloudManager.seenFile, cloud);
		p.Run ("wait 4");
		Assert.Equal (after, File.ReadAllText (iCloudManager.file));
		Assert.Equal (cloud == after, !Play.Printed ("[icloud] TopScore written"));
		Assert.Equal (local, Play.Pref ("TopScore"));
		Assert.False (Play.Printed ("[dialog]"));
	}

	[Fact]
	public void CloudManager_NoStoresFalseAndTheCloudIsLeftAlone ()
	{
		new Play ().Run ("wait 1", "answer NO", "wait 3");
		Assert.Equal ("false", ObscuredPrefs.GetString ("CloudSave"));
		Assert.Equal ("iCloud is [DD6666]OFF[-]", Play.Text ("CloudLabel"));
		Assert.False (Play.Printed ("[icloud]"));
	}

	[Theory]
	[InlineData (-1.5f, "thud", "METERS")]
	[InlineData (1.5f, "thud", "METER")]
	[InlineData (10, "crash", "METERS")]
	[InlineData (30, "bigCrash", "METERS")]
	public void CarDrive_TheGroundEndsTheRunAndItsSoundFollowsTheDrop (float top, string sound, string label)
	{
		Play p = new Play ().Run ("wait 4", "UI StartGame", "wait 2");
		AudioSource impact = Play.Get<AudioSource> ("GroundImpact");
		Play.Car.topHeight = top;
		Play.Car.transform.position = new Vector3 (300, top - 0.3f, 300);
		p.Run ("wait 8");
		Assert.True (Play.Car.lost);
		Assert.Equal (sound, impact.oneShot.name);
		Assert.Equal (label, Play.Text ("ScoreLabel"));
		Play.Car.freeze = true;
		Assert.False (Play.Car.rigidbody.isKinematic || Play.Get<CameraManager> ("MainCamera").freeze);
	}

	[Fact]
	public void CarDrive_FallingBelowTheTopEndsTheRun ()
	{
		new Play ().Run ("wait 4", "UI StartGame", "wait 0.1", "PlayerCar StartSteer_SX", "wait 2");
		Assert.True (Play.Car.lost);
		Assert.True (Play.Car.transform.position.y > -1.5f);
	}

	[Fact]
	public void CarDrive_AStallEndsTheRunOnlyAfterTheCarHasPassedSpeed1 ()
	{
		Play p = new Play ().Run ("wait 4", "UI StartGame");
		Play.Car.rigidbody.drag = 60;
		p.Run ("wait 3");
		Assert.False (Play.Car.lost);
		Play.Car.rigidbody.drag = 2;
		p.Run ("wait 1");
		Play.Car.rigidbody.drag = 60;
		p.Run ("wait 1");
		Assert.True (Play.Car.lost);
	}

	[Fact]
	public void ParticleSound_SoundsSwitchedBackOnAreHeardAndTheGroundImpactHidesThreeSecondsAfterItsLastHit ()
	{
		Play p = new Play ().Run ("wait 4", "HUD_Settings SwitchSound");
		ParticleSoundHeight ground = Play.Get<ParticleSoundHeight> ("GroundImpact");
		ParticleSound road = Play.Get<ParticleSound> ("RoadImpact");
		ground.Execute (5);
		road.Execute ();
		Assert.Equal (0, ground.audio.volume);
		p.Run ("HUD_Settings SwitchSound", "wait 1");
		ground.Execute (5);
		road.Execute ();
		Assert.Equal (1, ground.audio.volume);
		Assert.Equal (1, road.audio.volume);
		p.Run ("wait 1");
		Assert.True (ground.gameObject.activeSelf);
		p.Run ("wait 2.1");
		Assert.False (ground.gameObject.activeSelf);
	}

	[Fact]
	public void CameraManager_QualityDefaultsToLowStoredAndCycles ()
	{
		Play p = new Play ().Run ("wait 4");
		Assert.Equal (1, Play.Pref ("Quality"));
		Assert.Equal ("Quality is [0066DD]LOW[-]", Play.Text ("QualityLabel"));
		Assert.Equal (0.5f, QualitySettings.lodBias);
		p.Run ("MainCamera SwitchQuality", "MainCamera SwitchQuality");
		Assert.Equal (1, Play.Pref ("Quality"));
		Assert.NotNull (GameObject.Find ("CAM_Direct"));
		p.Run ("MainCamera SwitchQuality").Relaunch ().Run ("wait 4");
		Assert.Equal ("Quality is [00AADD]HIGH[-]", Play.Text ("QualityLabel"));
		Assert.Null (GameObject.Find ("CAM_Direct"));
		Assert.NotNull (GameObject.Find ("RenderTextures"));
	}

	[Fact]
	public void TrackGen_SixPiecesAtStartAndResetStartsANewTrack ()
	{
		Play p = new Play (Scenes.Main).Run ("wait 0.02");
		List<Transform> first = Pieces ();
		Assert.Equal (6, first.Count);
		Assert.Equal (Vector3.zero, first[0].position - new Vector3 (0.1f, -0.025f, 0));
		p.Run ("wait 4", "UI StartGame", "wait 0.1");
		Assert.True (first[0] == null);
		Assert.Equal (6, Pieces ().Count);
	}

	[Theory]
	[InlineData (-90, "DX_curve")]
	[InlineData (90, "SX_curve")]
	public void TrackGen_Past150FromTheOriginACurveIsForcedByTheSignOfTheAngle (float yaw, string curve)
	{
		Play p = new Play (Scenes.Main).Run ("wait 0.02");
		Transform exit = Exit (Pieces ()[5]);
		exit.position = new Vector3 (200, 0, 0);
		exit.rotation = Quaternion.Euler (0, yaw, 0);
		Play.Car.transform.position = new Vector3 (200, 0, 0);
		p.Run ("wait 0.02");
		Assert.Equal (curve, Pieces ()[6].name);
	}

	[Fact]
	public void TrackGen_KeepsAtMost200Pieces ()
	{
		Play p = new Play (Scenes.Main).Run ("wait 0.02");
		for (int i = 0; i < 220; i++) {
			List<Transform> pieces = Pieces ();
			Play.Car.transform.position = Exit (pieces[pieces.Count - 1]).position;
			p.Run ("wait 0.02");
		}
		Assert.Equal (200, Pieces ().Count);
	}

	[Fact]
	public void PurchaseManager_BeforeBillingConnectsTheStoreIsLoading ()
	{
		new Play ().Run ("wait 0.5", "UI BuyItem", "UI RestorePurchase", "wait 3");
		Assert.Equal (2, Engine.log.FindAll (l => l.StartsWith ("[dialog] Store is loading")).Count);
		Assert.False (Play.Printed ("[billing] purchase"));
		new Play ().Run ("offline", "wait 4", "UI BuyItem");
		Assert.True (Play.Printed ("[dialog] Store is loading"));
	}

	[Fact]
	public void PurchaseManager_RestoreOfAnOwnedProductTurnsAdsOff ()
	{
		Play p = new Play ().Run ("wait 4");
		UM_InAppPurchaseManager.instance.owned.Add ("remove_ads");
		p.Run ("UI RestorePurchase");
		Assert.True (Play.Get<AdvertisingManager> ("UI").NO_ADS);
		Assert.Null (GameObject.Find ("BTN_RemoveAds"));
		p.Relaunch ().Run ("wait 4");
		Assert.True (Play.Get<AdvertisingManager> ("UI").NO_ADS);
	}

	[Fact]
	public void BGMusic_HighUpPitchAndDrumsTopOutAndTheSoundSwitchMutesTheAmbience ()
	{
		Play p = new Play ().Run ("wait 4");
		Assert.True (Play.Music.ambient.volume > 0.1f);
		p.Run ("HUD_Settings SwitchSound", "wait 0.1");
		Assert.Equal (0, Play.Music.ambient.volume);
		p.Run ("UI StartGame", "wait 5", "UI OpenPause");
		Play.Car.transform.position = new Vector3 (0, 700, 0);
		p.Run ("wait 0.1");
		Assert.Equal (1.15f, Play.Music.loop.pitch);
		Assert.Equal (1f / 5, Play.Music.drum.volume, 3);
	}
}
