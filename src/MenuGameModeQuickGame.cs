/*
 * Runs the two-sided team picker for quick games and party mode, where each side first picks a
 * season and then a team from that season. OnMenuShow restores saved season names and builds a
 * season node list for each side, with the national-team season placed first. SelectSeason and
 * BuildTeamNodes then fill each side's team scroll view, and the view is scrolled to any saved
 * team. Page changes in the team views set leftTeamSelected and rightTeamSelected, and
 * VerifySelection then updates the Next button. Rewarded-video completions and the Next and Back
 * handlers update this same state, and the two menu-switch handlers save it under keys prefixed
 * with storageKey.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuGameModeQuickGame : Menu {
    public Menu menuGameModeSelect;

    private MenuManager menuManager;

    public Transform panelSeasonNodesLeft;
    public Transform panelSeasonNodesRight;
    public GameEngineSnapScrollView scrollViewSeasonsLeft;
    public GameEngineSnapScrollView scrollViewSeasonsRight;

    public GameEngineSnapScrollView scrollViewTeamsLeft;
    public GameEngineSnapScrollView scrollViewTeamsRight;

    public Transform panelTeamNodesLeft;
    public Transform panelTeamNodesRight;

    public PanelSeasonSmallPreviewNode prefabPanelSeasonNode;
    public PanelTeamNode prefabPanelTeamNode;

    public TeamDefinition leftTeamSelected;
    public TeamDefinition rightTeamSelected;

    public SeasonDefinition leftSeasonSelected;
    public SeasonDefinition rightSeasonSelected;

    public Button buttonNext;
    public Transform teamSelectBackgroundLeft;
    public Transform teamSelectBackgroundRight;

    public Text labelQuickGame;

    public Menu menuGameSettings;

    /// <summary>
    /// OnMenuShow overwrites this with "PartyMode" or "QuickGame" on every show, so an inspector
    /// value has no effect; saved keys look like "QuickGame_LeftSeason".
    /// </summary>
    public String storageKey;

    public override void Awake() {
        base.Awake();

        // Looked up by object name, so the scene needs a GameObject called "MenuManager" with a
        // MenuManager component, or later ShowMenu calls fail.
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();

        // Subscribed once in Awake rather than in OnMenuShow, so showing the menu repeatedly does
        // not stack duplicate handlers.
        scrollViewTeamsLeft.onPageChange   += OnLeftTeamChanged;
        scrollViewTeamsRight.onPageChange  += OnRightTeamChanged;
    }

    public override void OnMenuShow() {
        // Separate key prefixes let party mode and quick game remember their own season and team
        // choices.
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.partyMode) {
            labelQuickGame.text = "PARTY MODE";
            storageKey = "PartyMode";
        } else {
            labelQuickGame.text = "QUICK GAME";
            storageKey = "QuickGame";
        }
        teamSelectBackgroundLeft.gameObject.SetActive(true);
        teamSelectBackgroundRight.gameObject.SetActive(true);

        // Teams are cleared here and set again either by the team views' page-change handlers or
        // by the stored team ids read further down.
        leftTeamSelected = null;
        rightTeamSelected = null;

        // Restore saved season selections for both sides
        leftSeasonSelected  = GameEngineSingleton<PlayerProfile>.Instance.GetSeasonByName(GameEngineSingleton<GameEngineStorage>.Instance.plist.getString(storageKey + "_LeftSeason", null));
        // A missing key yields the null default; whenever the looked-up season is null, the first
        // eligible season in the loop below becomes the selection.
        rightSeasonSelected = GameEngineSingleton<PlayerProfile>.Instance.GetSeasonByName(GameEngineSingleton<GameEngineStorage>.Instance.plist.getString(storageKey + "_RightSeason", null));

        // Cleanup
        GameEngineMisc.DestroyChildGameObjects(panelSeasonNodesLeft, true, true);
        // Both panels are emptied first so repeated shows do not append duplicate season nodes.
        GameEngineMisc.DestroyChildGameObjects(panelSeasonNodesRight, true, true);

        // Build season selection cellls
        List<SeasonDefinition> source = GameEngineSingleton<PlayerProfile>.Instance.seasonDefinitions;
        // Sorts the profile's own list in place by seasonName, so the shared list keeps this order
        // after the menu closes.
        source.Sort((x, y) => string.Compare(x.seasonName, y.seasonName));

        // The national-team season is found by its object name, not its seasonName; if several
        // match, the last one wins.
        SeasonDefinition nationalTeam = null;
        foreach (SeasonDefinition seasonDefinition in source) {
            if (seasonDefinition.name == "Seasonnationalteam") {
                nationalTeam = seasonDefinition;
            }
        }

        if (nationalTeam != null) {
            // Moves that season to the front, e.g. [A, B, N] becomes [N, A, B]; this also changes
            // the shared profile list.
            source.Remove(nationalTeam);
            source.Insert(0, nationalTeam);
        }


        PanelSeasonSmallPreviewNode leftSeasonNodeSelected  = null;
        PanelSeasonSmallPreviewNode rightSeasonNodeSelected = null;

        foreach (SeasonDefinition seasonDefinition in source) {
            // Ineligible seasons get no node on either side and can never be selected here.
            if (!seasonDefinition.isQuickGameEligible) {
                continue;
            }

            PanelSeasonSmallPreviewNode seasonNodeLeft = UnityEngine.Object.Instantiate<GameObject>(prefabPanelSeasonNode.gameObject).GetComponent<PanelSeasonSmallPreviewNode>();
            seasonNodeLeft.seasonDefinition = seasonDefinition;
            seasonNodeLeft.transform.SetParent(panelSeasonNodesLeft, false);

            // seasonNodeLeft is declared inside the loop, so each listener captures its own node.
            seasonNodeLeft.button.onClick.AddListener(delegate() { OnLeftSeasonSelected(seasonNodeLeft); });

            // Select left node
            if (seasonDefinition == leftSeasonSelected || leftSeasonSelected == null) {
                // If no season was restored, the first eligible season is taken and later ones
                // match only by equality; a restored season that is not eligible never matches, so
                // no node is selected and no team nodes are built for that side.
                leftSeasonSelected = seasonDefinition;
                leftSeasonNodeSelected = seasonNodeLeft;
            }

            PanelSeasonSmallPreviewNode seasonNodeRight = UnityEngine.Object.Instantiate<GameObject>(prefabPanelSeasonNode.gameObject).GetComponent<PanelSeasonSmallPreviewNode>();
            seasonNodeRight.seasonDefinition = seasonDefinition;
            seasonNodeRight.transform.SetParent(panelSeasonNodesRight, false);

            seasonNodeRight.button.onClick.AddListener(delegate() { OnRightSeasonSelected(seasonNodeRight); });

            // Select right node
            if (seasonDefinition == rightSeasonSelected || rightSeasonSelected == null) {
                rightSeasonSelected = seasonDefinition;
                rightSeasonNodeSelected = seasonNodeRight;
            }
        }

        // Season node selections will poulate the team definition scroll views
        SelectSeason(scrollViewTeamsLeft, panelSeasonNodesLeft, panelTeamNodesLeft, leftSeasonNodeSelected);
        // SelectSeason highlights the node and rebuilds the team nodes; a null node leaves that
        // side's team panel empty.
        SelectSeason(scrollViewTeamsRight, panelSeasonNodesRight, panelTeamNodesRight, rightSeasonNodeSelected);

        // Default scroll views to home and away teams - saved teams are chosen below
        scrollViewTeamsLeft.ScrollTo(0, false);
        scrollViewTeamsRight.ScrollTo(1, false);


        // Visual update of season selections
        scrollViewSeasonsLeft.RebuildContent ();
        // Skipped when no node matched, leaving the season view at its rebuilt position.
        if (leftSeasonNodeSelected != null) {
            scrollViewSeasonsLeft.ScrollToNode(leftSeasonNodeSelected.transform, false);
        }

        scrollViewSeasonsRight.RebuildContent ();
        if (rightSeasonNodeSelected != null) {
            scrollViewSeasonsRight.ScrollToNode(rightSeasonNodeSelected.transform, false);
        }

        // Team ids are stored as ints, with -1 meaning none; SaveSelection writes
        // TeamDefinition.no under these keys.
        TeamDefinition leftTeamStored  = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(storageKey + "_LeftTeam", -1));
        TeamDefinition rightTeamStored = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(storageKey + "_RightTeam", -1));

        // A stored team overrides whatever the default scroll positions selected; without one,
        // that selection stays as it is.
        if (leftTeamStored != null) {
            leftTeamSelected = leftTeamStored;
        }

        if (rightTeamStored != null) {
            rightTeamSelected = rightTeamStored;
        }

        // Center PanelTeamNode using snap to scroll view
        int index = 0;
        // Nodes are matched by nameTeam, and the index counts children in panel order, which is
        // the sorted team order from BuildTeamNodes. If the stored team is not in this season, the
        // view stays on its default page while leftTeamSelected still holds the stored team.
        if (leftTeamSelected != null) {
            foreach(Transform transform in panelTeamNodesLeft) {
                if (transform.GetComponent<PanelTeamNode>().teamDefinition.nameTeam == leftTeamSelected.nameTeam) {
                    scrollViewTeamsLeft.ScrollTo(index, false);
                    break;
                }
                index++;
            }
        }

        if (rightTeamSelected != null) {
            // Reset because index is shared with the left loop and may already be advanced.
            index = 0;
            foreach(Transform transform in panelTeamNodesRight) {
                if (transform.GetComponent<PanelTeamNode>().teamDefinition.nameTeam == rightTeamSelected.nameTeam) {
                    scrollViewTeamsRight.ScrollTo(index, false);
                    break;
                }
                index++;
            }
        }

        // Bring PlayOn / Next button eventually
        VerifySelection();
    }

    /// <summary>
    /// Next is enabled only when both sides have a team and neither is still locked behind a video;
    /// e.g. a chosen left team and a locked right team keep it disabled until the right video
    /// completes.
    /// </summary>
    private void VerifySelection() {
        if (leftTeamSelected == null || rightTeamSelected == null || leftTeamSelected.RequiresVideoWatchToUnlock(false, true) || rightTeamSelected.RequiresVideoWatchToUnlock(false, true)) {
            buttonNext.interactable = false;
        } else {
            buttonNext.interactable = true;
        }
    }

    /// <summary>
    /// Sorts the season's team list in place by nameTeam and creates one node per team. Each node
    /// gets the current game mode and the watch-video callback for its side; a null seasonNode just
    /// empties the panel.
    /// </summary>
    public void BuildTeamNodes(GameEngineSnapScrollView scrollView, Transform panelTeamNodes, PanelSeasonSmallPreviewNode seasonNode) {
        // Cleanup
        GameEngineMisc.DestroyChildGameObjects(panelTeamNodes, true, true);

        // Build nodes
        if (seasonNode != null) {
            List<TeamDefinition> teams = seasonNode.seasonDefinition.teams;
            teams.Sort((x, y) => string.Compare(x.nameTeam, y.nameTeam));

            foreach (TeamDefinition teamDefinition in teams) {
                PanelTeamNode teamNode = UnityEngine.Object.Instantiate<GameObject>(prefabPanelTeamNode.gameObject).GetComponent<PanelTeamNode>();
                teamNode.gameMode = GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition;
                                teamNode.season = null;
                                teamNode.teamDefinition = teamDefinition;
                teamNode.transform.SetParent(panelTeamNodes, false);

                // The side is told apart by comparing panel references; only right-side nodes hide
                // trophies.
                if(panelTeamNodesLeft == panelTeamNodes) {
                                        teamNode.onWatchVideoClicked = this.OnWatchVideoClickedLeft;
                                        teamNode.UpdateWatchVideo(false, true);
                } else {
                                        teamNode.onWatchVideoClicked = this.OnWatchVideoClickedRight;
                                        teamNode.UpdateWatchVideo(false, true);
                                        teamNode.HideTrophies(true);
                                }
            }
        }

        // Called even for a null season, so the scroll view reflects the emptied panel.
        scrollView.RebuildContent();
    }

    public override void OnMenuOpened() {
        base.OnMenuOpened();
        // Input focus goes to Next only when it can be used.
        if (buttonNext.interactable) {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
        }
    }

    /// <summary>
    /// Matches by nameShort and refreshes the first matching node in each panel, so a team shown on
    /// both sides is updated on both after a video.
    /// </summary>
    public void UpdateWatchVideo(TeamDefinition teamDefinition) {

        foreach(Transform transform in panelTeamNodesLeft) {
            if (transform.GetComponent<PanelTeamNode>().teamDefinition.nameShort == teamDefinition.nameShort) {
                transform.GetComponent<PanelTeamNode>().UpdateWatchVideo(false, true);
                break;
            }
        }

        foreach(Transform transform in panelTeamNodesRight) {
            if (transform.GetComponent<PanelTeamNode>().teamDefinition.nameShort == teamDefinition.nameShort) {
                transform.GetComponent<PanelTeamNode>().UpdateWatchVideo(false, true);
                break;
            }
        }

    }

    /// <summary>
    /// Reads leftTeamSelected when the video completes, not when it was requested, and credits the
    /// watched video to that team.
    /// </summary>
    public void OnRewardedInterstitialCompleteLeft() {
        if (leftTeamSelected == null) {
            return;
        }

        leftTeamSelected.IncWatchedVideos();
        UpdateWatchVideo(leftTeamSelected);
        VerifySelection();
    }

    public void OnRewardedInterstitialCompleteRight() {
        if (rightTeamSelected == null) {
            return;
        }

        rightTeamSelected.IncWatchedVideos();
        UpdateWatchVideo(rightTeamSelected);
        VerifySelection();
    }

    public void OnWatchVideoClickedLeft() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        // The completion callback both unlocks progress and re-runs VerifySelection.
        GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(OnRewardedInterstitialCompleteLeft);
    }

    public void OnWatchVideoClickedRight() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(OnRewardedInterstitialCompleteRight);
    }

    /// <summary>
    /// Clears the highlight on every season node before marking the chosen one, so only one stays
    /// highlighted per side.
    /// </summary>
    public void SelectSeason(GameEngineSnapScrollView scrollView, Transform panelSeasonNodes, Transform panelTeamNodes, PanelSeasonSmallPreviewNode seasonNode) {

        // Select season visually
        foreach(Transform transform in panelSeasonNodes) {
            transform.GetComponent<PanelSeasonSmallPreviewNode>().selected = false;
        }

        if (seasonNode != null) {
            seasonNode.selected = true;
        }

        // Build team nodes for seleted season
        this.BuildTeamNodes(scrollView, panelTeamNodes, seasonNode);
    }

    /// <summary>
    /// The team is cleared after the rebuild and the view returned to the first team; a new team is
    /// set only through OnLeftTeamChanged.
    /// </summary>
    public void OnLeftSeasonSelected(PanelSeasonSmallPreviewNode seasonNode) {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        leftSeasonSelected = seasonNode.seasonDefinition;
        this.SelectSeason(scrollViewTeamsLeft, panelSeasonNodesLeft, panelTeamNodesLeft, seasonNode);
        leftTeamSelected = null;
        scrollViewTeamsLeft.ScrollTo(0, false);
    }

    public void OnRightSeasonSelected(PanelSeasonSmallPreviewNode seasonNode) {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        rightSeasonSelected = seasonNode.seasonDefinition;
        this.SelectSeason(scrollViewTeamsRight, panelSeasonNodesRight, panelTeamNodesRight, seasonNode);
        rightTeamSelected = null;
        scrollViewTeamsRight.ScrollTo(0, false);
    }

    /// <summary>
    /// Page-change handler from Awake; a null transform means no team is under the snap, so the
    /// selection is cleared and the placeholder background shown. index is not used.
    /// </summary>
    public void OnLeftTeamChanged(int index, Transform transform) {
        if (transform == null) {
            leftTeamSelected = null;
            teamSelectBackgroundLeft.gameObject.SetActive(true);
        } else {
            PanelTeamNode teamNode = transform.GetComponent<PanelTeamNode>();
            leftTeamSelected = teamNode.teamDefinition;
            teamSelectBackgroundLeft.gameObject.SetActive(false);
        }
        VerifySelection();
    }
    public void OnRightTeamChanged(int index, Transform transform) {
        if (transform == null) {
            rightTeamSelected = null;
            teamSelectBackgroundRight.gameObject.SetActive(true);
        } else {
            PanelTeamNode teamNode = transform.GetComponent<PanelTeamNode>();
            rightTeamSelected = teamNode.teamDefinition;
            teamSelectBackgroundRight.gameObject.SetActive(false);
        }
        VerifySelection();
    }

    /// <summary>
    /// Copies both teams into the profile and records this menu's name as the return target before
    /// saving and moving to the settings menu.
    /// </summary>
    public void OnNextClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 = leftTeamSelected;
        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 = rightTeamSelected;
        GameEngineSingleton<PlayerProfile>.Instance.demo = false;
        GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = this.name;
        GameEngineSingleton<PlayerProfile>.Instance.homeMatch = true;
        SaveSelection();
        menuManager.ShowMenu(menuGameSettings);
    }

    /// <summary>
    /// Selections are saved even when backing out, so they come back on the next show.
    /// </summary>
    public void OnBackClicked() {
        SaveSelection();
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuManager.ShowMenu(menuGameModeSelect);
    }

    /// <summary>
    /// Only plays the click sound.
    /// </summary>
    public void OnOptionsClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
    }

    /// <summary>
    /// Empty season names and -1 team ids stand for no selection; these match the defaults
    /// OnMenuShow reads when restoring.
    /// </summary>
    public void SaveSelection() {
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setString(this.storageKey + "_LeftSeason",  (leftSeasonSelected  == null) ? string.Empty : leftSeasonSelected.seasonName);
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setString(this.storageKey + "_RightSeason", (rightSeasonSelected == null) ? string.Empty : rightSeasonSelected.seasonName);

		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(this.storageKey + "_LeftTeam",  (leftTeamSelected  == null) ? -1 : leftTeamSelected.no);
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(this.storageKey + "_RightTeam", (rightTeamSelected == null) ? -1 : rightTeamSelected.no);
    }

    /// <summary>
    /// delta moves the selection by that many nodes, e.g. -1 or +1.
    /// </summary>
    public void SelectSeasonLeft(int delta) {
        this.SelectDeltaSeason(delta, leftSeasonSelected, panelSeasonNodesLeft, scrollViewSeasonsLeft);
    }

    public void SelectSeasonRight(int delta) {
        this.SelectDeltaSeason(delta, rightSeasonSelected, panelSeasonNodesRight, scrollViewSeasonsRight);
    }

    /// <summary>
    /// Finds the node for seasonSelected by object name and moves by delta through sibling order.
    /// E.g. index 2 of 5 with delta +1 goes to index 3, while index 4 with +1 gives 5, which is out
    /// of range, so nothing happens. The passed season is not updated here; the new choice comes
    /// from the node's button handler.
    /// </summary>
    public void SelectDeltaSeason(int delta, SeasonDefinition seasonSelected, Transform panelSeasonNodes, GameEngineSnapScrollView scrollView) {
        Transform transformSeasonSelected = null;

        if (seasonSelected != null) {
            foreach(Transform transform in panelSeasonNodes) {
                if (transform.GetComponent<PanelSeasonSmallPreviewNode>().seasonDefinition.name == seasonSelected.name) {
                    transformSeasonSelected = transform;
                    break;
                }
            }
        }

        // Nothing happens when no season is selected or its node is not in the panel.
        if (transformSeasonSelected == null) {
            return;
        }

        int indexSelected = transformSeasonSelected.GetSiblingIndex();
        int indexNext = indexSelected + delta;

        if (indexNext >= panelSeasonNodes.childCount || indexNext < 0) {
            return;
        }

        Transform transformNext = panelSeasonNodes.GetChild(indexNext);

        if ( transformNext != null ) {
            // A submit event on a Unity Button runs its onClick, which reaches the per-side season
            // handler set in OnMenuShow; without a Button on the child's root object, the view
            // only scrolls.
            Button button = transformNext.GetComponent<Button>();
            if (button != null) {
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(button.gameObject, pointerEventData, ExecuteEvents.submitHandler);
            }
            scrollView.EnsureVisible(transformNext, false, false);
        }
    }

    /// <summary>
    /// Any view other than scrollViewTeamsLeft is treated as the right side. The selected team's
    /// node is found by nameShort, and if its watch-video panel is showing, a submit event is sent
    /// to that node's watch-video button.
    /// </summary>
    public void FocusChild(GameEngineSnapScrollView scrollView) {
        PanelTeamNode teamNode = null;
        Transform transformPanelTeamNodes = null;
        TeamDefinition teamDefinition = null;

        if (scrollView == scrollViewTeamsLeft) {
            teamDefinition = leftTeamSelected;
            transformPanelTeamNodes = panelTeamNodesLeft;
        } else {
            teamDefinition = rightTeamSelected;
            transformPanelTeamNodes = panelTeamNodesRight;
        }

        foreach(Transform transform in transformPanelTeamNodes) {
            if (transform.GetComponent<PanelTeamNode>().teamDefinition.nameShort == teamDefinition.nameShort) {
                teamNode = transform.GetComponent<PanelTeamNode>();
                break;
            }
        }

        // Trigger the watch video button to bring up the rewarded video
        if (teamNode != null && teamNode.panelWatchVideo.gameObject.activeSelf) {
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(teamNode.buttonWatchVideo.gameObject, pointerEventData, ExecuteEvents.submitHandler);
        }
    }
}
