/*
 * Syncs the top score with iCloud and shows its on/off state in a label. Start reads the saved
 * CloudSave choice: with no choice it asks the player in a dialog, true starts iCloud and false
 * leaves it off. CloudInit subscribes the iCloud callbacks once and initialises the service. On
 * success, any pending change alert is shown and the stored score is requested; the received value
 * is compared with the local TopScore so that the higher score wins on both sides. Most sync steps
 * return early unless the service is inited and the player has enabled it.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class CloudManager : MonoBehaviour {

    public UILabel cloudLabel;

    [HideInInspector] public ObscuredBool cloudEnabled = false;
    /// <summary>
    /// Set only by the init callback, and only on success; it gates every read, write and alert.
    /// </summary>
    private ObscuredBool inited = false;
    /// <summary>
    /// Marks that iCloud reported a change; AlertChanges shows one popup and then clears it.
    /// </summary>
    private ObscuredBool dataChanged = false;

    /// <summary>
    /// Stops CloudInit from subscribing the callbacks twice when it is called again.
    /// </summary>
    private ObscuredBool addedListeners = false;

    private IOSDialog dialog;

	// Use this for initialization
	void Start () {
        if (ObscuredPrefs.GetString("CloudSave") == string.Empty)
        {
            cloudLabel.text = "iCloud is [DD6666]OFF[-]";

            // The label already reads OFF; onDialogClose saves the answer and updates the label.
            dialog = IOSDialog.Create("Sky Driver", "Enable iCloud to keep your record across your devices?", "Yes", "No");
            dialog.OnComplete += onDialogClose;
        }
        else if (ObscuredPrefs.GetString("CloudSave") == "true")
        {
            cloudLabel.text = "iCloud is [66DD66]ON[-]";
            cloudEnabled = true;

            CloudInit();
        }
        else if (ObscuredPrefs.GetString("CloudSave") == "false")
        {
            cloudLabel.text = "iCloud is [DD6666]OFF[-]";
            cloudEnabled = false;
        }
	}

    public void SwitchCloud()
    {
        cloudEnabled = !cloudEnabled;

        if (cloudEnabled)
        {
            cloudLabel.text = "iCloud is [66DD66]ON[-]";
            ObscuredPrefs.SetString("CloudSave", "true");

            // Once an init has succeeded, turning iCloud off and on again does not initialise it
            // again.
            if (!inited)
                CloudInit();
        }
        else
        {
            cloudLabel.text = "iCloud is [DD6666]OFF[-]";
            ObscuredPrefs.SetString("CloudSave", "false");
        }
    }

    public void CloudInit()
    {
        if (!addedListeners)
        {
            iCloudManager.instance.OnCloundInitAction += OnCloundInitAction;
            iCloudManager.instance.OnCloundDataChangedAction += OnCloundDataChangedAction;
            iCloudManager.instance.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
            addedListeners = true;
        }

        // init runs on every call, even when the listeners were added earlier.
        iCloudManager.instance.init();
    }


    void OnCloundInitAction (ISN_Result result) 
    {
        if(result.IsSucceeded) {
            inited = true;
            Debug.Log("iCloud service inited");

            // Runs only after a successful init, so a change reported earlier is announced now.
            AlertChanges();

            RetrieveScore ();
        } else {
            inited = false;
            Debug.Log("iCloud service not inited");
        }
    }

    void onDialogClose (IOSDialogResult result) 
    {
        switch(result) 
        {
            case IOSDialogResult.NO:
                // The flag is set to the opposite of the answer because SwitchCloud flips it: NO
                // ends disabled and YES ends enabled, and both save the choice and update the
                // label.
                cloudEnabled = true;
                SwitchCloud();

                Debug.Log ("User disabled iCloud");
                break;
            case IOSDialogResult.YES:
                cloudEnabled = false;
                SwitchCloud();

                Debug.Log ("User enabled iCloud");
                break;
        }
        
        //unsubscribe
        dialog.OnComplete -= onDialogClose;
    }
    
    public void RetrieveScore()
    {
        if (!inited || !cloudEnabled) return;

        iCloudManager.instance.requestDataForKey ("TopScore");
    }

    void OnCloudDataReceivedAction(iCloudData data) 
    {
        if (!inited || !cloudEnabled) return;

        ObscuredInt score = ObscuredPrefs.GetInt("TopScore");

        if (!data.IsEmpty)
        {
            Debug.Log("iCloud content: " + data.floatValue);

            int cloudScore = 0;

            try
            {
                // The stored float is truncated to an int, so 123.9 becomes 123.
                cloudScore = (int) data.floatValue;
            }
            catch
            {
                Debug.Log ("Cloud score is invalid: '" + data.floatValue + "'\nWill now be overwritten.");
            }

            Debug.Log ("Parsed score: " + cloudScore);

            // The higher value wins: a lower cloud score is overwritten with the local one, and a
            // higher one replaces the local record through the HUDManager on this same object.
            if (cloudScore < score)
            {
                Debug.Log ("iCloud score ("+cloudScore+") lower than local score ("+score+"); sending local score to iCloud");

                SendScore(score);
            }
            else if (cloudScore > score)
            {
                Debug.Log ("iCloud score ("+cloudScore+") higher than local score ("+score+"); saving iCloud score to local");

                gameObject.GetComponent<HUDManager>().SilentScoreUpdate(cloudScore);
            }
            else if (cloudScore == score)
            {
                Debug.Log ("iCloud score and local score are synced (" + cloudScore + ")");
            }
        }
        else
        {
            // When the cloud holds nothing, only a positive local score is uploaded.
            if (score > 0)
            {
                Debug.Log("iCloud score is empty; local score: "+score+"; sending local score to iCloud");
                SendScore(score);
            }
            else 
            {
                Debug.Log("iCloud score is empty; local score 0; doing nothing");
            }
        }
    }



    public void SendScore(int score)
    {
        if (!inited || !cloudEnabled) return;
        // The int score is stored as a float under TopScore, matching how
        // OnCloudDataReceivedAction reads it back.
        iCloudManager.instance.setFloat("TopScore", score);
    }


    void OnCloundDataChangedAction() 
    {
        // Records a change even before init succeeds, so AlertChanges can report it once the
        // service is ready.
        if (!cloudEnabled) return;

        dataChanged = true;
    }

    public void AlertChanges()
    {
        if (!inited || !cloudEnabled) return;

        if (dataChanged)
        {
            IOSNativePopUpManager.showMessage("Top score update", "You've beaten the previous record on another device! The top score has been updated.");
            dataChanged = false;
        }
    }
}
