/*
 * Sends a Playing screen hit to Google Analytics every 60 seconds, starting after five seconds.
 */
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{

    void Start()
    {
        InvokeRepeating("KeepAlive", 5f, 60f);
    }

    void KeepAlive()
    {
        GoogleAnalytics.Client.SendScreenHit("Playing");
    }



}
