using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

/// <summary>
/// Input for the app: the touches, the UI focus and navigation of the EventSystem, and the
/// controller-disconnected event of the input devices.
/// </summary>
public class GameEngineInput : GameEngineSingleton<GameEngineInput>
{
    public static event Action onControllerDisconnected;

    public Touch[] touches
    {
        get
        {
            return Input.touches;
        }
    }

    /// <summary>
    /// The UI object that has the focus of the EventSystem.
    /// </summary>
    public GameObject selectedGameObject
    {
        get
        {
            return EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        }
        set
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(value);
        }
    }

    void Awake()
    {
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
    }

    void OnDestroy()
    {
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
    }

    void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("GameEngineInput: Controller disconnected");
        foreach (Action handler in LiveHandlers(onControllerDisconnected))
        {
            handler();
        }
    }

    public void SendNavigationEvents(bool send)
    {
        if (EventSystem.current != null)
            EventSystem.current.sendNavigationEvents = send;
    }
}
