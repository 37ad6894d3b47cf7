/*
 * Adds a Hud component to the given object and fills its fields with children made by three
 * builders over SceneObjects.NewChild: NewText for labels, NewPanel for panels that start
 * inactive, and NewButton for an Image plus Button whose click calls a Hud or DialogTutor handler,
 * with a child "Label" text. Build wires the Hud first, then checks for a MenuManager, then builds
 * the tutor dialog prefab at DialogTutorPath.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneObjects;

/// <summary>
/// Builds the match's Hud in its plainest form: the Hud component on the "Hud" object, its views
/// (pause menu, shoot-out board, stats, skill-game result, replay label, warning text; all hidden
/// at first), the "MenuManager" object when the scene has none, and the tutor dialog prefab.
/// </summary>
public static class HudScene
{
    /// <summary>
    /// Path passed to Host.NewPrefab when the tutor dialog prefab is built.
    /// </summary>
    public const string DialogTutorPath = "Dialogs/DialogTutor";

    public static Hud Build(GameObject hud)
    {
        Hud h = hud.AddComponent<Hud>();
        Transform t = hud.transform;

        h.warningText = NewText(t, "WarningText", string.Empty);
        // NewText leaves its label active, so the warning text is hidden here by hand; panels are
        // hidden by NewPanel instead.
        h.warningText.gameObject.SetActive(false);

        h.pauseMenu = NewPanel(t, "PauseMenu");
        NewText(h.pauseMenu.transform, "LabelPause", "PAUSE");
        NewButton(h.pauseMenu.transform, "ButtonResume", "RESUME", h.OnResumeClicked);

        h.penaltyBoard = NewPanel(t, "PenaltyBoard");
        h.labelPenaltyTeam1 = NewText(h.penaltyBoard.transform, "LabelPenaltyTeam1", string.Empty);
        h.labelPenaltyTeam2 = NewText(h.penaltyBoard.transform, "LabelPenaltyTeam2", string.Empty);

        h.statsMenu = NewPanel(t, "StatsMenu");
        Transform s = h.statsMenu.transform;
        h.labelStatsResult = NewText(s, "LabelResult", string.Empty);
        h.labelStatsScore = NewText(s, "LabelScore", string.Empty);
        h.labelStatsPossession = NewText(s, "LabelPossession", string.Empty);
        h.labelStatsShots = NewText(s, "LabelShots", string.Empty);
        h.labelStatsPasses = NewText(s, "LabelPasses", string.Empty);
        h.labelStatsPassesCompleted = NewText(s, "LabelPassesCompleted", string.Empty);
        h.labelStatsCorners = NewText(s, "LabelCorners", string.Empty);
        h.labelStatsPenalties = NewText(s, "LabelPenalties", string.Empty);
        NewButton(s, "ButtonContinue", "CONTINUE", h.OnContinueClicked);

        h.skillgameMenu = NewPanel(t, "SkillgameMenu");
        h.labelSkillgameTime = NewText(h.skillgameMenu.transform, "LabelTime", string.Empty);
        // Same handler as the stats menu's Continue button; both buttons are named ButtonContinue,
        // so a lookup by name has to go through their panel.
        NewButton(h.skillgameMenu.transform, "ButtonContinue", "CONTINUE", h.OnContinueClicked);

        // The Hud stores the label's GameObject rather than the Text, so the replay label is shown
        // and hidden with SetActive.
        h.replayLabel = NewText(t, "LabelReplay", "REPLAY").gameObject;
        h.replayLabel.SetActive(false);

        // GameObject.Find returns only active objects, so an inactive MenuManager does not count
        // here and a new one would be added.
        if (GameObject.Find("MenuManager") == null)
        {
            new GameObject("MenuManager").AddComponent<MenuManager>();
        }

        h.dialogTutorPrefab = DialogTutorPrefab();
        return h;
    }

    /// <summary>
    /// The tutor dialog as a prefab asset: header, title and text labels and three button panels,
    /// each with an Image, a Button and a label. Dialog shows only the buttons that get a label.
    /// </summary>
    static DialogTutor DialogTutorPrefab()
    {
        GameObject prefab = Host.NewPrefab(DialogTutorPath);
        DialogTutor dialog = prefab.AddComponent<DialogTutor>();
        Transform t = prefab.transform;
        dialog.labelHeader = NewText(t, "LabelHeader", string.Empty);
        dialog.labelTitle = NewText(t, "LabelTitle", string.Empty);
        dialog.labelText = NewText(t, "LabelText", string.Empty);
        // The dialog keeps each button's GameObject, and the Image and label lookups below rely on
        // NewButton putting the Image on that object and the Text under it.
        dialog.panelButtonLeft = NewButton(t, "PanelButtonLeft", string.Empty, dialog.OnLeftButtonClicked).gameObject;
        dialog.panelButtonRight = NewButton(t, "PanelButtonRight", string.Empty, dialog.OnRightButtonClicked).gameObject;
        dialog.panelButtonMiddle = NewButton(t, "PanelButtonMiddle", string.Empty, dialog.OnMiddleButtonClicked).gameObject;
        dialog.buttonImageLeft = dialog.panelButtonLeft.GetComponent<Image>();
        dialog.buttonImageRight = dialog.panelButtonRight.GetComponent<Image>();
        dialog.buttonImageMiddle = dialog.panelButtonMiddle.GetComponent<Image>();
        // includeInactive is true so the label is found even while the panel is hidden; NewButton
        // adds exactly one Text under each button, the "Label" child.
        dialog.labelButtonLeft = dialog.panelButtonLeft.GetComponentInChildren<Text>(true);
        dialog.labelButtonRight = dialog.panelButtonRight.GetComponentInChildren<Text>(true);
        dialog.labelButtonMiddle = dialog.panelButtonMiddle.GetComponentInChildren<Text>(true);
        return dialog;
    }

    static GameObject NewPanel(Transform parent, string name)
    {
        GameObject panel = NewChild(name, parent);
        // Only the panel is deactivated; its children stay active and appear as soon as the panel
        // is shown.
        panel.SetActive(false);
        return panel;
    }

    static Text NewText(Transform parent, string name, string text)
    {
        Text label = NewChild(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button NewButton(Transform parent, string name, string label, UnityAction onClick)
    {
        GameObject go = NewChild(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        // Each button gets exactly one click handler, the one passed in; no other listeners are
        // added here.
        button.onClick.AddPersistentListener(onClick);
        NewText(go.transform, "Label", label);
        return button;
    }
}
