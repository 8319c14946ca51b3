/*
 * Sends game events to Unity Analytics as custom events, each with a single named parameter. The
 * first instance to wake is stored in a static field. EnteredShop reports the player's current
 * currency.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Sends the game's events to Unity Analytics.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance;

    void Awake()
    {
        if (instance == null) instance = this;
        else
        {
            Debug.Log("Found another Analytics Manager, destroying the one on : " + gameObject.name);
            // Destroy(this) removes only this component; its GameObject and the other components
            // on it stay.
            Destroy(this);
        }
    }

    public void EnteredShop()
    {
        LogEventInt("Entered_Shop", "Currency", PlayerScript.instance.playerData.currency);
    }

    public static void LogEventInt(string eventName, string parameterName, int value)
    {
        Analytics.CustomEvent(eventName, new Dictionary<string, object> { { parameterName, value } });
    }

    public static void LogEventString(string eventName, string parameterName, string value)
    {
        Analytics.CustomEvent(eventName, new Dictionary<string, object> { { parameterName, value } });
    }
}
