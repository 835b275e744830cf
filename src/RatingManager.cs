/*
 * Asks for an app rating once enough games have been played and the top score is high enough. Each
 * CheckRating call counts one game in the PlayedGames pref. At 14 games with a TopScore of at
 * least 50, it stops the music, resets the count and opens the Android rate dialog. A rated or
 * declined answer stores version in HasRatedApp, and Start removes this component when the stored
 * value matches.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class RatingManager : MonoBehaviour
{

    /// <summary>
    /// Compared with HasRatedApp, so raising it means players who answered before are asked again.
    /// </summary>
    public int version;

	// iOS
	public static IOSRateUsPopUp rateiOS = null;
	
	// Android
    public static AndroidRateUsPopUp rateAnd = null;

    private ObscuredInt rateAt = 14;
    private ObscuredInt scoreTreshold = 50;

    public string text = "Have some feedback, want new challenges? Please leave a rating!";

    // Use this for initialization
    void Start()
    {
        if (ObscuredPrefs.GetInt("HasRatedApp") == version)
        {
            Destroy(this);
        }

    }

    public void CheckRating()
    {
        ObscuredInt myPlayedGames = ObscuredPrefs.GetInt("PlayedGames");

        // Example: a saved count of 13 becomes 14 here and meets rateAt; if the score also
        // qualifies, the count resets to 0, and the result is saved.
        myPlayedGames ++;

        // Both conditions are needed, so a player below 50 keeps counting games past 14 and is
        // asked on the first game after reaching the score.
        if (myPlayedGames >= rateAt && ObscuredPrefs.GetInt("TopScore") >= scoreTreshold)
        {
            GameObject.Find("BGM").GetComponent<BGMusic>().StopAll();

            myPlayedGames = 0;

            //Android
            rateAnd = AndroidRateUsPopUp.Create("Sky Driver", text, "http://play.google.com/store/apps/details?id=com.example.skywardpilot", "Rate now", "Ask later", "Ask next update");

            rateAnd.OnComplete += OnRatePopUpCloseAnd;
        }

        ObscuredPrefs.SetInt("PlayedGames", myPlayedGames);
    }

    void OnRatePopUpCloseiOS(IOSDialogResult result)
    {
        switch(result) 
        {
            case IOSDialogResult.RATED:
                ObscuredPrefs.SetInt("HasRatedApp", version);
                break;
            case IOSDialogResult.REMIND:
                //--: do nothing, will ask again later
                break;
            case IOSDialogResult.DECLINED:
                ObscuredPrefs.SetInt("HasRatedApp", version);
                break;
        }

        // Removes the handler after the first answer, so a later popup does not call it twice.
        rateiOS.OnComplete -= OnRatePopUpCloseiOS;
    }

    void OnRatePopUpCloseAnd(AndroidDialogResult result)
    {
        switch(result) 
        {
            case AndroidDialogResult.RATED:
                ObscuredPrefs.SetInt("HasRatedApp", version);
                break;
            case AndroidDialogResult.REMIND:
                //--: do nothing, will ask again later
                break;
            case AndroidDialogResult.DECLINED:
                ObscuredPrefs.SetInt("HasRatedApp", version);
                break;
        }

        rateAnd.OnComplete -= OnRatePopUpCloseAnd;
    }


}
