/*
 * Sends game events to Unity Analytics and, when a prefab is assigned, to a Google Analytics
 * instance created in Awake. Each LogEvent overload first logs to the console if debugAnalytics is
 * set. In the editor it then stops unless sendAnalyticsInEditorMode is on. Otherwise it sends the
 * name and data to GameEngineAnalyticsUnity and builds a Google Analytics event whose category is
 * the event name, adding whichever action, label and value the overload takes. The purchase
 * helpers build a data dictionary and go through these overloads, while TrackTransaction reaches
 * Unity only.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Prefab("GameEngine/GameEngineAnalytics")]
public class GameEngineAnalytics : GameEngineSingleton<GameEngineAnalytics>
{
    public GoogleAnalyticsV4 googleAnalyticsPrefab;
    protected GoogleAnalyticsV4 googleAnalytics = null;

    public void Awake()
    {
        // Without a prefab, googleAnalytics stays null and every overload skips the Google
        // Analytics call.
        if (googleAnalytics == null && googleAnalyticsPrefab != null)
        {
            // Read tracking id from build config and update instanciated prefab
             googleAnalyticsPrefab.bundleVersion = GameEngine.buildConfiguration.gameVersion;
            // The same tracking ID from the build configuration is used for Android, iOS and other
            // platforms.
            googleAnalyticsPrefab.androidTrackingCode = GameEngine.buildConfiguration.googleAnalyticsTrackingID;
            googleAnalyticsPrefab.IOSTrackingCode = GameEngine.buildConfiguration.googleAnalyticsTrackingID;
            googleAnalyticsPrefab.otherTrackingCode = GameEngine.buildConfiguration.googleAnalyticsTrackingID;
            googleAnalyticsPrefab.productName = GameEngine.buildConfiguration.appName;
            googleAnalyticsPrefab.bundleIdentifier = GameEngine.buildConfiguration.bundleID;

            // instanciate it
            GameObject go = Instantiate<GameObject>(googleAnalyticsPrefab.gameObject);
            // googleAnalytics is set only after the copy has been made, so the null check on it
            // above keeps a second copy from being created.
            if (go != null)
            {
                googleAnalytics = go.GetComponent<GoogleAnalyticsV4>();
            }
        }
    }

    public void LogEvent(string eventName)
    {
        // The console output comes before the editor check, so events show up in debug logs even
        // when nothing is sent.
        if (GameEngineDebugSupport.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
        }
        // In the editor, returning here sends the event to neither service.
        if (Application.isEditor && GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false)
            return;
        GameEngineAnalyticsUnity.Instance.LogEvent(eventName);
        if (googleAnalytics != null)
        {
             // Overloads that take no action send the fixed action "undefined" to Google
             // Analytics.
             googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction("undefined"));
        }
        

    }

    public void LogEvent(string eventName, IDictionary<string, object> eventData)
    {
        if (GameEngineDebugSupport.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
            if (eventData != null)
            {
                Debug.Log("GameEngineAnalytics: Data  : " + eventData.ToString());
            }
        }
        if (Application.isEditor && GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false)
            return;
        // Unity receives only the name and data; the action is used only by Google Analytics.
        GameEngineAnalyticsUnity.Instance.LogEvent(eventName, eventData);
        if (googleAnalytics != null)
        {
             googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction("undefined"));
        }
    }
    public void LogEvent(string eventName, IDictionary<string, object> eventData, string action)
    {
        if (GameEngineDebugSupport.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
            Debug.Log("GameEngineAnalytics: Data  : " + eventData);
            Debug.Log("GameEngineAnalytics: Action: " + action);
        }
        if (Application.isEditor && GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false)
            return;
        // The action goes only to Google Analytics, as in the overloads below.
        GameEngineAnalyticsUnity.Instance.LogEvent(eventName, eventData);
        if (googleAnalytics != null)
        {
           googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction(action));
        }
    }

    public void LogEvent(string eventName, IDictionary<string, object> eventData, string action, string label)
    {
        if (GameEngineDebugSupport.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
            Debug.Log("GameEngineAnalytics: Data  : " + eventData);
            Debug.Log("GameEngineAnalytics: Action: " + action);
            Debug.Log("GameEngineAnalytics: Label : " + label);
        }
        if (Application.isEditor && GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false)
            return;
        GameEngineAnalyticsUnity.Instance.LogEvent(eventName, eventData);
        if (googleAnalytics != null)
        {
            // The label is added only on the Google Analytics side; Unity receives the same name
            // and data as the shorter overloads.
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction(action).SetEventLabel(label));
        }
    }

    public void LogEvent(string eventName, IDictionary<string, object> eventData, string action, int value)
    {
        if (GameEngineDebugSupport.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
            Debug.Log("GameEngineAnalytics: Data  : " + eventData);
            Debug.Log("GameEngineAnalytics: Action: " + action);
            Debug.Log("GameEngineAnalytics: Value : " + value);
        }
        if (Application.isEditor && GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false)
            return;
        GameEngineAnalyticsUnity.Instance.LogEvent(eventName, eventData);
        if (googleAnalytics != null)
        {
            // The value becomes the Google Analytics event value and is not sent to Unity.
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction(action).SetEventValue(value));
        }
    }

    public void LogEvent(string eventName, IDictionary<string, object> eventData, string action, string label, int value)
    {
        if (GameEngineDebugSupport.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
            Debug.Log("GameEngineAnalytics: Data  : " + eventData);
            Debug.Log("GameEngineAnalytics: Action: " + action);
            Debug.Log("GameEngineAnalytics: Label : " + label);
            Debug.Log("GameEngineAnalytics: Value : " + value);
        }
        if (Application.isEditor && GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false)
            return;
        GameEngineAnalyticsUnity.Instance.LogEvent(eventName, eventData);
        if (googleAnalytics != null)
        {
            // This overload is the only one that sends both a label and a value to Google
            // Analytics.
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction(action).SetEventLabel(label).SetEventValue(value));
        }
    }

    public void TrackTransaction(string productId, decimal price, string currency, string receipt, string signature)
    {
        // Transactions skip the debug log, the editor check and Google Analytics.
        GameEngineAnalyticsUnity.Instance.TrackTransaction(productId, price, currency, receipt, signature);
    }

    public void PurchaseSuccess(string product)
    {
        // A null product means no event is logged at all.
        if (product == null)
            return;

        IDictionary<string, object> evt = new Dictionary<string, object>();
        evt.Add("product", product);

        // The product is also the Google Analytics action, so PurchaseSuccess("coins") sends
        // category "Purchase Success" with action "coins" and data {product: coins}.
        LogEvent("Purchase Success", evt, product);

    }

    public void PurchaseFailed(string product, string reason, int errorcode)
    {
        if (product == null)
            return;

        IDictionary<string, object> evt = new Dictionary<string, object>();
        evt.Add("product", product);
        // A null reason becomes "Unknown" both here and in the label below.
        evt.Add("Reason", (reason != null) ? reason : "Unknown");
        // The error code is stored as a string, so 42 becomes "42".
        evt.Add("Errorcode", string.Empty + errorcode);

        // The four-argument label overload is used, so the reason becomes the Google Analytics
        // label.
        LogEvent("Purchase Failed", evt, "Purchase Failed", (reason != null) ? reason : "Unknown");
    }
}
