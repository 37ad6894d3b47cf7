/*
 * Drives the menu and UI components through the test host and checks what they show and store. The
 * quick-game picker tests cover season and team choice, its storage and restore across a restart,
 * swiping, and team locks opened with rewarded videos. The dialog tests build plain dialog prefabs
 * by reflection and check which buttons show, when the dialog closes and how a tutor dialog pauses
 * play. The last two tests check the kit colour chooser and the thresholds of the drag propagator.
 */
using Heyzap;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static void Fresh()
    {
        TestScene.Fresh();
    }

    // The picker scene of the runner, opened from the game-mode select menu as the game does.
    static MenuGameModeQuickGame ShowPicker()
    {
        MenuGameModeQuickGame menu = MenuScene.Build();
        PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;
        // The non-party quick-game mode is chosen before the picker opens, as the game-mode select
        // menu would leave it.
        profile.selectedGameModeDefinition = profile.gameModeDefinitions.Find(x => x.gameMode == GameMode.QuickGame && !x.partyMode);
        MenuManager menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
        // The select menu is shown first, so that Back from the picker returns to it.
        menuManager.ShowMenu(menu.menuGameModeSelect);
        menuManager.ShowMenu(menu);
        Host.Step(1f / 60f);
        return menu;
    }

    static void Submit(GameObject target)
    {
        ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
        // One frame is stepped so the handler's effects have run before the test checks them.
        Host.Step(1f / 60f);
    }

    static List<string> Names(Transform nodes)
    {
        List<string> names = new List<string>();
        foreach (Transform node in nodes)
        {
            PanelTeamNode team = node.GetComponent<PanelTeamNode>();
            // Each child is expected to carry either a team node or a season preview node.
            names.Add(team != null ? team.teamDefinition.nameTeam : node.GetComponent<PanelSeasonSmallPreviewNode>().seasonDefinition.name);
        }
        return names;
    }

    [Fact]
    public void SeasonsAndTeamsArePickedSavedAndRestoredOnTheNextRun()
    {
        Fresh();
        MenuGameModeQuickGame menu = ShowPicker();

        Assert.Equal(new[] { "Seasonnationalteam", "Seasonleague" }, Names(menu.panelSeasonNodesLeft));
        Assert.Equal(8, menu.panelTeamNodesLeft.childCount);
        // Nothing saved yet: home and away default to the first two teams of the first season.
        Assert.Equal("Brightland", menu.leftTeamSelected.nameTeam);
        Assert.Equal("Coastria", menu.rightTeamSelected.nameTeam);

        menu.SelectSeasonLeft(1);
        Host.Step(1f / 60f);
        Assert.Equal("League", menu.leftSeasonSelected.seasonName);
        // Choosing season 1 (League) fills the left list with its 6 teams and selects the first.
        Assert.Equal(6, menu.panelTeamNodesLeft.childCount);
        Assert.Equal("Athletic Stonebridge", menu.leftTeamSelected.nameTeam);
        // Choosing the season that is already selected keeps it.
        menu.SelectSeasonLeft(1);
        Assert.Equal("League", menu.leftSeasonSelected.seasonName);

        // Page 3 of the right list is selected with no animation, and the selection follows the
        // page.
        menu.scrollViewTeamsRight.ScrollTo(3, false);
        Assert.Equal("Highvale", menu.rightTeamSelected.nameTeam);

        // Next stores the season names and team numbers under QuickGame_ keys.
        Submit(menu.buttonNext.gameObject);
        GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
        Assert.Equal("League", plist.getString("QuickGame_LeftSeason", null));
        Assert.Equal(9, plist.getInt("QuickGame_LeftTeam", -1));
        Assert.Equal("National Teams", plist.getString("QuickGame_RightSeason", null));
        Assert.Equal(3, plist.getInt("QuickGame_RightTeam", -1));
        // Quitting the app makes storage save.
        Host.Quit(); // the app is left: storage saves

        // After a host reset the picker has to restore both seasons, both teams, the right list's
        // page and the marked season node.
        Host.Reset();
        menu = ShowPicker();
        Assert.Equal("League", menu.leftSeasonSelected.seasonName);
        Assert.Equal("Athletic Stonebridge", menu.leftTeamSelected.nameTeam);
        Assert.Equal("Highvale", menu.rightTeamSelected.nameTeam);
        Assert.Equal(3, menu.scrollViewTeamsRight.currentPage);
        Assert.True(menu.panelSeasonNodesLeft.GetChild(1).GetComponent<PanelSeasonSmallPreviewNode>().selected);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void ASwipeOnTheTeamViewSelectsTheNextTeamAndAShortDragKeepsIt()
    {
        Fresh();
        MenuGameModeQuickGame menu = ShowPicker();

        // A drag of -200 moves to the next team, but a drag back of 30 falls short and leaves it,
        // with the list still at x = -200.
        MenuScene.Swipe(menu.scrollViewTeamsLeft, -200f);
        Assert.Equal("Coastria", menu.leftTeamSelected.nameTeam);
        MenuScene.Swipe(menu.scrollViewTeamsLeft, 30f);
        Assert.Equal("Coastria", menu.leftTeamSelected.nameTeam);
        Assert.Equal(-200f, menu.panelTeamNodesLeft.localPosition.x);
    }

    [Fact]
    public void NextIsRefusedForALockedTeamThenGoesOnAndBackReturns()
    {
        Fresh();
        MenuGameModeQuickGame menu = ShowPicker();
        PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;

        // Team 5 of season 1 on the right is locked: its watch-video panel shows and Next is off.
        menu.SelectSeasonRight(1);
        menu.scrollViewTeamsRight.ScrollTo(5, false);
        Host.Step(1f / 60f);
        PanelTeamNode locked = menu.panelTeamNodesRight.GetChild(5).GetComponent<PanelTeamNode>();
        Assert.Equal("Zenith Stars", menu.rightTeamSelected.nameTeam);
        Assert.True(locked.panelWatchVideo.activeSelf);
        Assert.False(menu.buttonNext.interactable);

        // Submitting the disabled Next keeps the picker open and sets no team.
        Submit(menu.buttonNext.gameObject);
        Assert.True(menu.gameObject.activeSelf);
        Assert.False(menu.menuGameSettings.gameObject.activeSelf);
        Assert.Null(profile.selectedTeam2);

        // Three rewarded videos watched to the end from the team's watch-video button unlock it.
        for (int i = 0; i < 3; i++)
        {
            // Each video is made available before the button is pressed and completed afterwards;
            // after the third the team is unlocked.
            HZIncentivizedAd.MakeAvailable();
            Submit(locked.buttonWatchVideo.gameObject);
            HZIncentivizedAd.Complete();
        }
        Assert.False(locked.panelWatchVideo.activeSelf);
        Assert.True(menu.buttonNext.interactable);

        Submit(menu.buttonNext.gameObject);
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(menu.menuGameSettings.gameObject.activeSelf);
        Assert.Equal("Brightland", profile.selectedTeam1.nameTeam);
        Assert.Equal("Zenith Stars", profile.selectedTeam2.nameTeam);
        // The picks are written to the profile, along with the menu to come back to after the
        // match.
        Assert.Equal("MenuGameModeQuickGame", profile.returnToMenuAfterGame);

        // Back from the settings shows the picker again with the saved picks.
        MenuManager menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
        // Showing the picker again from the settings closes the settings and keeps the saved right
        // team.
        menuManager.ShowMenu(menu);
        Assert.False(menu.menuGameSettings.gameObject.activeSelf);
        Assert.Equal("Zenith Stars", menu.rightTeamSelected.nameTeam);

        // Back on the picker opens the game-mode select menu shown in ShowPicker.
        Submit(menu.transform.Find("ButtonBack").gameObject);
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(menu.menuGameModeSelect.gameObject.activeSelf);
        Assert.Empty(Host.exceptions);
    }

    // A dialog prefab in its plainest form: one child per panel, label and image field.
    static T NewDialog<T>() where T : Menu
    {
        // The prefab is named after the dialog type under Dialogs/.
        GameObject prefab = Host.NewPrefab("Dialogs/" + typeof(T).Name);
        T dialog = prefab.AddComponent<T>();
        // Each public field of type GameObject, Text or Image gets a child named after it:
        // GameObject fields get the child itself, the others a new component of their type.
        foreach (FieldInfo field in typeof(T).GetFields())
        {
            if (field.FieldType != typeof(GameObject) && field.FieldType != typeof(Text) && field.FieldType != typeof(Image)) continue;
            GameObject child = new GameObject(field.Name);
            child.transform.SetParent(prefab.transform, false);
            field.SetValue(dialog, field.FieldType == typeof(GameObject) ? (object)child : child.AddComponent(field.FieldType));
        }
        // The test gets an instance, not the prefab, so the instance can be destroyed on close.
        return UnityEngine.Object.Instantiate(dialog);
    }

    static MenuManager NewMenuManager()
    {
        return new GameObject("MenuManager", typeof(MenuManager)).GetComponent<MenuManager>();
    }

    [Fact]
    public void DialogShowsOnlyLabelledButtonsAndPopsBeforeTheCallback()
    {
        Fresh();
        MenuManager menuManager = NewMenuManager();
        Dialog first = NewDialog<Dialog>();
        first.labelButtonRight.text = "OK";
        Dialog second = NewDialog<Dialog>();
        second.labelButtonLeft.text = "YES";
        second.labelButtonMiddle.text = "MAYBE";
        bool firstClosedInCallback = false;
        // The callback records whether the first dialog is already hidden when it runs, then opens
        // the second.
        first.onRightButton = delegate () {
            firstClosedInCallback = !first.gameObject.activeSelf;
            menuManager.ShowMenu(second);
        };

        menuManager.ShowMenu(first);
        // Only buttons with label text are shown: the first dialog has just the right one.
        Assert.False(first.panelButtonLeft.activeSelf);
        Assert.True(first.panelButtonRight.activeSelf);
        Assert.False(first.panelButtonMiddle.activeSelf);

        first.OnRightButtonClicked();
        Host.Step(1f / 60f);
        Assert.True(firstClosedInCallback);
        // One frame after the click the dialog is destroyed, so Unity's null check is true.
        Assert.True(first == null);
        Assert.True(second.panelButtonLeft.activeSelf && second.panelButtonMiddle.activeSelf);
        Assert.False(second.panelButtonRight.activeSelf);

        second.OnMiddleButtonClicked();
        Host.Step(1f / 60f);
        Assert.True(second == null);
    }

    [Fact]
    public void DialogImageAndTextStaysOpenOnAButtonThatKeepsIt()
    {
        Fresh();
        MenuManager menuManager = NewMenuManager();
        DialogImageAndText dialog = NewDialog<DialogImageAndText>();
        // The big image starts hidden.
        Assert.False(dialog.bigImage.gameObject.activeSelf);
        // With this set to false, the left button runs its callback and the dialog stays open.
        dialog.closeOnLeftButtonClicked = false;
        int left = 0, right = 0;
        dialog.onLeftButton = delegate () { left++; };
        dialog.onRightButton = delegate () { right++; };
        menuManager.ShowMenu(dialog);

        dialog.OnLeftButtonClicked();
        Host.Step(1f / 60f);
        Assert.Equal(1, left);
        Assert.True(dialog != null && dialog.gameObject.activeSelf);

        dialog.OnRightButtonClicked();
        Host.Step(1f / 60f);
        Assert.Equal(1, right);
        Assert.True(dialog == null);
    }

    [Fact]
    public void DialogTutorPausesTheMatchOnceOpen()
    {
        Fresh();
        MenuManager menuManager = NewMenuManager();
        DialogTutor tutor = NewDialog<DialogTutor>();
        tutor.labelButtonLeft.text = "CONTINUE";
        tutor.onLeftButton = delegate () { Game.SetPause(false); };
        Assert.False(Game.IsPause());

        menuManager.ShowMenu(tutor);
        Host.Step(0.1f);
        // Once shown and stepped, the tutor pauses the game, so the frame's deltaTime is 0.
        Assert.True(Game.IsPause());
        Assert.Equal(0f, Time.deltaTime);

        tutor.OnLeftButtonClicked();
        Host.Step(0.1f);
        // The button's callback ends the pause, and the dialog is destroyed.
        Assert.False(Game.IsPause());
        Assert.True(tutor == null);
    }

    [Fact]
    public void ChangeCharacterColorStepsAndSwipesThroughTheFourKits()
    {
        Fresh();
        GameObject model = new GameObject("Character");
        GameEngineAnimatedCharacter character = model.AddComponent<GameEngineAnimatedCharacter>();
        character.meshRenderer = model.AddComponent<SkinnedMeshRenderer>();
        // Materials 1, 2 and 3 are the shirt, pants and socks that the chooser recolours.
        character.meshRenderer.materials = new[] { new Material(), new Material(), new Material(), new Material() };
        GameEngineScrollIndicators dots = new GameObject("Dots").AddComponent<GameEngineScrollIndicators>();
        // Six dots, of which the chooser shows one per kit.
        for (int i = 0; i < 6; i++) new GameObject("Dot" + i).AddComponent<Image>().transform.SetParent(dots.transform, false);
        // The dots shown (one per page) and the lit one (the current page).
        Func<int> pageCount = () => { int n = 0; foreach (Transform dot in dots.transform) n += dot.gameObject.activeSelf ? 1 : 0; return n; };
        Func<int> page = () => { foreach (Transform dot in dots.transform) if (dot.GetComponent<Image>().color == dots.colorActive) return dot.GetSiblingIndex(); return -1; };

        TeamDefinition team = ScriptableObject.CreateInstance<TeamDefinition>();
        team.colShirt1 = Color.red; team.colPants1 = Color.black; team.colSocks1 = Color.white;
        team.colShirt2 = Color.blue; team.colPants2 = Color.green; team.colSocks2 = Color.yellow;

        GameObject chooser = new GameObject("ChangeCharacterColor");
        // The chooser is built inactive and only activated once its fields are set, so the code
        // run on activation sees them.
        chooser.SetActive(false);
        ChangeCharacterColor colors = chooser.AddComponent<ChangeCharacterColor>();
        colors.character = character;
        colors.scrollIndicators = dots;
        colors.teamDefinition = team;
        chooser.SetActive(true);
        Assert.Equal(4, pageCount());

        Func<Color> shirt = () => character.meshRenderer.materials[1].color;
        // Kit 1 is the team's second strip: blue, green, yellow.
        colors.NextColor();
        Assert.Equal(Color.blue, shirt());
        Assert.Equal(Color.green, character.meshRenderer.materials[2].color);
        Assert.Equal(Color.yellow, character.meshRenderer.materials[3].color);
        colors.PrevColor();
        Assert.Equal(Color.red, shirt());
        // Black pants are shown dark grey.
        Assert.Equal(new Color(0.2f, 0.2f, 0.2f), character.meshRenderer.materials[2].color);
        // Going back from kit 0 wraps to kit 3: green shirt, blue pants.
        colors.PrevColor();
        Assert.Equal(3, page());
        Assert.Equal(Color.green, shirt());
        Assert.Equal(Color.blue, character.meshRenderer.materials[2].color);

        // A swipe to the left goes on to the next kit (wrapping to the first), to the right back.
        Swipe(colors, 200, 150);
        Assert.Equal(0, colors.colorIndex);
        Swipe(colors, 150, 200);
        Swipe(colors, 150, 200);
        Assert.Equal(2, colors.colorIndex);
        // Kit 2 has a grey 0.3 shirt and red pants.
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), shirt());
        Assert.Equal(Color.red, character.meshRenderer.materials[2].color);
        // A drag of 10 pixels or less is not a swipe.
        Swipe(colors, 150, 140);
        Assert.Equal(2, page());
    }

    static void Swipe(ChangeCharacterColor colors, float fromX, float toX)
    {
        // The drag starts at fromX and ends at toX at the same height, so only the horizontal
        // distance counts.
        colors.OnDrag(new PointerEventData(null) { position = new Vector2(fromX, 300) });
        colors.OnEndDrag(new PointerEventData(null) { position = new Vector2(toX, 300) });
    }

    class DragLog : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// The order in which the propagator passed the drag events on.
        /// </summary>
        public List<string> calls = new List<string>();
        public void OnBeginDrag(PointerEventData eventData) { calls.Add("begin"); }
        public void OnDrag(PointerEventData eventData) { calls.Add("drag"); }
        public void OnEndDrag(PointerEventData eventData) { calls.Add("end"); }
    }

    [Fact]
    public void DragPropagatorForwardsOnlyPastEveryThreshold()
    {
        Fresh();
        GameObject go = new GameObject("Propagator");
        DragLog log = go.AddComponent<DragLog>();
        GameEngineOnDragPropagator propagator = go.AddComponent<GameEngineOnDragPropagator>();
        propagator.targets = new Component[] { log };
        propagator.thresholdHorizonal = 20;
        propagator.thresholdVertical = 10;
        propagator.threshold = 30;
        // Each threshold is measured from the press position (100, 100).
        PointerEventData drag = new PointerEventData(null) { pressPosition = new Vector2(100, 100) };

        // 15 across is under the horizontal 20.
        drag.position = new Vector2(115, 130);   // short horizontally
        propagator.OnBeginDrag(drag);
        propagator.OnDrag(drag);
        // 5 up is under the vertical 10.
        drag.position = new Vector2(125, 105);   // short vertically
        propagator.OnDrag(drag);
        // 21 across and 11 up pass both axes, but the distance is about 23.7, under 30.
        drag.position = new Vector2(121, 111);   // short in distance
        propagator.OnDrag(drag);
        // Nothing passed on, neither the begin made at the start nor the end.
        propagator.OnEndDrag(drag);
        Assert.Empty(log.calls);

        // 25 across and 20 up, about 32.0 away, pass all three: the held-back begin is sent before
        // the first drag.
        drag.position = new Vector2(125, 120);   // past all three: the begin is made up once
        propagator.OnDrag(drag);
        propagator.OnDrag(drag);
        propagator.OnEndDrag(drag);
        propagator.OnEndDrag(drag);
        // Only one end is passed on, although OnEndDrag was called twice.
        Assert.Equal(new[] { "begin", "drag", "drag", "end" }, log.calls);

        propagator.threshold = 0;
        propagator.thresholdVertical = 0;
        // Only the horizontal 20 is left, and 21 to the left passes it.
        drag.position = new Vector2(79, 100);    // only the horizontal threshold is left
        propagator.OnBeginDrag(drag);
        // With the press past its threshold, OnBeginDrag passes the begin on at once.
        Assert.Equal("begin", log.calls[log.calls.Count - 1]);
    }
}
