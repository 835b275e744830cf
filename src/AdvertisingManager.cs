/*
 * Manages banner and interstitial ads through the GoogleMobileAd plugin, and moves the UI anchors
 * to make room for a banner. Begin has to run first: it sets the layout and, unless NO_ADS is set,
 * initialises the plugin, subscribes the interstitial callbacks, requests the first interstitial
 * and starts a CheckBanner poll once per second. Each ShowInterstitial call counts one play, then
 * either shows a loaded interstitial or falls through to the retry screen and the rating check.
 * Banners are cached by scene and object name in a static dictionary. While a banner is wanted and
 * no real one is on screen, OnGUI draws a clickable house banner.
 */
using UnityEngine;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

public class AdvertisingManager : MonoBehaviour
{

    /// <summary>
    /// House banner drawn by OnGUI; its width and height set the drawn height, so it has to be
    /// assigned whenever ads are on.
    /// </summary>
    public Texture2D fakeBanner = null;

    public ObscuredString bannerUrl;

    public UIAnchor ArrowSX = null;
    public UIAnchor ArrowDX = null;

    public UIAnchor MainAnchor = null;
    public UIAnchor RetryAnchor = null;

    public GameObject[] DisableButtons = null;

    /// <summary>
    /// Starts as true, so every ad path stays idle until it is set to false before Begin; while it
    /// is true, AdjustObjects also hides DisableButtons.
    /// </summary>
    [HideInInspector] public ObscuredBool NO_ADS = true;

    /// <summary>
    /// True while a screen wants a banner, whether or not a real one loaded; it picks the anchor
    /// layout and gates the house banner.
    /// </summary>
    [HideInInspector] public ObscuredBool showingBanner = false;

    public GADBannerSize size = GADBannerSize.SMART_BANNER;
    public TextAnchor anchor = TextAnchor.LowerCenter;

    private ObscuredInt playCount = 0;
    [HideInInspector] public ObscuredInt metersCount = 0;

    /// <summary>
    /// An interstitial is due after this many plays, or after showInterstitialAtMeters meters once
    /// at least two plays have been counted.
    /// </summary>
    private ObscuredInt showInterstitialAtPlays = 10;
    private ObscuredInt showInterstitialAtMeters = 100;

    /// <summary>
    /// True while no real banner is on screen, which lets OnGUI draw the house banner in its place.
    /// </summary>
    private ObscuredBool showOfflineAd = true;

    private ObscuredBool interstitialLoaded = false;
    /// <summary>
    /// Blocks a second request while one is in flight; both the load callback and the failure
    /// callback clear it.
    /// </summary>
    private ObscuredBool interstitialLoading = false;

    private GoogleMobileAdBanner banner = null;

    public void Begin()
    {
        // Runs even with ads off, so the layout and the hidden buttons match the no-ads state.
        AdjustObjects();

        if (NO_ADS)
            return;

        if (!GoogleMobileAd.IsInited) 
        {
            GoogleMobileAd.Init();
        }

        GoogleMobileAd.controller.addEventListener("on_interstitial_ad_loaded", OnInterstisialsLoaded);
        GoogleMobileAd.controller.addEventListener("on_interstitial_ad_failed_loading", OnInterstitialFailedLoad);
        // Leaving the app through an ad clears both flags in the same way as a failed load, which
        // allows a new request.
        GoogleMobileAd.controller.addEventListener("on_interstitial_ad_left_application", OnInterstitialFailedLoad);
        GoogleMobileAd.controller.addEventListener("on_interstitial_ad_closed", OnInterstisialsClosed);

        LoadInterstitial();

        // First poll after one second, then every second, keeping showOfflineAd in step with the
        // real banner.
        InvokeRepeating("CheckBanner", 1f, 1f);
    }

    void OnDestroy()
    {
		// Hides this object's banner before the listeners are removed; the banner itself stays
		// registered in the static dictionary.
		HideBanner();

        GoogleMobileAd.controller.removeEventListener("on_interstitial_ad_loaded", OnInterstisialsLoaded);
        GoogleMobileAd.controller.removeEventListener("on_interstitial_ad_failed_loading", OnInterstitialFailedLoad);
        GoogleMobileAd.controller.removeEventListener("on_interstitial_ad_left_application", OnInterstitialFailedLoad);
        GoogleMobileAd.controller.removeEventListener("on_interstitial_ad_closed", OnInterstisialsClosed);
    }

    /// <summary>
    /// Two fixed layouts: without a banner, the main and retry anchors sit at -0.25 and the arrows
    /// at 0.02 from the bottom; with a banner they rise to -0.14 and 0.15 to clear it.
    /// </summary>
    public void AdjustObjects()
    {
        if (!showingBanner)
        {
            MainAnchor.relativeOffset = new Vector2(0f, -0.25f);
            RetryAnchor.relativeOffset = new Vector2(0f, -0.25f);
            ArrowSX.relativeOffset = new Vector2(0.02f, 0.02f);
            ArrowDX.relativeOffset = new Vector2(-0.02f, 0.02f);
        }
        else
        {
            MainAnchor.relativeOffset = new Vector2(0f, -0.14f);
            RetryAnchor.relativeOffset = new Vector2(0f, -0.14f);
            ArrowSX.relativeOffset = new Vector2(0.02f, 0.15f);
            ArrowDX.relativeOffset = new Vector2(-0.02f, 0.15f);
        }

        if (NO_ADS)
        {
            // Buttons are only ever deactivated here; nothing in this class turns them back on.
            foreach (GameObject obj in DisableButtons)
            {
                obj.SetActive(false);
            }
        }
    }

    public void LoadInterstitial()
    {
        // Does nothing until Begin has initialised the plugin.
        if (NO_ADS || !GoogleMobileAd.IsInited) 
            return;

        // One request at a time: a loaded or in-flight interstitial blocks a new load.
        if (!interstitialLoaded && !interstitialLoading)
        {
            GoogleMobileAd.LoadInterstitialAd();
            interstitialLoading = true;
        }
    }

    public void ShowInterstitial()
    {
        playCount ++;

    	// Example with thresholds 10 and 100: the 10th play qualifies, and so does the 2nd play if
    	// metersCount has reached 100. Either way, a loaded interstitial is also required.
    	if (((playCount >= showInterstitialAtPlays) || (metersCount >= showInterstitialAtMeters && playCount >= 2)) && (interstitialLoaded))
        {
            if (!NO_ADS)
            {
                // Music stops before the ad; this branch skips the retry screen, which
                // OnInterstisialsClosed brings up later.
                GameObject.Find("BGM").GetComponent<BGMusic>().StopAll();

                // The counters restart only when an ad is actually shown; otherwise playCount
                // keeps climbing and every later play qualifies as soon as an interstitial is
                // loaded.
                playCount = 0;
                metersCount = 0;

                GoogleMobileAd.ShowInterstitialAd();
            }
        }
        else
        {
            // With no ad, the retry screen appears after half a second and the rating prompt gets
            // its chance instead.
            GameObject.Find("UI").GetComponent<HUDManager>().Invoke("ShowRetryScreen", 0.5f);

            if (GetComponent<RatingManager>())
            {
                GetComponent<RatingManager>().CheckRating();
            }
        }
    }

    public void ShowBanner()
    {
        // The flag and the layout change before the NO_ADS check, so the UI reserves banner space
        // even when ads are off or the plugin is not ready.
        showingBanner = true;
        AdjustObjects();

        if (NO_ADS || !GoogleMobileAd.IsInited) 
            return;

        // Reuses the banner registered for this scene and object, so repeated calls do not create
        // duplicates.
        if (registerdBanners.ContainsKey(sceneBannerId))
        {
            banner = registerdBanners[sceneBannerId];
        }
        else
        {
            banner = GoogleMobileAd.CreateAdBanner(anchor, size);
            registerdBanners.Add(sceneBannerId, banner);
        }
        
        // A banner that is not loaded yet shows itself once loaded; CheckBanner keeps the house
        // banner visible until the real one is on screen.
        banner.ShowOnLoad = true;
        if (banner.IsLoaded && !banner.IsOnScreen)
        {
            banner.Show();
            showOfflineAd = false;
        }
    }

    public void HideBanner()
    {
        showingBanner = false;
        AdjustObjects();

        if (NO_ADS || !GoogleMobileAd.IsInited)
            return;

        if (registerdBanners.ContainsKey(sceneBannerId))
        {
            GoogleMobileAdBanner lastBanner = registerdBanners[sceneBannerId];

            if (lastBanner.IsLoaded)
            {
                if (lastBanner.IsOnScreen)
                {
                    lastBanner.Hide();
                }
            }
            else
            {
                // A banner that is still loading is told not to appear when it finishes, because
                // it cannot be hidden yet.
                lastBanner.ShowOnLoad = false;
            }
        }
    }


    /// <summary>
    /// Static, so every instance shares the cache and it outlives scene loads; the getter creates
    /// it on first access.
    /// </summary>
    private static Dictionary<string, GoogleMobileAdBanner> _registerdBanners = null;
    public static Dictionary<string, GoogleMobileAdBanner> registerdBanners
    {
        get
        {
            if (_registerdBanners == null)
            {
                _registerdBanners = new Dictionary<string, GoogleMobileAdBanner>();
            }
            
            return _registerdBanners;
        }
    }

    /// <summary>
    /// Gets scene & banner unque id
    /// </summary>
    public string sceneBannerId
    {
        get
        {
            // Example: an object named UI in a level named Game gives the key Game_UI.
            return Application.loadedLevelName + "_" + gameObject.name;
        }
    }


    void CheckBanner()
    {
        if (NO_ADS || !GoogleMobileAd.IsInited) 
            return;

        // Before ShowBanner assigns banner, showOfflineAd keeps whatever value it already has,
        // which starts as true.
        if (banner != null)
        {
            if (banner.IsOnScreen)
                showOfflineAd = false;
            else
                showOfflineAd = true;
        }
    }

	void OnInterstisialsLoaded() 
    {
		interstitialLoaded = true;
        interstitialLoading = false;
	}

    void OnInterstitialFailedLoad()
    {
        interstitialLoaded = false;
        interstitialLoading = false;
    }

    void OnInterstisialsClosed()
    {
        GameObject.Find("UI").GetComponent<HUDManager>().ShowRetryScreen();

        interstitialLoaded = false;
    }

    /// <summary>
    /// Destroys the real banner, stops the polling and clears showOfflineAd, so OnGUI stops drawing
    /// the house banner too.
    /// </summary>
    public void CloseAds()
    {
        if (banner != null)
            GoogleMobileAd.DestroyBanner(banner.id);

        CancelInvoke("CheckBanner");

        showOfflineAd = false;
    }

    void OnGUI()
    {
        if (NO_ADS || !GoogleMobileAd.IsInited) 
            return;

        if (showOfflineAd && showingBanner)
        {
            // Scales the house texture to the full screen width and keeps its aspect: a 320x50
            // texture on a screen 1080 wide is drawn 1080/320*50 = 168.75 pixels tall.
            float height = ((float) Screen.width/ (float) fakeBanner.width) * fakeBanner.height;

            Rect rect = new Rect(0, Screen.height - height, Screen.width, height);

            // The empty button catches taps on the rect, and the texture is then drawn over the
            // same area.
            if (GUI.Button(rect, string.Empty))
            {
                Application.OpenURL(bannerUrl);
            }

            GUI.DrawTexture(rect, fakeBanner, ScaleMode.StretchToFill, false);
        }
    }
}
