using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the menus choose and the match reads: mode, teams, level, match length, human players,
/// and the catalogues of game modes, teams and seasons loaded from Resources. The party goal
/// counters live in storage: they are read when the profile is made and written back whenever
/// storage saves.
/// </summary>
public class PlayerProfile : GameEngineSingleton<PlayerProfile>
{
    public GameModeDefinition selectedGameModeDefinition;
    public List<GameModeDefinition> gameModeDefinitions;
    public List<TeamDefinition> teamDefinitions;
    public List<SeasonDefinition> seasonDefinitions;
    public bool demo;
    /// <summary>
    /// Difficulty 0..3: Easy, Normal, Hard, Pro.
    /// </summary>
    public int level;
    public bool autoRun;
    /// <summary>
    /// Index into the match lengths of Game.Start.
    /// </summary>
    public int time;
    public int players = 1;
    /// <summary>
    /// The team of each human pad 0..3; NotSet for an unused pad.
    /// </summary>
    public Game.Team[] playersTeam = new Game.Team[4];
    public TeamDefinition selectedTeam1;
    public TeamDefinition selectedTeam2;
    public bool homeMatch = true;
    public string returnToMenuAfterGame;
    public PartyPlayer partyPlayer;

    void Awake()
    {
        gameModeDefinitions = new List<GameModeDefinition>(Resources.LoadAll<GameModeDefinition>("GameModes"));
        teamDefinitions = new List<TeamDefinition>(Resources.LoadAll<TeamDefinition>("Teams"));
        seasonDefinitions = new List<SeasonDefinition>(Resources.LoadAll<SeasonDefinition>("Seasons"));

        GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
        partyPlayer = new PartyPlayer();
        partyPlayer.goalsSelfRound = plist.getInt("PartyPlayer_GoalsSelfRound", 0);
        partyPlayer.goalsSelfTotal = plist.getInt("PartyPlayer_GoalsSelfTotal", 0);
        partyPlayer.goalsOtherRound = plist.getInt("PartyPlayer_GoalsOtherRound", 0);
        partyPlayer.goalsOtherTotal = plist.getInt("PartyPlayer_GoalsOtherTotal", 0);

        GameEngineStorage.beforeSave += OnBeforeSave;
    }

    void OnDestroy()
    {
        GameEngineStorage.beforeSave -= OnBeforeSave;
    }

    void OnBeforeSave()
    {
        GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
        plist.setInt("PartyPlayer_GoalsSelfRound", partyPlayer.goalsSelfRound);
        plist.setInt("PartyPlayer_GoalsSelfTotal", partyPlayer.goalsSelfTotal);
        plist.setInt("PartyPlayer_GoalsOtherRound", partyPlayer.goalsOtherRound);
        plist.setInt("PartyPlayer_GoalsOtherTotal", partyPlayer.goalsOtherTotal);
    }

    /// <summary>
    /// The team whose number is no (the value the team picker saves), or null.
    /// </summary>
    public TeamDefinition GetTeamByUniqueId(int no)
    {
        return teamDefinitions.Find(x => x.no == no);
    }

    /// <summary>
    /// The season whose seasonName matches (the value the team picker saves), or null.
    /// </summary>
    public SeasonDefinition GetSeasonByName(string seasonName)
    {
        return seasonDefinitions.Find(x => x.seasonName == seasonName);
    }
}
