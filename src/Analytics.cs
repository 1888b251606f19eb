/*
 * Forwards game events to GameAnalytics through thin wrappers that add nothing of their own, once
 * the SDK has been started by Initialize.
 */
using GameAnalyticsSDK;
using UnityEngine;

/// <summary>
/// Game events sent to GameAnalytics.
/// </summary>
public static class Analytics
{
    /// <summary>
    /// Runs once before the first scene loads, so the SDK is initialized before any event can be
    /// sent.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Initialize()
    {
        GameAnalytics.Initialize();
    }

    public static void SendDesignEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    public static void SendDesignEvent(string eventName, float value)
    {
        GameAnalytics.NewDesignEvent(eventName, value);
    }

    public static void SendProgressionEvent(GAProgressionStatus status, string progression)
    {
        GameAnalytics.NewProgressionEvent(status, progression);
    }

    public static void SendResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
    {
        GameAnalytics.NewResourceEvent(flowType, currency, amount, itemType, itemId);
    }
}
