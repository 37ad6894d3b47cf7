using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wrapper for the unity Analytics Free API
/// </summary>

public class GameEngineAnalyticsUnity : GameEngineSingleton<GameEngineAnalyticsUnity>
{
    void Awake()
    {
               
    }

    void Start()
    {
       
    }

    /// <summary>
    /// Sends an event to Unity Analytics with custom data. The different possible types of customData values are described in the documentation on custom event data <http://docs.unity3d.com/Documentation/Manual/analytics-custom-fields.html>. 
    /// </summary>
    /// <param name="eventName">Name of the event</param>
    /// <param name="eventData">Dictionary of name/value pair strings containing the event data</param> 
    public void LogEvent(string eventName, IDictionary<string, object> eventData)
    {
        // Forwards straight to Unity Analytics. The returned AnalyticsResult is discarded, so
        // callers cannot tell whether the event was accepted.
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// Sends an event to Unity Analytics. 
    /// </summary>
    /// <param name="eventName">Name of the event</param>
    public void LogEvent(string eventName)
    {
        Analytics.CustomEvent(eventName);
    }

    /// <summary>
    /// Sends a transaction event to Unity Analytics.
    /// Any iOS provisional transactions (for Ask To Buy situations) do not generate any events and are ignored by the Analytics Service. App developers are expected to confirm any such transactions outside this scope.
    /// </summary>
    /// <param name="productId">Product identifier</param>
    /// <param name="price">The non-localized price in units of the given currency</param>
    /// <param name="currency">Three character ISO 4217 currency code, for example "USD"</param>
    /// <param name="receipt">App Store or Google Play receipt, encoded in UTF-8</param>
    /// <param name="signature">Null for App Store receipts, and the Google Play in-app billing signature for Google Play receipts</param>
    public void TrackTransaction(string productId, decimal price, string currency, string receipt, string signature)
    {
        // Arguments pass through unchanged, so the currency and receipt rules in the summary above
        // fall to the caller.
        Analytics.Transaction(productId, price, currency, receipt, signature);
    }

}
