using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneObjects;

/// <summary>
/// The quick-game team picker scene, built in code with the objects the menu binds: the
/// "MenuManager" holding the menus, an EventSystem, the picker with its season and team scroll
/// views, the two node prefabs, and the menus it goes to on Back and Next (plain menus). Run
/// picks as a player would.
/// </summary>
public static class MenuScene {

    public const string seasonNodePrefabPath = "Menus/PanelSeasonSmallPreviewNode";
    public const string teamNodePrefabPath = "Menus/PanelTeamNode";

    /// <summary>
    /// Builds the scene; the picker, the game-mode select menu and the game settings menu start
    /// inactive, as menus do until MenuManager shows them. It is the "Menu" scene that the game
    /// loads after a match.
    /// </summary>
    public static MenuGameModeQuickGame Build() {
        // The app's services (storage, app config, ads) are up before the first menu, as at app start.
        GameEngineSingleton<GameEngine>.Initialize();
        // The menus are children of the MenuManager, where the Hud looks for the menu to return to.
        MenuManager menuManager = new GameObject("MenuManager", typeof(MenuManager)).GetComponent<MenuManager>();
        Transform menus = menuManager.transform;
        new GameObject("EventSystem", typeof(EventSystem));

        GameObject menuObject = NewChild("MenuGameModeQuickGame", menus);
        menuObject.SetActive(false);
        MenuGameModeQuickGame menu = menuObject.AddComponent<MenuGameModeQuickGame>();

        menu.menuGameModeSelect = NewMenu("MenuGameModeSelect", menus);
        menuManager.startMenu = menu.menuGameModeSelect;
        menu.menuGameSettings = NewMenu("MenuGameSettings", menus);

        menu.labelQuickGame = NewChild("LabelQuickGame", menuObject.transform).AddComponent<Text>();

        menu.scrollViewSeasonsLeft = NewScrollView("ScrollViewSeasonsLeft", menuObject.transform, out menu.panelSeasonNodesLeft);
        menu.scrollViewSeasonsRight = NewScrollView("ScrollViewSeasonsRight", menuObject.transform, out menu.panelSeasonNodesRight);
        menu.scrollViewTeamsLeft = NewScrollView("ScrollViewTeamsLeft", menuObject.transform, out menu.panelTeamNodesLeft);
        menu.scrollViewTeamsRight = NewScrollView("ScrollViewTeamsRight", menuObject.transform, out menu.panelTeamNodesRight);
        // Team cards a swipe's width apart, so that a swipe of one card moves one page.
        menu.scrollViewTeamsLeft.pageWidth = menu.scrollViewTeamsRight.pageWidth = 200f;

        menu.teamSelectBackgroundLeft = NewChild("TeamSelectBackgroundLeft", menuObject.transform).transform;
        menu.teamSelectBackgroundRight = NewChild("TeamSelectBackgroundRight", menuObject.transform).transform;

        menu.buttonNext = NewChild("ButtonNext", menuObject.transform).AddComponent<Button>();
        menu.buttonNext.onClick.AddListener(menu.OnNextClicked);
        Button buttonBack = NewChild("ButtonBack", menuObject.transform).AddComponent<Button>();
        buttonBack.onClick.AddListener(menu.OnBackClicked);

        menu.prefabPanelSeasonNode = BuildSeasonNodePrefab();
        menu.prefabPanelTeamNode = BuildTeamNodePrefab();
        return menu;
    }

    /// <summary>
    /// The season tile prefab in its plainest form: a Button on the node, a name label and a
    /// highlight.
    /// </summary>
    public static PanelSeasonSmallPreviewNode BuildSeasonNodePrefab() {
        GameObject node = Host.NewPrefab(seasonNodePrefabPath);
        PanelSeasonSmallPreviewNode seasonNode = node.AddComponent<PanelSeasonSmallPreviewNode>();
        seasonNode.button = node.AddComponent<Button>();
        seasonNode.labelSeasonName = NewChild("LabelSeasonName", node.transform).AddComponent<Text>();
        seasonNode.imageSelected = NewChild("ImageSelected", node.transform);
        return seasonNode;
    }

    /// <summary>
    /// The team card prefab in its plainest form: a name label, trophies, and the watch-video
    /// panel with its button.
    /// </summary>
    public static PanelTeamNode BuildTeamNodePrefab() {
        GameObject node = Host.NewPrefab(teamNodePrefabPath);
        PanelTeamNode teamNode = node.AddComponent<PanelTeamNode>();
        teamNode.labelTeamName = NewChild("LabelTeamName", node.transform).AddComponent<Text>();
        teamNode.panelTrophies = NewChild("PanelTrophies", node.transform);
        teamNode.panelWatchVideo = NewChild("PanelWatchVideo", node.transform);
        teamNode.buttonWatchVideo = NewChild("ButtonWatchVideo", teamNode.panelWatchVideo.transform).AddComponent<Button>();
        return teamNode;
    }

    /// <summary>
    /// Arguments: left=&lt;season&gt;:&lt;team&gt; and right=&lt;season&gt;:&lt;team&gt; (season by the start of its
    /// name or by asset name, team by name, short name or number; either part may be left out),
    /// and party (or mode=Party) for the party variant. Ends the process with exit code 1 when
    /// Next is refused, since there is no match to play.
    /// </summary>
    public static void Run(string[] args) {
        bool party = false;
        string pickLeft = null;
        string pickRight = null;
        foreach (string arg in args) {
            if (arg.ToLowerInvariant() == "party" || arg.ToLowerInvariant() == "mode=party") party = true;
            if (arg.StartsWith("left=")) pickLeft = arg.Substring(5);
            if (arg.StartsWith("right=")) pickRight = arg.Substring(6);
        }

        MenuGameModeQuickGame menu = Build();
        MenuManager menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
        PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;

        // What the game-mode select menu does before it opens the picker.
        GameModeDefinition gameMode = profile.gameModeDefinitions.Find(x => x.gameMode == GameMode.QuickGame && x.partyMode == party);
        if (gameMode == null && party) {
            Console.WriteLine("menu: the data has no party variant of the quick game; quick game instead");
            gameMode = profile.gameModeDefinitions.Find(x => x.gameMode == GameMode.QuickGame);
        }
        profile.selectedGameModeDefinition = gameMode;
        menuManager.ShowMenu(menu.menuGameModeSelect);
        menuManager.ShowMenu(menu);
        Host.Run(3);

        Console.WriteLine("== " + menu.labelQuickGame.text + " ==");
        PrintSeasons(menu);
        bool saved = GameEngineSingleton<GameEngineStorage>.Instance.plist.getString(menu.storageKey + "_LeftSeason", null) != null;
        Console.WriteLine((saved ? "Restored from storage (" : "Nothing in storage, defaults (") + menu.storageKey + "): left " + Describe(menu.leftSeasonSelected, menu.leftTeamSelected) + ", right " + Describe(menu.rightSeasonSelected, menu.rightTeamSelected));
        PrintSides(menu);

        if (pickLeft != null) {
            Pick(menu, true, pickLeft);
        }
        if (pickRight != null) {
            Pick(menu, false, pickRight);
        }
        if (pickLeft != null || pickRight != null) {
            PrintSides(menu);
        }

        Console.WriteLine("Next pressed");
        ExecuteEvents.Execute(menu.buttonNext.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
        Host.Step(1f / 60f);

        if (!menu.menuGameSettings.gameObject.activeSelf) {
            Console.WriteLine("Next refused: the button is not interactable" + LockedReason(menu.leftTeamSelected) + LockedReason(menu.rightTeamSelected));
            Console.WriteLine("menu: no match is played");
            Host.Quit();
            Environment.Exit(1);
        }

        Console.WriteLine("Next accepted: " + Describe(menu.leftSeasonSelected, profile.selectedTeam1) + " vs " + Describe(menu.rightSeasonSelected, profile.selectedTeam2));
    }

    /// <summary>
    /// Prints the menu that the MenuManager shows; for the picker, its two sides.
    /// </summary>
    public static void PrintShown() {
        foreach (Menu menu in GameObject.Find("MenuManager").GetComponentsInChildren<Menu>(false)) {
            Console.WriteLine("Menu shown: " + menu.name);
            if (menu is MenuGameModeQuickGame picker) {
                PrintSides(picker);
            }
        }
    }

    static void PrintSeasons(MenuGameModeQuickGame menu) {
        Console.WriteLine("Seasons:");
        foreach (Transform node in menu.panelSeasonNodesLeft) {
            SeasonDefinition season = node.GetComponent<PanelSeasonSmallPreviewNode>().seasonDefinition;
            // In the order the picker shows them.
            List<TeamDefinition> sorted = new List<TeamDefinition>(season.teams);
            sorted.Sort((x, y) => string.Compare(x.nameTeam, y.nameTeam));
            List<string> teams = sorted.ConvertAll(x => TeamText(x));
            Console.WriteLine("  " + season.seasonName + ": " + string.Join(", ", teams));
        }
    }

    static void PrintSides(MenuGameModeQuickGame menu) {
        PrintSide("Left ", menu.panelSeasonNodesLeft, menu.panelTeamNodesLeft, menu.scrollViewTeamsLeft);
        PrintSide("Right", menu.panelSeasonNodesRight, menu.panelTeamNodesRight, menu.scrollViewTeamsRight);
        Console.WriteLine("  Next " + (menu.buttonNext.interactable ? "enabled" : "disabled"));
    }

    static void PrintSide(string side, Transform seasonNodes, Transform teamNodes, GameEngineSnapScrollView scrollView) {
        List<string> seasons = new List<string>();
        foreach (Transform node in seasonNodes) {
            PanelSeasonSmallPreviewNode seasonNode = node.GetComponent<PanelSeasonSmallPreviewNode>();
            seasons.Add(seasonNode.selected ? "[" + seasonNode.seasonDefinition.seasonName + "]" : seasonNode.seasonDefinition.seasonName);
        }
        List<string> teams = new List<string>();
        foreach (Transform node in teamNodes) {
            string text = TeamText(node.GetComponent<PanelTeamNode>().teamDefinition);
            teams.Add(node.GetSiblingIndex() == scrollView.currentPage ? "[" + text + "]" : text);
        }
        Console.WriteLine("  " + side + " seasons: " + string.Join(" | ", seasons));
        Console.WriteLine("  " + side + " teams:   " + string.Join(" | ", teams));
    }

    static string TeamText(TeamDefinition team) {
        return team.nameTeam + (team.RequiresVideoWatchToUnlock(false, true) ? " (locked)" : "");
    }

    static string Describe(SeasonDefinition season, TeamDefinition team) {
        return (season == null ? "-" : season.seasonName) + ":" + (team == null ? "-" : team.nameTeam);
    }

    static string LockedReason(TeamDefinition team) {
        if (team == null) return "; a side has no team";
        if (team.RequiresVideoWatchToUnlock(false, true)) return "; " + team.nameTeam + " is locked behind rewarded videos";
        return "";
    }

    /// <summary>
    /// Picks "season:team" on one side: the season through SelectSeasonLeft/Right (the season
    /// buttons' submit), the team by swiping the team view one page at a time to its page.
    /// </summary>
    static void Pick(MenuGameModeQuickGame menu, bool left, string pick) {
        string[] parts = pick.Split(':');
        string seasonText = parts[0];
        string teamText = parts.Length > 1 ? parts[1] : "";
        Transform seasonNodes = left ? menu.panelSeasonNodesLeft : menu.panelSeasonNodesRight;
        Transform teamNodes = left ? menu.panelTeamNodesLeft : menu.panelTeamNodesRight;
        string side = left ? "left" : "right";

        if (seasonText != "") {
            SeasonDefinition selected = left ? menu.leftSeasonSelected : menu.rightSeasonSelected;
            int from = -1;
            int to = -1;
            foreach (Transform node in seasonNodes) {
                SeasonDefinition season = node.GetComponent<PanelSeasonSmallPreviewNode>().seasonDefinition;
                if (season == selected) from = node.GetSiblingIndex();
                if (to < 0 && (season.seasonName.StartsWith(seasonText, StringComparison.OrdinalIgnoreCase) || Matches(season.name, seasonText))) to = node.GetSiblingIndex();
            }
            if (to < 0) {
                Console.WriteLine("menu: no season '" + seasonText + "' on the " + side);
            } else if (to != from) {
                if (left) menu.SelectSeasonLeft(to - from); else menu.SelectSeasonRight(to - from);
                Host.Step(1f / 60f);
            }
        }

        if (teamText != "") {
            int index = -1;
            foreach (Transform node in teamNodes) {
                TeamDefinition team = node.GetComponent<PanelTeamNode>().teamDefinition;
                if (Matches(team.nameTeam, teamText) || Matches(team.nameShort, teamText) || team.no.ToString() == teamText) {
                    index = node.GetSiblingIndex();
                }
            }
            if (index < 0) {
                Console.WriteLine("menu: no team '" + teamText + "' in the " + side + " season");
            } else {
                GameEngineSnapScrollView scrollView = left ? menu.scrollViewTeamsLeft : menu.scrollViewTeamsRight;
                int swipes = index - scrollView.currentPage;
                for (int i = 0; i < Math.Abs(swipes); i++) {
                    // A swipe to the left shows the next team.
                    float drag = swipes > 0 ? -scrollView.pageWidth : scrollView.pageWidth;
                    Swipe(scrollView, drag);
                    Console.WriteLine("Swiped the " + side + " team view " + Math.Abs(drag) + " px to the " + (drag < 0 ? "left" : "right") + ": " + (left ? menu.leftTeamSelected : menu.rightTeamSelected).nameTeam);
                }
            }
        }
        Console.WriteLine("Picked " + side + ": " + (left ? Describe(menu.leftSeasonSelected, menu.leftTeamSelected) : Describe(menu.rightSeasonSelected, menu.rightTeamSelected)));
    }

    /// <summary>
    /// A swipe along x by drag as Unity's input module sends it: begin once the pointer has moved,
    /// a drag each frame of the move, end on release.
    /// </summary>
    public static void Swipe(GameEngineSnapScrollView scrollView, float drag) {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.pressPosition = new Vector2(400f, 300f);
        for (int i = 1; i <= 10; i++) {
            pointer.position = new Vector2(400f + drag * i / 10f, 300f);
            if (i == 1) ExecuteEvents.Execute(scrollView.gameObject, pointer, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(scrollView.gameObject, pointer, ExecuteEvents.dragHandler);
            Host.Step(1f / 60f);
        }
        ExecuteEvents.Execute(scrollView.gameObject, pointer, ExecuteEvents.endDragHandler);
        Host.Step(1f / 60f);
    }

    static bool Matches(string name, string text) {
        return name != null && string.Equals(name.Replace(" ", ""), text.Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
    }

    static Menu NewMenu(string name, Transform parent) {
        GameObject menuObject = NewChild(name, parent);
        menuObject.SetActive(false);
        return menuObject.AddComponent<Menu>();
    }

    static GameEngineSnapScrollView NewScrollView(string name, Transform parent, out Transform content) {
        GameEngineSnapScrollView scrollView = NewChild(name, parent).AddComponent<GameEngineSnapScrollView>();
        content = NewChild("Content", scrollView.transform).transform;
        scrollView.content = content;
        return scrollView;
    }
}
