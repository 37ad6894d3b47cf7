/*
 * Checks that player-profile state written through storage comes back after the engine is reset.
 * It covers quick-game menu selections, video unlock counts, season table points and the knock-out
 * stage, trophies and party goal counters, and leaderboard scores. Each test begins with Start,
 * which gives a new save folder, and then calls Reload to rebuild the engine over that same
 * folder, so anything asserted afterwards must have reached storage. Values are read back either
 * through the profile's lookups or straight from the plist keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    /// <summary>
    /// TestScene.Fresh resets the host, points storage at a new empty folder and seeds Random with
    /// 1 before the profile singleton is created.
    /// </summary>
    static PlayerProfile Start()
    {
        TestScene.Fresh();
        return GameEngineSingleton<PlayerProfile>.Instance;
    }

    static PlayerProfile Reload()
    {
        // Only the host is reset here, so the save-folder environment variable set by Fresh still
        // holds and the new profile loads what the test saved.
        Host.Reset();
        return GameEngineSingleton<PlayerProfile>.Instance;
    }

    [Fact]
    public void SavedQuickGameSelectionIsFoundAgain()
    {
        PlayerProfile pp = Start();
        GameObject go = new GameObject("MenuGameModeQuickGame");
        // Deactivating the object before AddComponent keeps Unity from running the menu's Awake
        // and OnEnable, so the test sets the fields directly and then calls SaveSelection.
        go.SetActive(false);
        MenuGameModeQuickGame menu = go.AddComponent<MenuGameModeQuickGame>();
        menu.storageKey = "QuickGame";
        menu.leftSeasonSelected = pp.seasonDefinitions.Find(x => x.name == "Seasonnationalteam");
        menu.rightSeasonSelected = pp.seasonDefinitions.Find(x => x.isLeague);
        menu.leftTeamSelected = menu.leftSeasonSelected.teams[2];
        menu.rightTeamSelected = null;
        menu.SaveSelection();
        // Saving is explicit here because the reload below reads the plist from disk, not from
        // memory.
        GameEngineSingleton<GameEngineStorage>.Instance.Save();

        pp = Reload();
        GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
        Assert.Equal("Seasonnationalteam", pp.GetSeasonByName(plist.getString("QuickGame_LeftSeason", null)).name);
        Assert.True(pp.GetSeasonByName(plist.getString("QuickGame_RightSeason", null)).isLeague);
        // The saved left team was teams[2] of the national-team season, and the lookup by its
        // stored unique id must give a team whose no is 2.
        Assert.Equal(2, pp.GetTeamByUniqueId(plist.getInt("QuickGame_LeftTeam", -1)).no);
        // A null right team must come back as no team.
        Assert.Null(pp.GetTeamByUniqueId(plist.getInt("QuickGame_RightTeam", -1)));
        // Nothing was written under the PartyMode prefix, so the null default finds no season.
        Assert.Null(pp.GetSeasonByName(plist.getString("PartyMode_LeftSeason", null)));
    }

    [Fact]
    public void LockedTeamOpensOnlyAfterItsVideosAndStaysOpen()
    {
        PlayerProfile pp = Start();
        TeamDefinition locked = pp.teamDefinitions.Find(x => x.videosToUnlock > 0);
        // A team with zero videos to unlock never asks for a video, which is the baseline for the
        // locked one.
        Assert.False(pp.teamDefinitions.Find(x => x.videosToUnlock == 0).RequiresVideoWatchToUnlock(false, true));
        int videos = locked.videosToUnlock;
        for (int i = 0; i < videos; i++)
        {
            // Each video is counted in storage: the count goes on across reloads.
            Assert.True(locked.RequiresVideoWatchToUnlock(false, true));
            locked.IncWatchedVideos();
            // The definition is fetched again from the reloaded profile, so the next check sees
            // the stored count and not the old object.
            locked = Reload().GetTeamByUniqueId(locked.no);
        }
        // After exactly videosToUnlock increments the team opens, and the next line shows it stays
        // open after another reload.
        Assert.False(locked.RequiresVideoWatchToUnlock(false, true));
        Assert.False(Reload().GetTeamByUniqueId(locked.no).RequiresVideoWatchToUnlock(false, true));
    }

    /// <summary>
    /// A team's table points, as the season manager keeps them in storage.
    /// </summary>
    static int Points(SeasonDefinition season, TeamDefinition team)
    {
        // The key has the form Season_<season name>_Points_<team no>, and a team with no entry
        // counts 0.
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("Season_" + season.name + "_Points_" + team.no, 0);
    }

    [Fact]
    public void SimuRoundFillsTheTableAndKnockOutFollowsIt()
    {
        PlayerProfile pp = Start();
        // Reseeds after the profile is loaded, so the random draws made by simuRound start from a
        // fixed state.
        UnityEngine.Random.InitState(1);
        SeasonManager sm = GameEngineSingleton<SeasonManager>.Instance;
        SeasonDefinition season = pp.seasonDefinitions.Find(x => x.name == "Seasonnationalteam");
        TeamDefinition team = season.teams.Find(x => x.no == 0);
        // The table rounds, each won against the round's opponent, as Game calls simuRound.
        List<TeamDefinition> opponents = new List<TeamDefinition>();
        for (int round = 0; round < season.groupRounds; round++)
        {
            Assert.False(sm.isKOPhase(season, team));
            opponents.Add(sm.getOpponent(season, team));
            sm.simuRound(season, team, opponents[round], Game.Team.Team1, 5, 0);
        }
        // getOpponent must give a different opponent in each group round.
        Assert.Equal(season.groupRounds, opponents.Distinct().Count());
        Assert.Equal(9, Points(season, team));
        // Starting at -9 cancels the team's own 9 points, which the loop also adds, so others sums
        // only the remaining teams; the check then expects at least 6 points per group round among
        // them.
        int others = -9;
        foreach (TeamDefinition other in season.teams) others += Points(season, other);
        Assert.True(others >= season.groupRounds * 3 * 2);

        // The knock-out among the top half: a team that is out gets no match; one team is left.
        season = Reload().seasonDefinitions.Find(x => x.name == "Seasonnationalteam");
        // Reload replaced the singletons, so the season manager is fetched again.
        sm = GameEngineSingleton<SeasonManager>.Instance;
        team = season.teams.Find(x => x.no == 0);
        // After the group stage, exactly half the season's teams are in the knock-out phase.
        Assert.Equal(season.teams.Count / 2, season.teams.FindAll(x => sm.isKOPhase(season, x)).Count);
        // The loop ends when getOpponent returns null; each round the team wins 2-1 as Team1.
        for (TeamDefinition opponent; (opponent = sm.getOpponent(season, team)) != null; )
        {
            Assert.True(sm.isKOPhase(season, opponent));
            // While the knock-out runs, teams that are out of it get no opponent.
            foreach (TeamDefinition other in season.teams.FindAll(x => !sm.isKOPhase(season, x))) Assert.Null(sm.getOpponent(season, other));
            sm.simuRound(season, team, opponent, Game.Team.Team1, 2, 1);
        }
        // Only the team itself is left, and its table points are still 9, so knock-out wins add
        // none.
        Assert.Equal(new[] { team }, season.teams.FindAll(x => sm.isKOPhase(season, x)));
        Assert.Equal(9, Points(season, team));
    }

    [Fact]
    public void TrophiesAndPartyCountersSurviveAReload()
    {
        PlayerProfile pp = Start();
        GameModeDefinition quickGame = pp.gameModeDefinitions.Find(x => x.name == "QuickGame");
        TeamDefinition team = pp.GetTeamByUniqueId(3);
        // The reads below show the key form Trophy_<mode name>_<team no>_<trophy>; another trophy
        // or another mode for the same team stays false.
        GameEngineSingleton<SeasonManager>.Instance.saveTrophy(quickGame, team, SeasonManager.Trophy.Champion);
        // Round and total counters are separate fields; goalsOtherRound is never touched and must
        // reload as 0.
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
        // The score first reported for the 2-0 result is kept as the reference.
        long first = Social.scores[0].score;
        pp = Reload();
        sm = GameEngineSingleton<SeasonManager>.Instance;
        // After a reload, the second submission must report five times the first score on the
        // world-rankings board, so the result depends on what was stored before the reload.
        sm.submitScoreAndAchievement(pp.GetTeamByUniqueId(0), pp.GetTeamByUniqueId(1), 2, 3);
        Assert.Equal(Defs.leaderboardWorldRankings, Social.scores[0].board);
        Assert.Equal(first * 5, Social.scores[0].score);
        // The first-win achievement is reported at 100, that is, full progress.
        Assert.Equal(100.0, Social.achievements[Defs.achievementFirstWin]);
    }
}
