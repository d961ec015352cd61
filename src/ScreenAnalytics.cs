/*
 * On destruction, sends a "time_spent" Unity Analytics custom event with the active scene's name
 * and the seconds since that level loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class ScreenAnalytics : MonoBehaviour {

    void OnDestroy()
    {
        var eventName = "time_spent";
        var eventData = new Dictionary<string, object>();
        eventData.Add("screen", SceneManager.GetActiveScene().name);
        eventData.Add("time", Time.timeSinceLevelLoad);

        Analytics.CustomEvent(eventName, eventData);
    }
}
