/*
 * Holds shared constants and static values: focus flash tuning and colors, UI palette colors,
 * leaderboard and achievement identifier strings, and the replay recording length.
 */
using UnityEngine;

public class Defs {
	
	
	
	public const string kGameConfigurationPrefab = "";
	public const string kGameEngineAnalyticsPrefab = "";
	public const string kGameEngineInAppPurchasePrefab = "";
	
	
	public const float kGameEngineFocusDefaultFlashMin = 0.3f;
	public const float kGameEngineFocusDefaultFlashSpeed = 6f;
	public const float kGameEngineFocusDefaultFlashMultiplier = 0.3f;
	
	/// <summary>
	/// Unlike the const values, these static Color fields can be reassigned at runtime, and every
	/// reader then sees the new value.
	/// </summary>
	public static Color kGameEngineFocusDefaultColorNormal = new Color(1f, 1f, 1f, 1f);
	public static Color kGameEngineFocusDefaultColorFocus = Color.red;

	public static Color colorGreen = new Color(0.67f,0.74f,0.38f);
	public static Color colorYellow = new Color(0.98f,0.57f,0.21f);
	public static Color colorGray = new Color(0.42f,0.42f,0.42f);

	public static Color colorRed = new Color(1.0f,0f,0f);
	public static Color colorRedLight = new Color(0.5f,0.16f,0.16f);
	public static Color colorBlue = new Color(0.12f,0.16f,0.18f,0.84f);
	
	
	public static string leaderboardWorldRankings = "LEADERBOARD_WORLD_RANKINGS_ID";
	public static string leaderboardWorldRankingsAmazon = "WorldRankings";
	public static string leaderboardSkillgame = "LEADERBOARD_SKILLGAME_ID";
	public static string leaderboardSkillgameAmazon = "Skillgame";
	
	public static string achievementFirstGoal = "ACHIEVEMENT_FIRST_GOAL_ID";
	public static string achievement3GoalsInGame = "ACHIEVEMENT_3_GOALS_IN_GAME_ID";
	public static string achievement5GoalsInGame = "ACHIEVEMENT_5_GOALS_IN_GAME_ID";
	public static string achievementFirstWin = "ACHIEVEMENT_FIRST_WIN_ID";
	public static string achievementPenaltyGoal = "ACHIEVEMENT_PENALTY_GOAL_ID";
	public static string achievementBallPossession = "ACHIEVEMENT_BALL_POSSESSION_ID";
	
	
	
	
	public static int recordTimeInSeconds = 10;
	/// <summary>
	/// Computed once at type initialization: 10 s × 60 = 600 frames. Changing recordTimeInSeconds
	/// later does not update it, and the factor matches FPSLimiter's 60 fps target.
	/// </summary>
	public static int recordFrames = recordTimeInSeconds * 60;
}
