using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// In-match UI on the "Hud" object: tutor and info dialogs, pause menu, shoot-out board, stats
/// after the game, skill-game result, the warning text, and the instant replay after a goal.
/// Every text it shows is also written to the log.
/// </summary>
public class Hud : MonoBehaviour {

	public enum TutorInfo {
		welcome,
		info1,
		info2,
		info3,
		easyGame,
	}

	public Game game;

	[Header("Dialogs")]
	public DialogTutor dialogTutorPrefab;

	[Header("Pause Menu")]
	public GameObject pauseMenu;

	[Header("Shoot-out Board")]
	public GameObject penaltyBoard;
	public Text labelPenaltyTeam1;
	public Text labelPenaltyTeam2;

	[Header("Stats")]
	public GameObject statsMenu;
	public Text labelStatsResult;
	public Text labelStatsScore;
	public Text labelStatsPossession;
	public Text labelStatsShots;
	public Text labelStatsPasses;
	public Text labelStatsPassesCompleted;
	public Text labelStatsCorners;
	public Text labelStatsPenalties;

	[Header("Skill Game")]
	public GameObject skillgameMenu;
	public Text labelSkillgameTime;

	[Header("Replay")]
	public GameObject replayLabel;
	/// <summary>Seconds after a goal before its replay starts.</summary>
	public float replayDelay = 2.0f;

	/// <summary>Scene loaded after the game when the menu to return to is not in this scene.</summary>
	public string menuSceneName = "Menu";

	public Text warningText;

	// Title and text of each tutor page, indexed by TutorInfo.
	static readonly string[] tutorTitles = {
		"WELCOME",
		"MOVE",
		"PASS AND SHOOT",
		"DEFEND",
		"EASY GAME",
	};
	static readonly string[] tutorTexts = {
		"Welcome to the tutorial!\nLearn to move, pass, shoot and defend.",
		"Move your player with the stick.\nThe arrow marks the player you control.",
		"Tap button 1 to pass to a team mate.\nPress button 2 to shoot; hold it longer for a harder shot.",
		"The other team has the ball!\nRun at the ball carrier and press button 2 to slide in.",
		"You play on easy.\nChoose a higher level in the settings when you are ready.",
	};

	private MenuManager menuManager;
	private List<char>[] penaltyMarks = { null, new List<char>(), new List<char>() };
	private bool replayDone;
	private string lastWarning;

	void Start() {
		if (game == null) {
			game = FindObjectOfType<Game>();
		}
	}

	void Update() {
		if (game == null) return;

		// Game writes the warning text itself; it is logged here when it changes.
		if (warningText != null) {
			if (!warningText.gameObject.activeSelf) {
				lastWarning = null;
			} else if (warningText.text != lastWarning) {
				lastWarning = warningText.text;
				Debug.Log("[Hud] Warning: " + lastWarning);
			}
		}

		// Replay after a goal, before the next kick-off resets the recorder.
		if (game.goal == 0) {
			replayDone = false;
		} else if (!replayDone && game.shootout == 0 && game.end == 0 && game.timer > replayDelay
			&& GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.recordingSupported
			&& Game.recorder.frameCount > 0) {
			replayDone = true;
			ShowReplay();
		}
	}

	/// <summary>
	/// Plays the recorded frames; Game.OnPlayback saves the live state before and restores it after.
	/// </summary>
	public void ShowReplay() {
		StartCoroutine(Replay());
	}

	IEnumerator Replay() {
		Recorder recorder = Game.recorder;
		Debug.Log("[Hud] Replay: " + recorder.frameCount + " frames, " + recorder.recordedSeconds.ToString("0.0") + " s, match clock "
			+ ClockText(recorder.GetFrameTime(0)) + " to " + ClockText(recorder.GetFrameTime(recorder.frameCount - 1)));
		if (replayLabel != null) replayLabel.SetActive(true);
		game.OnPlayback(true);
		recorder.StartPlayback();
		while (recorder.isPlaying) {
			yield return null;
		}
		game.OnPlayback(false);
		if (replayLabel != null) replayLabel.SetActive(false);
		Debug.Log("[Hud] Replay end, back to live play");
	}

	/// <summary>
	/// The match clock (Game.time counts 60 units a game second) as minutes:seconds.
	/// </summary>
	private string ClockText(float time) {
		return ((int)(time / 3600.0f)).ToString("00") + ":" + ((int)(time % 3600.0f / 60.0f)).ToString("00");
	}

	private MenuManager GetMenuManager() {
		if (menuManager == null) {
			menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		}
		return menuManager;
	}

	public void ShowTutor(TutorInfo info) {
		ShowTutorDialog(tutorTitles[(int)info], tutorTexts[(int)info], true);
	}

	/// <summary>
	/// Opens a DialogTutor with an OK button; the dialog pauses the match when it has opened and OK
	/// resumes it. With tutorial set, the header reads "TUTORIAL".
	/// </summary>
	public void ShowTutorDialog(string title, string text, bool tutorial) {
		DialogTutor dialog = Instantiate(dialogTutorPrefab, transform);
		dialog.labelHeader.text = tutorial ? "TUTORIAL" : string.Empty;
		dialog.labelTitle.text = title;
		dialog.labelText.text = text;
		dialog.labelButtonLeft.text = "OK";
		dialog.onLeftButton = OnTutorDialogOk;
		GetMenuManager().ShowMenu(dialog);
		Debug.Log("[Hud] Tutor: " + title + " - " + text.Replace("\n", " ") + (Game.IsPause() ? " (match paused)" : string.Empty));
	}

	private void OnTutorDialogOk() {
		Game.SetPause(false);
		Debug.Log("[Hud] Tutor: OK, match resumed");
	}

	/// <summary>
	/// Shows the pause menu and pauses the match, or hides it and resumes.
	/// </summary>
	public void ShowPauseMenu(bool show) {
		pauseMenu.SetActive(show);
		Game.SetPause(show);
		Debug.Log(show ? "[Hud] Pause menu: RESUME" : "[Hud] Pause menu closed");
	}

	public void OnResumeClicked() {
		ShowPauseMenu(false);
	}

	/// <summary>
	/// Shows or hides the shoot-out board; showing it starts an empty board.
	/// </summary>
	public void ShowPenaltyScore(bool show) {
		penaltyBoard.SetActive(show);
		if (show) {
			penaltyMarks[1].Clear();
			penaltyMarks[2].Clear();
			UpdatePenaltyBoard();
			Debug.Log("[Hud] Penalty shoot-out");
		}
	}

	/// <summary>
	/// Marks kick number kick (0-based, per team) of team 1 or 2: O scored, X missed.
	/// </summary>
	public void SetPenaltyResult(int team, bool scored, int kick) {
		List<char> marks = penaltyMarks[team];
		while (marks.Count <= kick) {
			marks.Add('-');
		}
		marks[kick] = scored ? 'O' : 'X';
		UpdatePenaltyBoard();
		Debug.Log("[Hud] Penalty " + TeamName(team) + " kick " + (kick + 1) + ": " + (scored ? "goal" : "missed")
			+ " | " + labelPenaltyTeam1.text + " | " + labelPenaltyTeam2.text);
	}

	private void UpdatePenaltyBoard() {
		labelPenaltyTeam1.text = TeamName(1) + " " + PenaltyMarks(1);
		labelPenaltyTeam2.text = TeamName(2) + " " + PenaltyMarks(2);
	}

	/// <summary>
	/// The marks of one team, with open kicks shown as '-' up to the five regular kicks.
	/// </summary>
	private string PenaltyMarks(int team) {
		List<char> marks = penaltyMarks[team];
		string text = string.Empty;
		for (int i = 0; i < Mathf.Max(5, marks.Count); i++) {
			text += (i > 0 ? " " : string.Empty) + (i < marks.Count ? marks[i] : '-');
		}
		return text;
	}

	private string TeamName(int team) {
		PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
		TeamDefinition teamDefinition = team == 1 ? pp.selectedTeam1 : pp.selectedTeam2;
		return teamDefinition != null ? teamDefinition.nameTeam : "Team" + team;
	}

	/// <summary>
	/// The stats screen after the final whistle, from Game's stat arrays (index 1 = Team1,
	/// 2 = Team2) and Game.won; the app is then at the "GameOver" location.
	/// </summary>
	public void ShowStatsAfterGame() {
		float allBall = game.stat_ball[1] + game.stat_ball[2];
		// Possession share in percent, rounded; an even share when nobody had the ball.
		int ball1 = allBall > 0 ? (int)(game.stat_ball[1] / allBall * 100.0f + 0.5f) : 50;

		if (game.won == Game.Team.Team1) {
			labelStatsResult.text = TeamName(1) + " wins";
		} else if (game.won == Game.Team.Team2) {
			labelStatsResult.text = TeamName(2) + " wins";
		} else {
			labelStatsResult.text = "Draw";
		}
		labelStatsScore.text = TeamName(1) + " " + game.stat_score[1] + " : " + game.stat_score[2] + " " + TeamName(2);
		labelStatsPossession.text = "Possession " + ball1 + "% : " + (100 - ball1) + "%";
		labelStatsShots.text = StatLine("Shots", game.stat_shots);
		labelStatsPasses.text = StatLine("Passes", game.stat_passes);
		labelStatsPassesCompleted.text = StatLine("Passes completed", game.stat_passok);
		labelStatsCorners.text = StatLine("Corners", game.stat_corner);
		labelStatsPenalties.text = StatLine("Penalties", game.stat_penalty);
		statsMenu.SetActive(true);
		GameEngineSingleton<GameEngine>.Instance.location = "GameOver";

		Debug.Log("[Hud] Stats: " + labelStatsResult.text);
		Debug.Log("[Hud] Stats: " + labelStatsScore.text);
		Debug.Log("[Hud] Stats: " + labelStatsPossession.text);
		Debug.Log("[Hud] Stats: " + labelStatsShots.text);
		Debug.Log("[Hud] Stats: " + labelStatsPasses.text);
		Debug.Log("[Hud] Stats: " + labelStatsPassesCompleted.text);
		Debug.Log("[Hud] Stats: " + labelStatsCorners.text);
		Debug.Log("[Hud] Stats: " + labelStatsPenalties.text);
	}

	private string StatLine(string label, int[] stat) {
		return label + " " + stat[1] + " : " + stat[2];
	}

	/// <summary>
	/// The skill-game result with the time taken, penalty seconds included; the time goes to the
	/// skill-game leaderboard in hundredths of a second.
	/// </summary>
	public void ShowSkillgameMenu() {
		labelSkillgameTime.text = "Time " + game.getTimeAsString() + " s";
		Social.ReportScore(game.getTimeAsInt(), Defs.leaderboardSkillgame, success => { });
		skillgameMenu.SetActive(true);
		Debug.Log("[Hud] Skill game: " + labelSkillgameTime.text);
	}

	/// <summary>
	/// Continue on the stats or skill-game screen: unhooks the match from the static events and goes
	/// back to the menu named in PlayerProfile.returnToMenuAfterGame: shown through the MenuManager
	/// when that menu is one of its children here (the result screens are hidden), otherwise by
	/// loading the menu scene.
	/// </summary>
	public void OnContinueClicked() {
		game.RemoveDelegates();
		Game.SetPause(false);
		string menuName = GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame;
		Debug.Log("[Hud] Back to menu " + menuName);
		Menu menu = GetMenuManager().FindMenu(menuName);
		if (menu != null) {
			statsMenu.SetActive(false);
			skillgameMenu.SetActive(false);
			GetMenuManager().ShowMenu(menu);
		} else {
			SceneManager.LoadScene(menuSceneName);
		}
	}
}
