using System;
using System.Collections.Generic;
using System.Globalization;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. It registers the prefabs, optionally runs the quick-game
/// picker, sets the PlayerProfile as the menus would, builds the match scene, runs the frame loop
/// at 1/60 s as fast as it can and prints what a player sees, read from Game's public state each
/// frame. Dialogs that pause the match are answered as a player would (OK, RESUME).
///
/// dotnet run --project runner -- [menu] [mode=QuickGame|Tutorial|Space|Shootout|Season|Skillgame|Party]
///     [team1=no] [team2=no] [level=0..3] [time=0..4] [players=0..2] [seed=n] [frames=n] [autorun=1]
/// </summary>
public static class Program
{
    const float FRAME = 1.0f / 60.0f;

    class Options
    {
        public bool menu;
        public string mode = "QuickGame";
        public int team1 = -1;
        public int team2 = -1;
        public int level = 1;
        public int time = 4;
        public int players = 0;
        public int seed = 1;
        public int frames = -1;
        public bool autoRun;
    }

    public static int Main(string[] args)
    {
        Options options = Parse(args);
        ServicePrefabs.Register();
        Host.RegisterScene("Menu", () => MenuScene.Build());
        UnityEngine.Random.InitState(options.seed);

        if (options.menu)
        {
            MenuScene.Run(args);
            Host.LoadScene();
        }
        PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
        if (!SetProfile(pp, options))
        {
            return 1;
        }

        Game game = MatchScene.Build();
        Match match = new Match(game, pp, options.seed);
        int cap = options.frames > 0 ? options.frames : match.DefaultFrameCap();
        Console.WriteLine("== " + pp.selectedGameModeDefinition.name + ": " + pp.selectedTeam1.nameTeam + " vs " + pp.selectedTeam2.nameTeam
            + ", level " + pp.level + ", time " + pp.time + ", " + (pp.demo ? "demo" : pp.players + " player(s)") + ", seed " + options.seed + " ==");
        for (; match.frame < cap && !match.finished; match.frame++)
        {
            match.DriveHumans();
            Host.Step(FRAME);
            match.Watch();
            match.AnswerDialogs();
        }
        match.PrintEnd(cap);
        if (match.finished)
        {
            if (pp.selectedGameModeDefinition.gameMode == GameMode.Season)
            {
                PrintTable(pp.selectedGameModeDefinition.seasonDefinition);
            }
            // A player reads the result and presses CONTINUE; the game goes back to its menu.
            GameObject screen = game.hud.statsMenu.activeSelf ? game.hud.statsMenu : game.hud.skillgameMenu;
            Console.WriteLine("CONTINUE pressed");
            screen.transform.Find("ButtonContinue").GetComponent<Button>().OnSubmit(null);
            Host.Run(2);
            MenuScene.PrintShown();
        }
        Host.Quit();
        return 0;
    }

    static Options Parse(string[] args)
    {
        Options o = new Options();
        foreach (string arg in args)
        {
            string[] kv = arg.Split('=');
            string key = kv[0].ToLowerInvariant();
            string value = kv.Length > 1 ? kv[1] : string.Empty;
            switch (key)
            {
                case "menu": o.menu = true; break;
                case "mode": o.mode = value; break;
                case "team1": o.team1 = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "team2": o.team2 = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "level": o.level = Mathf.Clamp(int.Parse(value, CultureInfo.InvariantCulture), 0, 3); break;
                case "time": o.time = Mathf.Clamp(int.Parse(value, CultureInfo.InvariantCulture), 0, 4); break;
                case "players": o.players = Mathf.Clamp(int.Parse(value, CultureInfo.InvariantCulture), 0, 2); break;
                case "seed": o.seed = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "frames": o.frames = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "autorun": o.autoRun = value == "1"; break;
            }
        }
        if (o.menu && o.mode != "Party")
        {
            o.mode = "QuickGame";
        }
        return o;
    }

    /// <summary>
    /// What the game-mode, team and settings menus set before the match scene loads. After the
    /// quick-game picker (menu) the mode and the teams are already set.
    /// </summary>
    static bool SetProfile(PlayerProfile pp, Options o)
    {
        if (!o.menu)
        {
            bool party = o.mode == "Party";
            GameMode gameMode;
            if (!Enum.TryParse(party ? "QuickGame" : o.mode, out gameMode))
            {
                Console.WriteLine("unknown mode " + o.mode);
                return false;
            }
            pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(x => x.gameMode == gameMode && x.partyMode == party);
            if (pp.selectedGameModeDefinition == null)
            {
                Console.WriteLine("no game mode definition for " + o.mode);
                return false;
            }
            pp.selectedTeam1 = pp.GetTeamByUniqueId(o.team1 >= 0 ? o.team1 : 0);
            pp.selectedTeam2 = pp.GetTeamByUniqueId(o.team2 >= 0 ? o.team2 : 1);
            if (pp.selectedTeam1 == null || pp.selectedTeam2 == null)
            {
                Console.WriteLine("unknown team number");
                return false;
            }
            if (gameMode == GameMode.Season && !SeasonFixture(pp))
            {
                return false;
            }
        }
        // The skill game is played by one human; the host plays that pad.
        int players = pp.selectedGameModeDefinition.gameMode == GameMode.Skillgame ? Mathf.Max(1, o.players) : o.players;
        pp.level = o.level;
        pp.time = o.time;
        // The settings menu's automatic running (touch mode), for one human player on team 1.
        pp.autoRun = o.autoRun && players == 1;
        pp.homeMatch = true;
        pp.demo = players == 0;
        pp.players = players;
        for (int i = 0; i < pp.playersTeam.Length; i++)
        {
            pp.playersTeam[i] = i < players ? (i % 2 == 0 ? Game.Team.Team1 : Game.Team.Team2) : Game.Team.NotSet;
        }
        return true;
    }

    /// <summary>
    /// What the season menu sets: team1, a team of the mode's season, plays its opponent of the
    /// current round. Without one it says why and no match is played.
    /// </summary>
    static bool SeasonFixture(PlayerProfile pp)
    {
        SeasonDefinition season = pp.selectedGameModeDefinition.seasonDefinition;
        SeasonManager sm = GameEngineSingleton<SeasonManager>.Instance;
        TeamDefinition team = pp.selectedTeam1;
        if (!season.teams.Contains(team))
        {
            Console.WriteLine("unknown team number: " + team.no + " is not in " + season.seasonName);
            return false;
        }
        pp.selectedTeam2 = sm.getOpponent(season, team);
        if (pp.selectedTeam2 != null)
        {
            Console.WriteLine(season.seasonName + ", round " + (sm.getRound(season) + 1) + ": " + team.nameTeam + " vs " + pp.selectedTeam2.nameTeam);
            return true;
        }
        List<TeamDefinition> stillIn = season.teams.FindAll(x => sm.isKOPhase(season, x));
        if (stillIn.Count == 1) Console.WriteLine(season.seasonName + " is over: " + stillIn[0].nameTeam + " is left as its winner");
        else if (stillIn.Count > 0 && !stillIn.Contains(team)) Console.WriteLine(team.nameTeam + " is out of " + season.seasonName);
        else Console.WriteLine(team.nameTeam + " has no match in this round of " + season.seasonName);
        Console.WriteLine("season: no match is played");
        return false;
    }

    /// <summary>
    /// The season's table after the round: points, goal difference, goals, and who is out.
    /// </summary>
    static void PrintTable(SeasonDefinition season)
    {
        SeasonManager sm = GameEngineSingleton<SeasonManager>.Instance;
        bool ko = sm.inKORounds(season);
        Console.WriteLine(season.seasonName + " after round " + sm.getRound(season) + (ko ? " (knock-out rounds)" : "") + ":");
        List<TeamDefinition> standings = sm.getStandings(season);
        for (int place = 1; place <= standings.Count; place++)
        {
            TeamDefinition team = standings[place - 1];
            Console.WriteLine("  " + place + ". " + team.nameTeam.PadRight(12) + " " + sm.getPoints(season, team) + " pts, goal difference "
                + sm.getGoalDifference(season, team) + ", goals " + sm.getGoalsFor(season, team) + (ko && !sm.isKOPhase(season, team) ? ", out" : ""));
        }
    }

    /// <summary>
    /// Watches one match: prints its events, plays the human pads and answers the dialogs.
    /// </summary>
    class Match
    {
        readonly Game game;
        readonly PlayerProfile pp;
        readonly GameMode mode;
        Stick[] sticks;
        Ball ball;
        public bool finished;
        public int frame;
        int afterEnd = -1;

        // Last seen state.
        int period, kickoff, goal, out_, goalkick, corner, throwin, foul, penalty, shootout, end, endMatch;
        int lastClockMark;
        int skillLevelGoals = -1;
        int dialogWait;
        // Per pad: frames the button is still to be held, and which button.
        readonly int[] pressFrames = new int[4];
        readonly string[] pressButton = new string[4];
        readonly int[] releaseWait = new int[4];
        // Penalties: each pad aims (taker) or dives (keeper) to one side, chosen once per kick.
        readonly System.Random aimRandom;
        readonly float[] aim = new float[4];
        int aimKick = -1;
        // Touch mode: the screen point of a tap that began this frame, frames to the next tap, and
        // the passes and shots of team 1 seen so far.
        Vector3 tapAt;
        int tapWait, passes, shots;

        public Match(Game game, PlayerProfile pp, int seed)
        {
            this.game = game;
            this.pp = pp;
            mode = pp.selectedGameModeDefinition.gameMode;
            aimRandom = new System.Random(seed);
        }

        public int DefaultFrameCap()
        {
            // The tutorial has no clock; it is watched for three minutes.
            if (mode == GameMode.Tutorial) return 3 * 60 * 60;
            if (mode == GameMode.Skillgame) return 10 * 60 * 60;
            return 60 * 60 * 60;
        }

        string Name(int team)
        {
            TeamDefinition t = team == 1 ? pp.selectedTeam1 : pp.selectedTeam2;
            return t != null ? t.nameShort : "Team" + team;
        }

        string Clock()
        {
            if (mode == GameMode.Tutorial)
            {
                // The tutorial's clock stands still; the time played is shown instead.
                return "[" + (frame / 3600).ToString("00") + ":" + (frame / 60 % 60).ToString("00") + "]";
            }
            int minutes = (int)(Game.time / 3600.0f);
            int seconds = (int)(Game.time % 3600.0f / 60.0f);
            return "[" + minutes.ToString("00") + ":" + seconds.ToString("00") + "]";
        }

        string Score()
        {
            return Name(1) + " " + game.stat_score[1] + ":" + game.stat_score[2] + " " + Name(2);
        }

        void Print(string text)
        {
            Console.WriteLine(Clock() + " " + text);
        }

        /// <summary>
        /// Which way a team attacks in this period: +1 toward +x, -1 toward -x.
        /// </summary>
        int AttackDir(int team)
        {
            return team == 1 ? -game.side : game.side;
        }

        public void Watch()
        {
            if (game.stat_score == null)
            {
                return; // Game.Start has not run yet.
            }
            if (sticks == null)
            {
                sticks = new Stick[game.sticks];
                foreach (Stick s in UnityEngine.Object.FindObjectsOfType<Stick>())
                {
                    sticks[s.KI] = s;
                }
                ball = GameObject.Find("Ball").GetComponent<Ball>();
                int active = 0;
                foreach (Stick s in sticks) active += s.active ? 1 : 0;
                Print("Line-up: " + active + " of " + sticks.Length + " sticks on the pitch");
            }
            if (mode == GameMode.Skillgame)
            {
                WatchSkillgame();
                return;
            }
            if (game.period != period)
            {
                string[] halves = { null, null, "Second half", "Extra time", "Extra time second half" };
                if (game.period >= 2 && game.period <= 4) Print(halves[game.period] + ", ends changed: " + Name(1) + " attacks " + (AttackDir(1) > 0 ? "right" : "left"));
                else if (game.period == 5) Print("Penalty shoot-out");
            }
            if (game.kickoff != 0 && kickoff == 0) Print("Kick-off " + Name(game.kickoff) + " (" + Score() + ")");
            if (game.goal != 0 && goal == 0 && game.shootout == 0) Print("GOAL " + Name(game.goal) + "! " + Score());
            if (game.out_ != 0 && out_ == 0 && game.shootout == 0 && game.out_ != (int)Game.Out.PenaltyMiss) Print("Ball out at (" + game.outPos.x.ToString("0") + ", " + game.outPos.z.ToString("0") + "): " + OutText(game.out_));
            if (game.goalkick == 0 && goalkick != 0) Print("Goal kick taken");
            if (game.corner == 0 && corner != 0) Print("Corner taken");
            if (game.throwin == (int)Game.Out.ThrowinDone && throwin != (int)Game.Out.ThrowinDone && throwin != 0) Print("Throw-in taken");
            if (game.foul != 0 && foul == 0) Print("Foul by " + Name(game.foul) + " in the box");
            if (game.penalty != 0 && penalty == 0 && game.shootout == 0 && mode != GameMode.Shootout) Print("Penalty for " + Name(game.penalty));
            if (game.penalty == 0 && penalty != 0 && game.shootout == 0 && shootout == 0 && mode != GameMode.Shootout && game.goal == 0 && goal == 0 && end == 0) Print("Penalty not scored");
            if (game.end != 0 && end == 0)
            {
                if (game.endMatch != 0) Print("FINAL WHISTLE " + Score());
                else if (game.period == 1) Print("Half time " + Score());
                else if (game.period == 2) Print("Full time " + Score() + ": extra time");
                else if (game.period == 3) Print("Extra time half time " + Score());
                else if (game.period == 4) Print("End of extra time " + Score() + ": penalty shoot-out");
            }
            if (game.endMatch != 0 && endMatch == 0 && game.end != 0 && end != 0) Print("FINAL WHISTLE " + Score());
            if (game.endMatch >= 3 && endMatch < 3)
            {
                Print("Result: " + (game.won == Game.Team.NotSet ? "draw" : Name((int)game.won) + " wins") + ", " + Score());
                afterEnd = 60;
            }
            // The clock every 15 minutes of play.
            int mark = (int)(Game.time / 3600.0f / 15.0f);
            if (mark > lastClockMark && game.end == 0 && game.shootout == 0)
            {
                lastClockMark = mark;
                Print(Score());
            }
            period = game.period; kickoff = game.kickoff; goal = game.goal; out_ = game.out_; goalkick = game.goalkick;
            corner = game.corner; throwin = game.throwin; foul = game.foul; penalty = game.penalty; shootout = game.shootout;
            end = game.end; endMatch = game.endMatch;
            if (afterEnd > 0 && --afterEnd == 0)
            {
                finished = true;
            }
        }

        string OutText(int o)
        {
            switch ((Game.Out)o)
            {
                case Game.Out.Goalkick1: return "goal kick " + Name(1);
                case Game.Out.Goalkick2: return "goal kick " + Name(2);
                case Game.Out.Corner1: return "corner " + Name(1);
                case Game.Out.Corner2: return "corner " + Name(2);
                case Game.Out.Throwin1: return "throw-in " + Name(1);
                case Game.Out.Throwin2: return "throw-in " + Name(2);
            }
            return "out " + o;
        }

        void WatchSkillgame()
        {
            if (skillLevelGoals == -1)
            {
                skillLevelGoals = 0;
                foreach (Skillgame level in GameObject.Find("Skillgames").GetComponentsInChildren<Skillgame>(true))
                {
                    int spots = 0;
                    foreach (Transform child in level.transform) spots += child.name.StartsWith("BallPos") ? 1 : 0;
                    Console.WriteLine("Skill game level " + level.name + (level.firstGame ? " (first)" : "") + ": " + spots + " ball spot(s)");
                }
            }
            if (game.stat_score[1] != skillLevelGoals)
            {
                skillLevelGoals = game.stat_score[1];
                Console.WriteLine("[" + game.getTimeAsString() + " s] Skill game goal " + skillLevelGoals);
            }
            if (game.hud.skillgameMenu.activeSelf && afterEnd < 0)
            {
                Console.WriteLine("[" + game.getTimeAsString() + " s] Skill game done: " + skillLevelGoals + " goal(s)");
                afterEnd = 30;
            }
            if (afterEnd > 0 && --afterEnd == 0)
            {
                finished = true;
            }
        }

        /// <summary>
        /// A player reads a dialog for half a second and presses its button.
        /// </summary>
        public void AnswerDialogs()
        {
            DialogTutor dialog = UnityEngine.Object.FindObjectOfType<DialogTutor>();
            bool pauseMenu = game.hud != null && game.hud.pauseMenu != null && game.hud.pauseMenu.activeSelf;
            if (dialog == null && !pauseMenu)
            {
                dialogWait = 0;
                return;
            }
            if (++dialogWait < 30)
            {
                return;
            }
            dialogWait = 0;
            if (dialog != null)
            {
                dialog.panelButtonLeft.GetComponent<Button>().onClick.Invoke();
            }
            else
            {
                game.hud.pauseMenu.transform.Find("ButtonResume").GetComponent<Button>().onClick.Invoke();
            }
        }

        /// <summary>
        /// The host plays each human pad simply: the stick toward the ball, with the ball toward
        /// the goal it attacks, a shot when near it, a tap to take a set piece.
        /// </summary>
        public void DriveHumans()
        {
            if (sticks == null || pp.demo)
            {
                return;
            }
            if (pp.autoRun)
            {
                DriveTouch();
                return;
            }
            int kick = game.penalty != 0 ? game.shootout * 3 + game.penalty : -1;
            if (kick != aimKick)
            {
                aimKick = kick;
                for (int i = 0; i < aim.Length; i++) aim[i] = aimRandom.Next(3) - 1;
            }
            for (int i = 0; i < pp.players && i < 4; i++)
            {
                Player player = ReInput.players.GetPlayer(i);
                int ctrl = game.hasCtrl[i];
                Vector2 axis = Vector2.zero;
                if (ctrl >= 0 && ball != null)
                {
                    Stick s = sticks[ctrl];
                    if (game.penalty != 0)
                    {
                        // The taker aims left, centre or right and shoots; the keeper dives that way.
                        axis = new Vector2(game.hasBall == ctrl ? AttackDir((int)s.team) * 0.5f : 0.0f, aim[i] * 0.8f);
                        if (game.hasBall == ctrl && game.penaltyStep == 1 && pressFrames[i] == 0 && releaseWait[i] == 0)
                        {
                            Press(i, "Button2", 20);
                        }
                    }
                    else if (game.hasBall == ctrl)
                    {
                        int dir = AttackDir((int)s.team);
                        Vector2 toGoal = new Vector2(dir * Game.HALFX - s.pos3d.x, -s.pos3d.z);
                        axis = toGoal.normalized;
                        if (pressFrames[i] == 0 && releaseWait[i] == 0)
                        {
                            if (game.isSpecial) Press(i, "Button1", 6);
                            // Inside Game's own shot range: BLOCKX * 6 from the goal line.
                            else if (Mathf.Abs(toGoal.x) < Game.BLOCKX * 6.0f) Press(i, "Button2", 12);
                        }
                    }
                    else
                    {
                        Vector2 toBall = new Vector2(ball.x - s.pos3d.x, ball.z - s.pos3d.z);
                        axis = toBall.magnitude > 0.5f ? toBall.normalized : Vector2.zero;
                    }
                }
                player.SetAxis("Horizontal", axis.x);
                player.SetAxis("Vertical", axis.y);
                if (pressFrames[i] > 0)
                {
                    player.SetButton(pressButton[i], true);
                    if (--pressFrames[i] == 0)
                    {
                        releaseWait[i] = 30;
                    }
                }
                else
                {
                    player.SetButton("Button1", false);
                    player.SetButton("Button2", false);
                    if (releaseWait[i] > 0) releaseWait[i]--;
                }
            }
        }

        /// <summary>
        /// Touch mode: the players run by themselves and the host taps the screen (a touch that
        /// begins on one frame and ends on the next). While team 1 has the ball it taps a team mate
        /// ahead of the carrier, or behind the goal line when the goal it attacks is near enough to
        /// be on the screen; a tap on a team mate also takes its set pieces.
        /// </summary>
        void DriveTouch()
        {
            if (game.stat_passes[1] > passes) Print("Pass to player " + game.getBall);
            if (game.stat_shots[1] > shots) Print("Shot by player " + game.hadBall);
            passes = game.stat_passes[1];
            shots = game.stat_shots[1];
            if (tapAt != Vector3.zero)
            {
                Input.SetTouches(new Touch { position = tapAt, phase = TouchPhase.Ended });
                tapAt = Vector3.zero;
                return;
            }
            Input.SetTouches();
            int carrier = game.hasBall;
            if (--tapWait > 0 || carrier < 0 || carrier != game.hasCtrl[0] || game.end != 0 || game.intro != 0 || game.isSpecial && game.timer < 1.0f)
            {
                return;
            }
            Stick s = sticks[carrier];
            int dir = AttackDir(1);
            // Behind the goal line, beside the goal, when that is on the screen.
            tapAt = game.mainCamera.WorldToScreenPoint(new Vector3(dir * (Game.HALFX + 2.0f), 0.0f, (s.pos3d.z > 0 ? 1 : -1) * (Game.GOALZ + 2.0f)));
            string what = "behind the goal line";
            if (game.isSpecial || tapAt.x < 0 || tapAt.x > Screen.width)
            {
                // The nearest team mate ahead of the carrier, else the nearest one.
                int mate = -1;
                float best = float.MaxValue;
                for (int ki = 1; ki < 11; ki++)
                {
                    float d = (sticks[ki].pos3d - s.pos3d).magnitude + ((sticks[ki].pos3d.x - s.pos3d.x) * dir > 0 ? 0.0f : 100.0f);
                    if (ki != carrier && sticks[ki].active && d < best) { best = d; mate = ki; }
                }
                tapAt = game.mainCamera.WorldToScreenPoint(sticks[mate].pos3d);
                what = "on player " + mate;
            }
            Input.SetTouches(new Touch { position = tapAt, phase = TouchPhase.Began });
            Print("Tap at (" + tapAt.x.ToString("0") + ", " + tapAt.y.ToString("0") + ") " + what);
            tapWait = 90;
        }

        void Press(int pad, string button, int frames)
        {
            pressButton[pad] = button;
            pressFrames[pad] = frames;
        }

        public void PrintEnd(int cap)
        {
            if (!finished)
            {
                Console.WriteLine(Clock() + " Stopped after " + frame + " frames (cap " + cap + "): " + (game.stat_score != null ? Score() : "not started"));
            }
            Console.WriteLine("Frames " + frame + " (" + (frame / 60) + " s of play), engine exceptions " + Host.exceptions.Count);
            foreach (Exception e in Host.exceptions.GetRange(0, Math.Min(3, Host.exceptions.Count)))
            {
                Console.WriteLine("  " + e.GetType().Name + ": " + e.Message);
            }
        }
    }
}
