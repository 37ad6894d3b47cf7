// Stand-in for the Unity engine's UnityEngine.Analytics (the engine's analytics service): events are recorded and printed, nothing is sent.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        /// <summary>Stand-in only: every custom event, oldest first (data is a copy, null when none was given). Cleared by Host.Reset.</summary>
        public static readonly List<(string name, Dictionary<string, object> data)> customEvents = new List<(string, Dictionary<string, object>)>();
        /// <summary>Stand-in only: every transaction, oldest first. Cleared by Host.Reset.</summary>
        public static readonly List<(string productId, decimal amount, string currency)> transactions = new List<(string, decimal, string)>();

        static Analytics()
        {
            Host.resetting += () => { customEvents.Clear(); transactions.Clear(); };
        }

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            customEvents.Add((customEventName, null));
            Debug.Log("Analytics: " + customEventName);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> copy = eventData == null ? null : new Dictionary<string, object>(eventData);
            customEvents.Add((customEventName, copy));
            string data = copy == null ? "" : " {" + string.Join(", ", copy.Select(p => p.Key + ": " + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
            Debug.Log("Analytics: " + customEventName + data);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            transactions.Add((productId, amount, currency));
            Debug.Log("Analytics: transaction " + productId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency);
            return AnalyticsResult.Ok;
        }
    }
}
