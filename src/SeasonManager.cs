using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Season progress, trophies and score submission at the end of a match. A season's standings
/// (rounds played, each team's points and goals, the teams knocked out) are kept in storage under
/// "Season_&lt;asset name&gt;_...".
/// </summary>
public class SeasonManager : GameEngineSingleton<SeasonManager>
{
    public enum Trophy
    {
        Cup,
        Champion
    }

    GameEnginePropertyList plist
    {
        get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; }
    }

    string Key(SeasonDefinition season, string what)
    {
        return "Season_" + season.name + "_" + what;
    }

    string Key(SeasonDefinition season, string what, TeamDefinition team)
    {
        return Key(season, what + "_" + team.no);
    }

    public int getRound(SeasonDefinition season)
    {
        return plist.getInt(Key(season, "Round"), 0);
    }

    public int getPoints(SeasonDefinition season, TeamDefinition team)
    {
        return plist.getInt(Key(season, "Points", team), 0);
    }

    public int getGoalsFor(SeasonDefinition season, TeamDefinition team)
    {
        return plist.getInt(Key(season, "GoalsFor", team), 0);
    }

    public int getGoalDifference(SeasonDefinition season, TeamDefinition team)
    {
        return getGoalsFor(season, team) - plist.getInt(Key(season, "GoalsAgainst", team), 0);
    }

    /// <summary>
    /// The season's teams by points, then goal difference, then goals scored.
    /// </summary>
    public List<TeamDefinition> getStandings(SeasonDefinition season)
    {
        List<TeamDefinition> standings = new List<TeamDefinition>(season.teams);
        standings.Sort((x, y) => {
            int c = getPoints(season, y).CompareTo(getPoints(season, x));
            if (c == 0) c = getGoalDifference(season, y).CompareTo(getGoalDifference(season, x));
            if (c == 0) c = getGoalsFor(season, y).CompareTo(getGoalsFor(season, x));
            if (c == 0) c = x.no.CompareTo(y.no);
            return c;
        });
        return standings;
    }

    public bool inKORounds(SeasonDefinition season)
    {
        return season.groupRounds > 0 && getRound(season) >= season.groupRounds;
    }

    bool isStillIn(SeasonDefinition season, TeamDefinition team)
    {
        return getStandings(season).IndexOf(team) < season.teams.Count / 2 && !plist.getBool(Key(season, "Out", team), false);
    }

    /// <summary>
    /// True when the season has played its table rounds and the team, from the top half of the
    /// table and not yet knocked out, plays a knock-out round.
    /// </summary>
    public bool isKOPhase(SeasonDefinition season, TeamDefinition team)
    {
        return inKORounds(season) && isStillIn(season, team);
    }

    /// <summary>
    /// The current round's fixtures: the teams that play this round (all in the table rounds,
    /// those still in during the knock-out rounds) in number order, paired by the circle method:
    /// the first stays, the others turn one place a round, so each table round brings new pairs.
    /// With an odd number one team is paired with null: it has no match this round.
    /// </summary>
    List<TeamDefinition[]> getFixtures(SeasonDefinition season)
    {
        bool ko = inKORounds(season);
        List<TeamDefinition> teams = season.teams.FindAll(team => !ko || isStillIn(season, team));
        teams.Sort((x, y) => x.no.CompareTo(y.no));
        if (teams.Count % 2 == 1)
        {
            teams.Add(null);
        }
        int n = teams.Count;
        int round = getRound(season);
        List<TeamDefinition[]> fixtures = new List<TeamDefinition[]>();
        for (int i = 0; i < n / 2; i++)
        {
            TeamDefinition a = i == 0 ? teams[0] : teams[1 + (i - 1 + round) % (n - 1)];
            TeamDefinition b = teams[1 + (n - 2 - i + round) % (n - 1)];
            fixtures.Add(new TeamDefinition[] { a, b });
        }
        return fixtures;
    }

    /// <summary>
    /// The team's opponent in the current round, or null when the team is out of the season, has
    /// no match this round, or is the one team left.
    /// </summary>
    public TeamDefinition getOpponent(SeasonDefinition season, TeamDefinition team)
    {
        foreach (TeamDefinition[] fixture in getFixtures(season))
        {
            if (fixture[0] == team) return fixture[1];
            if (fixture[1] == team) return fixture[0];
        }
        return null;
    }

    /// <summary>
    /// Records the played match and simulates the round's other fixtures from the teams'
    /// ratings, then saves. In the table rounds a win gives 3 points and a draw 1; in the
    /// knock-out rounds the loser is out.
    /// </summary>
    public void simuRound(SeasonDefinition season, TeamDefinition team1, TeamDefinition team2, Game.Team won, int score1, int score2)
    {
        bool ko = inKORounds(season);
        int round = getRound(season);
        List<TeamDefinition[]> fixtures = getFixtures(season);

        recordResult(season, ko, team1, team2, won, score1, score2);

        // The fixtures without a team of the played match.
        foreach (TeamDefinition[] fixture in fixtures)
        {
            TeamDefinition a = fixture[0];
            TeamDefinition b = fixture[1];
            if (a == null || b == null || a == team1 || a == team2 || b == team1 || b == team2)
            {
                continue;
            }
            int goalsA = simuGoals(a, b);
            int goalsB = simuGoals(b, a);
            if (ko && goalsA == goalsB)
            {
                // No draw in a knock-out round: the stronger side goes through.
                if (rating(a) >= rating(b)) goalsA++; else goalsB++;
            }
            Game.Team winner = goalsA > goalsB ? Game.Team.Team1 : (goalsB > goalsA ? Game.Team.Team2 : Game.Team.NotSet);
            recordResult(season, ko, a, b, winner, goalsA, goalsB);
            Debug.Log("SeasonManager: " + season.seasonName + " round " + (round + 1) + ": " + a.nameShort + " " + goalsA + ":" + goalsB + " " + b.nameShort);
        }

        plist.setInt(Key(season, "Round"), round + 1);
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
    }

    void recordResult(SeasonDefinition season, bool ko, TeamDefinition team1, TeamDefinition team2, Game.Team won, int score1, int score2)
    {
        if (ko)
        {
            if (won == Game.Team.Team1) plist.setBool(Key(season, "Out", team2), true);
            if (won == Game.Team.Team2) plist.setBool(Key(season, "Out", team1), true);
            return;
        }
        addInt(Key(season, "GoalsFor", team1), score1);
        addInt(Key(season, "GoalsAgainst", team1), score2);
        addInt(Key(season, "GoalsFor", team2), score2);
        addInt(Key(season, "GoalsAgainst", team2), score1);
        addInt(Key(season, "Points", team1), won == Game.Team.Team1 ? 3 : (won == Game.Team.NotSet ? 1 : 0));
        addInt(Key(season, "Points", team2), won == Game.Team.Team2 ? 3 : (won == Game.Team.NotSet ? 1 : 0));
    }

    void addInt(string key, int value)
    {
        plist.setInt(key, plist.getInt(key, 0) + value);
    }

    int rating(TeamDefinition team)
    {
        return team.goal + team.defense + team.offense;
    }

    /// <summary>
    /// Goals of attacker against defender: five chances, each scored with a probability that
    /// grows with the attacker's offense against the defender's defense and keeper.
    /// </summary>
    int simuGoals(TeamDefinition attacker, TeamDefinition defender)
    {
        float p = 0.5f * attacker.offense / Mathf.Max(1.0f, attacker.offense + (defender.defense + defender.goal) / 2.0f);
        int goals = 0;
        for (int i = 0; i < 5; i++)
        {
            if (Random.value < p) goals++;
        }
        return goals;
    }

    /// <summary>
    /// A won single-player match: adds the win's points to the world-rankings score, reports the
    /// total to the leaderboard and unlocks the first-win achievement. A win is worth
    /// (level + 1) * (10 * goal difference + the opponent's average rating).
    /// </summary>
    public void submitScoreAndAchievement(TeamDefinition team1, TeamDefinition team2, int goalDifference, int level)
    {
        int score = plist.getInt("WorldRankingsScore", 0) + (level + 1) * (10 * goalDifference + rating(team2) / 3);
        plist.setInt("WorldRankingsScore", score);
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
        Social.ReportScore(score, Defs.leaderboardWorldRankings, success => { });
        GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(Defs.achievementFirstWin);
    }

    string TrophyKey(GameModeDefinition gameMode, TeamDefinition team, Trophy trophy)
    {
        return "Trophy_" + gameMode.name + "_" + team.no + "_" + trophy;
    }

    /// <summary>
    /// Keeps in storage that the team has won this trophy in this game mode.
    /// </summary>
    public void saveTrophy(GameModeDefinition gameMode, TeamDefinition team, Trophy trophy)
    {
        plist.setBool(TrophyKey(gameMode, team, trophy), true);
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
    }
}
