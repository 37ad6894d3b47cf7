using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    static PlayerProfile Start()
    {
        TestScene.Fresh();
        return GameEngineSingleton<PlayerProfile>.Instance;
    }

    static PlayerProfile Reload()
    {
        Host.Reset();
        return GameEngineSingleton<PlayerProfile>.Instance;
    }

    [Fact]
    public void SavedQuickGameSelectionIsFoundAgain()
    {
        PlayerProfile pp = Start();
        GameObject go = new GameObject("MenuGameModeQuickGame");
        go.SetActive(false);
        MenuGameModeQuickGame menu = go.AddComponent<MenuGameModeQuickGame>();
        menu.storageKey = "QuickGame";
        menu.leftSeasonSelected = pp.seasonDefinitions.Find(x => x.name == "Seasonnationalteam");
        menu.rightSeasonSelected = pp.seasonDefinitions.Find(x => x.isLeague);
        menu.leftTeamSelected = menu.leftSeasonSelected.teams[2];
        menu.rightTeamSelected = null;
        menu.SaveSelection();
        GameEngineSingleton<GameEngineStorage>.Instance.Save();

        pp = Reload();
        GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
        Assert.Equal("Seasonnationalteam", pp.GetSeasonByName(plist.getString("QuickGame_LeftSeason", null)).name);
        Assert.True(pp.GetSeasonByName(plist.getString("QuickGame_RightSeason", null)).isLeague);
        Assert.Equal(2, pp.GetTeamByUniqueId(plist.getInt("QuickGame_LeftTeam", -1)).no);
        Assert.Null(pp.GetTeamByUniqueId(plist.getInt("QuickGame_RightTeam", -1)));
        Assert.Null(pp.GetSeasonByName(plist.getString("PartyMode_LeftSeason", null)));
    }

    [Fact]
    public void LockedTeamOpensOnlyAfterItsVideosAndStaysOpen()
    {
        PlayerProfile pp = Start();
        TeamDefinition locked = pp.teamDefinitions.Find(x => x.videosToUnlock > 0);
        Assert.False(pp.teamDefinitions.Find(x => x.videosToUnlock == 0).RequiresVideoWatchToUnlock(false, true));
        int videos = locked.videosToUnlock;
        for (int i = 0; i < videos; i++)
        {
            // Each video is counted in storage: the count goes on across reloads.
            Assert.True(locked.RequiresVideoWatchToUnlock(false, true));
            locked.IncWatchedVideos();
            locked = Reload().GetTeamByUniqueId(locked.no);
        }
        Assert.False(locked.RequiresVideoWatchToUnlock(false, true));
        Assert.False(Reload().GetTeamByUniqueId(locked.no).RequiresVideoWatchToUnlock(false, true));
    }

    /// <summary>
    /// A team's table points, as the season manager keeps them in storage.
    /// </summary>
    static int Points(SeasonDefinition season, TeamDefinition team)
    {
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("Season_" + season.name + "_Points_" + team.no, 0);
    }

    [Fact]
    public void SimuRoundFillsTheTableAndKnockOutFollowsIt()
    {
        PlayerProfile pp = Start();
        UnityEngine.Random.InitState(1);
        SeasonManager sm = GameEngineSingleton<SeasonManager>.Instance;
        SeasonDefinition season = pp.seasonDefinitions.Find(x => x.name == "Seasonnationalteam");
        TeamDefinition winner = pp.GetTeamByUniqueId(0);
        TeamDefinition loser = pp.GetTeamByUniqueId(7);
        for (int round = 0; round < season.groupRounds; round++)
        {
            Assert.False(sm.isKOPhase(season, winner));
            sm.simuRound(season, winner, loser, Game.Team.Team1, 5, 0);
        }
        Assert.Equal(9, Points(season, winner));
        Assert.Equal(0, Points(season, loser));
        int others = 0;
        foreach (TeamDefinition team in season.teams) others += Points(season, team);
        Assert.True(others - 9 >= season.groupRounds * 3 * 2);

        season = Reload().seasonDefinitions.Find(x => x.name == "Seasonnationalteam");
        sm = GameEngineSingleton<SeasonManager>.Instance;
        winner = season.teams.Find(x => x.no == 0);
        Assert.True(sm.isKOPhase(season, winner));
        Assert.False(sm.isKOPhase(season, season.teams.Find(x => x.no == 7)));

        // A team from the top of the table, still in the knock-out rounds.
        TeamDefinition opponent = season.teams.Find(x => x != winner && sm.isKOPhase(season, x));
        sm.simuRound(season, winner, opponent, Game.Team.Team2, 1, 2);
        Assert.False(sm.isKOPhase(season, winner));
        Assert.True(sm.isKOPhase(season, opponent));
        Assert.Equal(9, Points(season, winner));
    }

    [Fact]
    public void TrophiesAndPartyCountersSurviveAReload()
    {
        PlayerProfile pp = Start();
        GameModeDefinition quickGame = pp.gameModeDefinitions.Find(x => x.name == "QuickGame");
        TeamDefinition team = pp.GetTeamByUniqueId(3);
        GameEngineSingleton<SeasonManager>.Instance.saveTrophy(quickGame, team, SeasonManager.Trophy.Champion);
        pp.partyPlayer.goalsSelfRound += 2;
        pp.partyPlayer.goalsSelfTotal += 2;
        pp.partyPlayer.goalsOtherTotal += 1;
        GameEngineSingleton<GameEngineStorage>.Instance.Save();

        pp = Reload();
        GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
        Assert.True(plist.getBool("Trophy_QuickGame_3_Champion", false));
        Assert.False(plist.getBool("Trophy_QuickGame_3_Cup", false));
        Assert.False(plist.getBool("Trophy_Space_3_Champion", false));
        Assert.Equal(2, pp.partyPlayer.goalsSelfRound);
        Assert.Equal(2, pp.partyPlayer.goalsSelfTotal);
        Assert.Equal(0, pp.partyPlayer.goalsOtherRound);
        Assert.Equal(1, pp.partyPlayer.goalsOtherTotal);
    }

    [Fact]
    public void WinsAddUpOnTheLeaderboardAndUnlockTheFirstWin()
    {
        PlayerProfile pp = Start();
        SeasonManager sm = GameEngineSingleton<SeasonManager>.Instance;
        sm.submitScoreAndAchievement(pp.GetTeamByUniqueId(0), pp.GetTeamByUniqueId(1), 2, 0);
        long first = Social.scores[0].score;
        pp = Reload();
        sm = GameEngineSingleton<SeasonManager>.Instance;
        sm.submitScoreAndAchievement(pp.GetTeamByUniqueId(0), pp.GetTeamByUniqueId(1), 2, 3);
        Assert.Equal(Defs.leaderboardWorldRankings, Social.scores[0].board);
        Assert.Equal(first * 5, Social.scores[0].score);
        Assert.Equal(100.0, Social.achievements[Defs.achievementFirstWin]);
    }
}
