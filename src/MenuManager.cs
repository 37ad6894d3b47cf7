using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu navigation on the "MenuManager" object. Menus are kept on a stack: showing a menu hides the
/// one below it, showing a menu already on the stack goes back to it, and popping closes the top
/// one and opens the one below again. Menus start inactive and are activated when shown.
/// </summary>
public class MenuManager : MonoBehaviour {

    /// <summary>
    /// The first menu of the scene (the game-mode select menu); none where the scene has no menus.
    /// </summary>
    public Menu startMenu;

    private List<Menu> stack = new List<Menu>();

    private Menu currentMenu {
        get { return stack.Count > 0 ? stack[stack.Count - 1] : null; }
    }

    /// <summary>
    /// A menu scene is the "Menu" location. Unless a menu was shown before, it opens on the menu
    /// that the game returns to after a match (PlayerProfile.returnToMenuAfterGame), else on the
    /// start menu.
    /// </summary>
    void Start() {
        if (startMenu == null) {
            return;
        }
        GameEngineSingleton<GameEngine>.Instance.location = "Menu";
        if (currentMenu == null) {
            Menu menu = FindMenu(GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame);
            ShowMenu(menu != null ? menu : startMenu);
        }
    }

    /// <summary>
    /// The menu of that object name among the menus kept here, or null.
    /// </summary>
    public Menu FindMenu(string menuName) {
        foreach (Menu menu in GetComponentsInChildren<Menu>(true)) {
            if (menu.name == menuName) {
                return menu;
            }
        }
        return null;
    }

    /// <summary>
    /// Shows the menu: OnMenuShow, OnMenuOpen, then OnMenuOpened. If the menu is already on the
    /// stack, the menus above it are closed first (back navigation).
    /// </summary>
    public void ShowMenu(Menu menu) {
        if (stack.Contains(menu)) {
            while (currentMenu != menu) {
                CloseTop();
            }
            stack.RemoveAt(stack.Count - 1);
        } else if (currentMenu != null) {
            currentMenu.gameObject.SetActive(false);
        }

        stack.Add(menu);
        menu.gameObject.SetActive(true);
        menu.OnMenuShow();
        menu.OnMenuOpen();
        menu.OnMenuOpened();
    }

    /// <summary>
    /// Closes the top menu at once (its OnMenuClosed runs before this returns) and opens the menu
    /// below it again, with its content as it was left.
    /// </summary>
    public void PopMenu() {
        if (stack.Count == 0) {
            return;
        }

        CloseTop();

        Menu menu = currentMenu;
        if (menu != null) {
            menu.gameObject.SetActive(true);
            menu.OnMenuOpen();
            menu.OnMenuOpened();
        }
    }

    private void CloseTop() {
        Menu menu = stack[stack.Count - 1];
        stack.RemoveAt(stack.Count - 1);
        menu.gameObject.SetActive(false);
        menu.OnMenuClosed();
    }
}
