using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Horizontal scroll view that snaps to pages, one page per active child of its content. Scrolling
/// to a page always reports it through onPageChange, also when the page does not change. The content
/// follows a drag along x; on release it snaps back, or to the next page in the swipe's direction
/// once the drag passed swipeThreshold.
/// </summary>
public class GameEngineSnapScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    public delegate void OnPageChange(int index, Transform node);
    public event OnPageChange onPageChange;

    // The transform whose children are the pages.
    public Transform content;
    // The distance between two pages along x.
    public float pageWidth = 1f;
    // The drag along x, in the units of pageWidth, past which a release goes to the next page.
    public float swipeThreshold = 50f;

    public int currentPage = -1;

    private List<Transform> pages = new List<Transform>();
    private float dragStartX;

    /// <summary>
    /// Snaps to the page (clamped to the pages there are) and reports it; with no pages it reports
    /// index -1 and no node.
    /// </summary>
    public void ScrollTo(int index, bool animated) {
        Transform node = null;
        if (pages.Count == 0) {
            index = -1;
        } else {
            index = Mathf.Clamp(index, 0, pages.Count - 1);
            node = pages[index];
        }
        currentPage = index;

        Vector3 position = content.localPosition;
        position.x = -Mathf.Max(index, 0) * pageWidth;
        content.localPosition = position;

        if (onPageChange != null) {
            onPageChange(index, node);
        }
    }

    /// <summary>
    /// Reads the pages again after the content's children have changed.
    /// </summary>
    public void RebuildContent() {
        pages.Clear();
        foreach (Transform child in content) {
            if (child.gameObject.activeSelf) {
                pages.Add(child);
            }
        }
        if (currentPage >= pages.Count) {
            currentPage = pages.Count - 1;
        }
    }

    public void ScrollToNode(Transform node, bool animated) {
        int index = pages.IndexOf(node);
        if (index >= 0) {
            ScrollTo(index, animated);
        }
    }

    /// <summary>
    /// Brings the node into view. With one page per child a node is visible only on its own page,
    /// so this snaps to it unless it is already shown.
    /// </summary>
    public void EnsureVisible(Transform node, bool animated, bool center) {
        int index = pages.IndexOf(node);
        if (index >= 0 && index != currentPage) {
            ScrollTo(index, animated);
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        dragStartX = content.localPosition.x;
    }

    public void OnDrag(PointerEventData eventData) {
        Vector3 position = content.localPosition;
        position.x = dragStartX + eventData.position.x - eventData.pressPosition.x;
        content.localPosition = position;
    }

    public void OnEndDrag(PointerEventData eventData) {
        float drag = eventData.position.x - eventData.pressPosition.x;
        // A swipe to the left shows the next page.
        ScrollTo(Mathf.Abs(drag) > swipeThreshold ? currentPage - (int)Mathf.Sign(drag) : currentPage, true);
    }
}
