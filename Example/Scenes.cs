/*
 * Builds the game's scenes in code. Register stores one builder per scene name in Engine.scenes,
 * and each builder runs only when Engine.LoadScene asks for that name. The splash builder makes
 * one object with two textures. BuildMain makes the UI with its HUDs, the car, the music, the
 * cameras, the track prefabs and the world around them, and wires each component's fields to the
 * objects it reads. Several fields are filled through GameObject.Find by name, and the host and
 * the tests find objects by these same names, so the names have to stay as written and unique at
 * build time.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part that the Unity editor's scenes would hold: every object, component and field
/// reference that the game's scripts find or read. Art and sound are blank placeholders.
/// </summary>
public static class Scenes
{
	public const string Splash = "Splash", Main = "MainScene";
	/// <summary>
	/// Layer masks are built from these values: 1 &lt;&lt; RoadLayer is 512 and 1 &lt;&lt;
	/// GroundLayer is 1024.
	/// </summary>
	public const int RoadLayer = 9, GroundLayer = 10, WaterLayer = 4, CloudLayer = 11;
	public const float RoadWidth = 12;

	public static void Register (string dataDir)
	{
		Engine.scenes[Splash] = () => {
			SplashManager splash = new GameObject ("SPLASH_SCREEN").AddComponent<SplashManager> ();
			splash.splash = Tex ("splash", 1024, 2048);
			splash.underSplash = Tex ("underSplash", 4, 4);
		};
		// The ticker reads a file in the data folder through an absolute file URI; GetFullPath is
		// needed because the Uri constructor rejects a relative path.
		Engine.scenes[Main] = () => BuildMain (new Uri (Path.GetFullPath (Path.Combine (dataDir, "ticker.txt"))).AbsoluteUri);
	}

	static GameObject Obj (string name, GameObject parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject o = new GameObject (name);
		if (parent != null)
			o.transform.parent = parent.transform;
		// The position is set after parenting, so x, y and z are relative to the parent, or world
		// values for a root object.
		o.transform.localPosition = new Vector3 (x, y, z);
		return o;
	}

	static Texture2D Tex (string name, int width, int height)
	{
		return new Texture2D (width, height) { name = name };
	}

	static T Add<T> (GameObject o) where T : Component, new()
	{
		return o.AddComponent<T> ();
	}

	static UILabel Label (string name, GameObject parent, string text = "")
	{
		UILabel label = Add<UILabel> (Obj (name, parent));
		label.text = text;
		return label;
	}

	static Renderer Draw (GameObject o, Material material)
	{
		Renderer r = Add<Renderer> (o);
		r.sharedMaterial = material;
		return r;
	}

	static BoxCollider Box (GameObject o, int layer, Vector3 size, bool trigger = false)
	{
		// The layer is set on the object itself, so every collider on that object shares it.
		o.layer = layer;
		BoxCollider box = Add<BoxCollider> (o);
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>A HUD under the UI with its fading panel.</summary>
	static GameObject Hud (string name, GameObject ui)
	{
		// Hud returns the inner Panel, not the HUD object. Callers that need the outer object find
		// it by name, as done for HUD_Settings and HUD_Loading, and Host.Show and Play.Alpha rely
		// on this HUD/Panel shape.
		GameObject panel = Obj ("Panel", Obj (name, ui));
		Add<UIPanel> (panel);
		GUIAnimator animator = Add<GUIAnimator> (panel);
		animator.useAlpha = true;
		animator.time = 0.5f;
		return panel;
	}

	static ParticleSystem Particle (string name, GameObject parent, params AudioClip[] sounds)
	{
		GameObject o = Obj (name, parent);
		Add<AudioSource> (o).playOnAwake = false;
		// Three clips get ParticleSoundHeight and any other count gets ParticleSound; only
		// GroundImpact passes three.
		if (sounds.Length == 3)
			Add<ParticleSoundHeight> (o).sounds = sounds;
		else
			Add<ParticleSound> (o).sounds = sounds;
		return Add<ParticleSystem> (o);
	}

	/// <summary>
	/// A track piece prefab: a road box whose top runs from 1 m behind the piece's origin (so it
	/// overlaps the piece before) to its exit, rising by rise over length; the exit handle turns the
	/// next piece by turn degrees (negative is left).
	/// </summary>
	static GameObject Piece (string name, float length, float width, float rise, float exitZ, float turn, Material road, Material lit, GameObject shadow)
	{
		GameObject piece = Engine.Prefab (new GameObject (name));
		GameObject top = Obj ("Road", piece);
		// The angle is the slope in radians. A straight of length 20 and rise 1 gives atan2(1, 20)
		// ≈ 0.050 rad, about 2.86°, which is applied as a tilt about z.
		float angle = (float)Math.Atan2 (rise, length);
		top.transform.localRotation = Quaternion.Euler (0, 0, angle * Mathf.Rad2Deg);
		// The box is centred on the slope's midpoint, then moved down 0.1 along its tilted up axis
		// so that the top of the 0.2 m box lies on the line from origin to exit. It is also moved
		// back 0.5 along the slope, so the extra metre of length sits behind the origin.
		top.transform.localPosition = new Vector3 (length / 2, rise / 2, 0) - top.transform.up * 0.1f - top.transform.right * 0.5f;
		// For the straight, the box is √(20² + 1²) + 1 ≈ 21.02 m long, 0.2 m thick and as wide as
		// the piece.
		Box (top, RoadLayer, new Vector3 (new Vector3 (length, rise, 0).magnitude + 1, 0.2f, width));
		TrackMaterial material = Add<TrackMaterial> (piece);
		material.mat = lit;
		material.renderers = new[] { Draw (top, road) };
		Add<PlaceShadow> (piece).shadowPiece = shadow;
		// The handle sits at the top end of the slope, shifted sideways by exitZ and turned by
		// turn about y; Host.Road reads it to report the distance and bearing to each exit.
		Obj ("ExitHandle", piece, length, rise, exitZ).transform.localRotation = Quaternion.Euler (0, turn, 0);
		return piece;
	}

	static void BuildMain (string tickerAddress)
	{
		UltimateMobileSettings.Instance.InAppProducts.Add (new UM_InAppProduct { id = "remove_ads" });
		Material trackBase = new Material ("TrackBase"), trackLit = new Material ("TrackLit");

		// The UI and its HUDs.
		GameObject ui = Obj ("UI", null);
		HUDManager hud = Add<HUDManager> (ui);
		AdvertisingManager ads = Add<AdvertisingManager> (ui);
		TickerText ticker = Add<TickerText> (ui);
		RestartGame restart = Add<RestartGame> (ui);
		CloudManager cloud = Add<CloudManager> (ui);
		Add<RatingManager> (ui).version = 1;
		Add<LeaderboardManager> (ui).leaderboardId = "top_score";
		PurchaseManager purchase = Add<PurchaseManager> (ui);
		Add<AnalyticsManager> (ui);
		AudioSource jingle = Add<AudioSource> (ui);
		jingle.clip = new AudioClip ("recordJingle", 2);
		jingle.playOnAwake = false;
		Add<UIRoot> (ui);
		Add<HorizontalGUI> (ui);
		// Host.Tap looks this object up as UI/Camera and ignores taps while its UICamera is
		// disabled.
		GameObject uiCamera = Obj ("Camera", ui);
		Add<Camera> (uiCamera);
		Add<UICamera> (uiCamera);

		GameObject main = Hud ("HUD_Main", ui);
		hud.topScoreMain = Label ("topScoreMain", main);
		Add<TitleFloat> (Label ("Title", main, "GAME TITLE").gameObject);
		GameObject mainTicker = Obj ("TickerPanel", main);
		// These two buttons are kept so that ads.DisableButtons can reach them; after a paid
		// purchase neither is found any more.
		GameObject removeAds = Label ("BTN_RemoveAds", main, "Remove ads").gameObject;
		GameObject restore = Label ("BTN_Restore", main, "Restore purchase").gameObject;
		Add<AndroidButtonSetting> (Label ("BTN_GameCenter", main, "Game Center").gameObject).destroy = true;

		GameObject inGame = Hud ("HUD_InGame", ui);
		UILabel meters = Label ("MetersLabel", inGame);
		UIAnchor[] arrows = new UIAnchor[2];
		string[] arrowNames = { "BTN_ArrowSX", "BTN_ArrowDX" };
		// Index 0 is the SX arrow and index 1 the DX arrow, matching ArrowSX and ArrowDX below.
		for (int i = 0; i < 2; i++) {
			GameObject arrow = Obj (arrowNames[i], inGame);
			Add<UISprite> (arrow);
			Add<LowerAlpha> (arrow);
			arrows[i] = Add<UIAnchor> (arrow);
		}

		GameObject retry = Hud ("HUD_Retry", ui);
		UILabel scoreNumber = Label ("ScoreNumber", retry);
		UILabel scoreLabel = Label ("ScoreLabel", retry);
		hud.topScoreRetry = Label ("topScoreRetry", retry);
		// The record label carries its own panel and animator and starts inactive, so Host.Labels
		// skips it; HUDManager gets it through hud.NewRecordLabel rather than by a search on its
		// name.
		GameObject record = Label ("NewRecordLabel", retry, "NEW RECORD!").gameObject;
		Add<UIPanel> (record);
		Add<GUIAnimator> (record).time = 0.5f;
		record.SetActive (false);
		GameObject retryTicker = Obj ("TickerPanel", retry);

		Label ("PauseLabel", Hud ("HUD_Pause", ui), "PAUSED");
		GameObject settingsPanel = Hud ("HUD_Settings", ui);
		// MenuSettings goes on the outer HUD_Settings object, which Hud did not return, so that
		// object is found by name; the tests tap HUD_Settings with SwitchMusic and SwitchSound.
		MenuSettings settings = Add<MenuSettings> (GameObject.Find ("HUD_Settings"));
		settings.musicLabel = Label ("MusicLabel", settingsPanel);
		settings.soundLabel = Label ("SoundLabel", settingsPanel);
		UILabel qualityLabel = Label ("QualityLabel", settingsPanel);
		cloud.cloudLabel = Label ("CloudLabel", settingsPanel);

		// The credits label rolls from y −300 to 300 over a duration of 20, so just after the
		// screen opens it is still near −300.
		TweenPosition credits = Add<TweenPosition> (Label ("LBL_TestingPeople", Hud ("HUD_Credits", ui), "Thanks to our testers").gameObject);
		credits.from = new Vector3 (0, -300, 0);
		credits.to = new Vector3 (0, 300, 0);
		credits.duration = 20;
		GameObject loading = Hud ("HUD_Loading", ui);
		// The purchase manager gets the outer HUD object, while the loading sprite hangs under its
		// Panel.
		purchase.HUD_Loading = GameObject.Find ("HUD_Loading");
		purchase.loadingSprite = Add<UISprite> (Obj ("LoadingSprite", loading));

		hud.HUD_Main = GameObject.Find ("HUD_Main");
		hud.HUD_InGame = GameObject.Find ("HUD_InGame");
		hud.HUD_Retry = GameObject.Find ("HUD_Retry");
		hud.HUD_Pause = GameObject.Find ("HUD_Pause");
		hud.HUD_Settings = GameObject.Find ("HUD_Settings");
		hud.HUD_Credits = GameObject.Find ("HUD_Credits");
		hud.NewRecordLabel = record;
		hud.NewRecordParticles = Add<ParticleSystem> (Obj ("NewRecordParticles", ui));

		ads.fakeBanner = Tex ("houseBanner", 320, 50);
		ads.bannerUrl = "http://www.studio.example";
		ads.ArrowSX = arrows[0];
		ads.ArrowDX = arrows[1];
		ads.MainAnchor = Add<UIAnchor> (main);
		ads.RetryAnchor = Add<UIAnchor> (retry);
		ads.DisableButtons = new[] { removeAds, restore };

		ticker.address = tickerAddress;
		// Panels and labels pair by index: 0 is on the main HUD and 1 on the retry HUD. Both
		// labels share one name.
		ticker.tickers = new[] { Add<UIPanel> (mainTicker), Add<UIPanel> (retryTicker) };
		ticker.labels = new[] { Label ("TickerLabel", mainTicker), Label ("TickerLabel", retryTicker) };

		// The player's car, waiting on the spawn point until the first run.
		GameObject spawn = Obj ("PlayerSpawnPoint", null, 5, 0.15f, 0);
		// The car is placed on the spawn point, so the first run and a restart begin at the same
		// spot.
		GameObject car = Obj ("PlayerCar", null, 5, 0.15f, 0);
		Rigidbody body = Add<Rigidbody> (car);
		body.drag = 2;
		AudioSource engine = Add<AudioSource> (car);
		engine.clip = new AudioClip ("engine", 2);
		engine.loop = true;
		engine.volume = 0;
		CarDrive drive = Add<CarDrive> (car);
		// Driving stays off until a run starts.
		drive.canDrive = false;
		// With mask 512, the drive's checks see only road boxes, not ground, water or clouds.
		drive.mask = 1 << RoadLayer;
		drive.HUD = hud;
		// RaySX sits at +z and RayDX at −z; with the front wheels at +x and the rear at −x, +x is
		// the car's forward.
		drive.RaySX = Obj ("RaySX", car, 0, 0.1f, 0.8f);
		drive.RayDX = Obj ("RayDX", car, 0, 0.1f, -0.8f);
		drive.colliders = Obj ("Colliders", car);
		Box (Obj ("CrashBody", drive.colliders, 0, 0.4f, 0), 8, new Vector3 (2, 0.6f, 1.2f));
		Box (Obj ("CrashRoof", drive.colliders, -0.2f, 0.9f, 0), 8, new Vector3 (1, 0.4f, 1));
		drive.wheelSX_FR = Obj ("WheelSX_FR", car, 0.7f, 0, 0.6f);
		drive.wheelDX_FR = Obj ("WheelDX_FR", car, 0.7f, 0, -0.6f);
		drive.wheelSX_RR = Obj ("WheelSX_RR", car, -0.7f, 0, 0.6f);
		drive.wheelDX_RR = Obj ("WheelDX_RR", car, -0.7f, 0, -0.6f);
		drive.shadow = Obj ("Shadow", car, 0, -0.14f, 0);
		Draw (drive.shadow, new Material ("CarShadow"));
		drive.particleContainer = Obj ("Particles", car);
		// The order is ground, road, water, cloud; the ground impact has three clips and so gets
		// ParticleSoundHeight.
		drive.particles = new[] {
			Particle ("GroundImpact", drive.particleContainer, new AudioClip ("thud", 0.5f), new AudioClip ("crash", 1), new AudioClip ("bigCrash", 1.5f)),
			Particle ("RoadImpact", drive.particleContainer, new AudioClip ("roadHit", 0.5f)),
			Particle ("WaterSplash", drive.particleContainer, new AudioClip ("splash", 1)),
			Particle ("CloudPuff", drive.particleContainer, new AudioClip ("whoosh", 1))
		};
		drive.driveMaterial = new PhysicMaterial ("Drive");
		drive.lostMaterial = new PhysicMaterial ("Lost");
		drive.MetersLabel = meters;
		drive.ScoreLabel = scoreLabel;
		drive.ScoreNumber = scoreNumber;

		GameObject bgm = Obj ("BGM", null);
		BGMusic music = Add<BGMusic> (bgm);
		music.introClip = new AudioClip ("intro", 4);
		music.loopClip = new AudioClip ("loop", 16);
		music.drumClip = new AudioClip ("drum", 16);
		music.natureClip = new AudioClip ("nature", 20);
		music.windClip = new AudioClip ("wind", 20);
		music.playerCar = car;
		drive.music = music;

		// The cameras.
		GameObject camera = Obj ("MainCamera", null, 15, 40, 0);
		camera.transform.localRotation = Quaternion.Euler (60, -90, 0);
		Camera mainCamera = Add<Camera> (camera);
		CameraManager cameraManager = Add<CameraManager> (camera);
		cameraManager.playerCar = car;
		cameraManager.CAM_Direct = Obj ("CAM_Direct", camera);
		cameraManager.CAM_FakeBlur = Obj ("CAM_FakeBlur", camera);
		cameraManager.CAM_Blur = Obj ("CAM_Blur", camera);
		cameraManager.RenderTextures = Obj ("RenderTextures", camera);
		cameraManager.qualityLabel = qualityLabel;
		Add<HorizontalFOV> (camera);
		Add<CameraFlyover> (camera);
		drive.cam = cameraManager;
		GameObject sky = Obj ("SkyCamera", null);
		Add<Camera> (sky);
		Add<DisableFog> (sky);
		UIViewport viewport = Add<UIViewport> (Obj ("ViewportCamera", null));
		Add<Camera> (viewport.gameObject);
		viewport.sourceCamera = mainCamera;
		viewport.topLeft = Obj ("ViewTopLeft", camera, -2, 1, 10).transform;
		viewport.bottomRight = Obj ("ViewBottomRight", camera, 2, -1, 10).transform;

		// The track.
		GameObject shadow = Engine.Prefab (new GameObject ("Shadow"));
		Draw (shadow, new Material ("TrackShadow"));
		TrackGen track = Add<TrackGen> (Obj ("TrackGenerator", null));
		track.player = car;
		GameObject straight = Piece ("Straight", 20, RoadWidth, 1, 0, 0, trackBase, trackLit, shadow);
		// The straight fills three of the five entries; each curve is built, stored in its own
		// field and placed in the array in one expression.
		track.trackPieces = new[] {
			straight,
			straight,
			straight,
			track.SX_curve = Piece ("SX_curve", 24, 24, 0, 6, -45, trackBase, trackLit, shadow),
			track.DX_curve = Piece ("DX_curve", 24, 24, 0, -6, 45, trackBase, trackLit, shadow)
		};
		// The start pieces are 40 m level straights.
		track.startLeft = Piece ("startLeft", 40, RoadWidth, 0, 0, 0, trackBase, trackLit, shadow);
		track.startRight = Piece ("startRight", 40, RoadWidth, 0, 0, 0, trackBase, trackLit, shadow);
		GameObject defaults = Obj ("TrackDefaults", null);
		TrackMaterialDefaults materials = Add<TrackMaterialDefaults> (defaults);
		materials.mat = trackLit;
		materials.baseMat = trackBase;
		materials.car = car;
		// The start platform begins with the base material; a run later switches it to the lit
		// one.
		materials.renderers = new[] { Draw (Obj ("StartPlatform", defaults, 0, -0.5f, 0), trackBase) };
		restart.car = restart.PlayerCarObject = car;
		restart.TrackDefaults = defaults;
		restart.PlayerSpawnPoint = spawn;

		// The world around it.
		GameObject clouds = Obj ("CloudStratus_Low", null, 0, 40, 0);
		// The clouds and the water are triggers, so the car passes through them, while the ground
		// is solid.
		Box (clouds, CloudLayer, new Vector3 (4000, 2, 4000), true);
		Draw (clouds, new Material ("Clouds"));
		Add<CloudBehavior> (clouds);
		GameObject water = Obj ("Water", null, 100, -1.5f, 0);
		Box (water, WaterLayer, new Vector3 (120, 1, 200), true);
		Draw (water, new Material ("Water"));
		Add<WaterFlow> (water);
		// A 10 m tall box centred at −7 puts the top of the ground at −2, below the water's top at
		// −1 (−1.5 + 0.5).
		Box (Obj ("Ground", null, 0, -7, 0), GroundLayer, new Vector3 (4000, 10, 4000));
		GameObject universe = Obj ("Universe", null);
		Draw (universe, new Material ("Universe"));
		Universe space = Add<Universe> (universe);
		space.cam = camera;
		space.space = Obj ("Space", universe);
		Draw (space.space, new Material ("Space"));
		TreeRandomizer tree = Add<TreeRandomizer> (Obj ("Tree", null, 30, 20, 40));
		tree.execute = true;
		// Mask 1024 lets the tree see only the ground; the tests expect its y to end between −2
		// and −0.5, with execute turned off.
		tree.mask = 1 << GroundLayer;
	}
}
