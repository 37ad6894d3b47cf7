/*
 * Forwards drag events from this UI object to the components in targets, but only once the pointer
 * has moved far enough from where it was pressed. Every positive threshold (horizontal, vertical
 * and total distance) must be met, and zero or negative ones are ignored. If the threshold is
 * first reached during OnDrag, targets get a begin-drag before the drag. End-drag reaches them
 * only if a begin was sent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameEngineOnDragPropagator
    : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    // List of other IDragHandlers to notify
    public Component[] targets;
    public float threshold;
    public float thresholdHorizonal;
    public float thresholdVertical;
    /// <summary>
    /// True once targets got OnBeginDrag in the current drag; it gates OnEndDrag and keeps OnDrag
    /// from sending begin twice.
    /// </summary>
    private bool beginCalled = false;

    private bool IsThresholdReached(PointerEventData eventData)
    {
        // Check horizontal
        if (thresholdHorizonal > 0)
        {
            if (Math.Abs(eventData.pressPosition.x - eventData.position.x) < thresholdHorizonal)
            {
                return false;
            }
        }

        // Check vertical
        if (thresholdVertical > 0)
        {
            if (Math.Abs(eventData.pressPosition.y - eventData.position.y) < thresholdVertical)
            {
                return false;
            }
        }

        // Check general threshold
        if (threshold > 0)
        {
            if (Vector3.Distance(eventData.pressPosition, eventData.position) < threshold)
            {
                return false;
            }
        }

        return true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!IsThresholdReached(eventData))
        {
            return;
        }

        beginCalled = true;
        foreach (var obj in targets)
        {
            ((IBeginDragHandler)obj).OnBeginDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (beginCalled)
        {
            foreach (var obj in targets)
            {
                ((IEndDragHandler)obj).OnEndDrag(eventData);
            }
        }
        beginCalled = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!IsThresholdReached(eventData))
        {
            return;
        }

        if (!beginCalled)
        {
            OnBeginDrag(eventData);
        }
        foreach(var obj in targets)
        {
            ((IDragHandler)obj).OnDrag(eventData);
        }
    }
}
