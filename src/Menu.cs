using UnityEngine;

/// <summary>
/// Base of every screen and dialog. MenuManager shows menus on a stack and calls these hooks:
/// OnMenuShow (fill the content), OnMenuOpen (about to be seen), OnMenuOpened (open: focus, pause)
/// and OnMenuClosed (taken off the stack).
/// </summary>
public class Menu : MonoBehaviour {

    public virtual void Awake() {
    }

    public virtual void OnMenuShow() {
    }

    public virtual void OnMenuOpen() {
    }

    public virtual void OnMenuOpened() {
    }

    public virtual void OnMenuClosed() {
    }
}
