using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A team card in the quick-game team scroll views: the team's name, its trophies, and the
/// "watch a video to unlock" panel shown while the team is locked.
/// </summary>
public class PanelTeamNode : MonoBehaviour {
    public TeamDefinition teamDefinition;
    public GameModeDefinition gameMode;
    public SeasonDefinition season;

    public Action onWatchVideoClicked;

    public Text labelTeamName;
    public GameObject panelTrophies;
    public GameObject panelWatchVideo;
    public Button buttonWatchVideo;

    public void Awake() {
        buttonWatchVideo.onClick.AddListener(OnWatchVideoClicked);
    }

    public void Start() {
        labelTeamName.text = teamDefinition.nameTeam;
    }

    /// <summary>
    /// Shows the watch-video panel while the team still requires videos to unlock; the arguments
    /// are handed on to TeamDefinition.RequiresVideoWatchToUnlock.
    /// </summary>
    public void UpdateWatchVideo(bool a, bool b) {
        panelWatchVideo.SetActive(teamDefinition.RequiresVideoWatchToUnlock(a, b));
    }

    public void HideTrophies(bool hide) {
        panelTrophies.SetActive(!hide);
    }

    void OnWatchVideoClicked() {
        if (onWatchVideoClicked != null) {
            onWatchVideoClicked();
        }
    }
}
