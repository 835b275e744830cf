/*
 * Sells and restores the remove-ads product through the UM_InAppPurchaseManager plugin. Start
 * looks up the product id and initialises billing. BuyItem shows a spinning loading overlay,
 * starts the purchase and a 40 second timeout; the purchase callback hides the overlay and removes
 * ads on success. RestorePurchase only asks the plugin whether the product is already purchased.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class PurchaseManager : MonoBehaviour {

    public GameObject HUD_Loading;
    public UISprite loadingSprite;

    private string productID;

	// Use this for initialization
	void Start () {
        productID = UltimateMobileSettings.Instance.GetProductById ("remove_ads").id;
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinishedAction;
        UM_InAppPurchaseManager.instance.Init();
    }

    void OnBillingConnectFinishedAction (UM_BillingConnectionResult result) 
    {
        // Removes itself on the first result, so the connection outcome is handled only once.
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinishedAction;

        if (!result.isSuccess)
        {
            Debug.Log("Failed to initialize billing module. Output message: " + result.message);
        }
    }

    public void BuyItem()
    {
        UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinishedAction;

        // Before billing has connected, a purchase attempt only shows a message.
        if (!UM_InAppPurchaseManager.instance.IsInited)
        {
            new MobileNativeMessage("Store is loading", "Please try again in a few moments or check your connection.");
            return;
        }

        // The spinner turns 90 degrees every 0.15 seconds, and Timeout hides the overlay if no
        // result arrives within 40 seconds.
        InvokeRepeating("SpinLoading", 0.2f, 0.15f);
        Invoke("Timeout", 40f);

        HUD_Loading.BroadcastMessage("FadeIn");
        UM_InAppPurchaseManager.instance.Purchase(productID);
    }

    public void RestorePurchase()
    {
        if (!UM_InAppPurchaseManager.instance.IsInited)
        {
            new MobileNativeMessage("Store is loading", "Please try again in a few moments or check your connection.");
            return;
        }

        if (UM_InAppPurchaseManager.instance.IsProductPurchased(productID))
        {
            RemoveAds();
        }
        else
        {
            new MobileNativeMessage ("Sky Driver", "There are no previous purchases to restore.");
        }
    }

    void OnPurchaseFlowFinishedAction (UM_PurchaseResult result) 
    {
        // Removes itself so each subscription handles one purchase result.
        UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinishedAction;

        CancelInvoke("SpinLoading");

        HUD_Loading.BroadcastMessage("FadeOut");

        if (result.isSuccess)
        {
            GoogleAnalytics.Client.SendEventHit("Sky Driver", "Purchase", "Bought item 'Remove Ads'", 1);

            RemoveAds();
        }
        else
        {
            new MobileNativeMessage ("Attention", "Transaction failed. Please try again later.");
        }

        CancelInvoke("SpinLoading");

        HUD_Loading.BroadcastMessage("FadeOut");
    }

    void SpinLoading()
    {
        loadingSprite.transform.localEulerAngles -= new Vector3(0, 0, 90);
    }

    void Timeout()
    {
        CancelInvoke("SpinLoading");

        HUD_Loading.BroadcastMessage("FadeOut");
    }

    void RemoveAds()
    {
        // Writes a fixed key and value to ObscuredPrefs before switching ads off in the running
        // AdvertisingManager.
        ObscuredPrefs.SetString("dsjQJoFn9767MKdsDpa7D", "fhJIO63Alknsd87SNb");

        AdvertisingManager advIns = GameObject.Find("UI").GetComponent<AdvertisingManager>();

        // Setting NO_ADS first makes later ad calls return early; CloseAds destroys the banner,
        // and AdjustObjects hides DisableButtons.
        advIns.NO_ADS = true;
        advIns.CloseAds();
        advIns.AdjustObjects();
    }
}
