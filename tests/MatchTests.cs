/*
 * Plays matches and single game objects through the test host and checks the game state they
 * reach: period changes, extra time and the shoot-out, fouls and penalties, pad and touch control,
 * the skill game, the tutorial line-up and the goal net. Each test resets the scene, then drives
 * time frame by frame with Host.Step or Host.Run. Match tests go through RunUntil, which closes
 * tutor dialogs and the pause menu so a match is never held up. The last tests build a bare Stick
 * or Joypad and check its movement, actions and button edges in isolation.
 */
using System;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// One frame at 60 frames a second; Host.Step(FRAME) advances one frame and Host.Run(n)
    /// advances n of them, so the joypad test reads 1 + 9 frames as 10 * FRAME of press time.
    /// </summary>
    const float FRAME = 1.0f / 60.0f;
    /// <summary>
    /// Scale for Game.time: EndPeriodDrawn sets Game.time to endMinute * MINUTE, so minute 50
    /// becomes 50 * 3600 = 180000.
    /// </summary>
    const float MINUTE = 3600.0f;

    static void Fresh()
    {
        TestScene.Fresh();
    }

    static Game StartMatch(string gameMode, int players)
    {
        // One frame is stepped so the match components have run once before a test reads game
        // state.
        Game game = TestScene.StartMatch(gameMode, players);
        Host.Step(FRAME);
        return game;
    }

    static Stick[] Sticks()
    {
        // Slots are indexed by each stick's KI, so every stick must have a KI from 0 to 21; a slot
        // with no stick found stays null.
        Stick[] sticks = new Stick[22];
        foreach (Stick s in UnityEngine.Object.FindObjectsOfType<Stick>()) sticks[s.KI] = s;
        return sticks;
    }

    /// <summary>
    /// Steps until the condition holds; a player answers the pause menu and tutor dialogs.
    /// </summary>
    static bool RunUntil(Game game, Func<bool> done, int maxFrames, Action eachFrame = null)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            // The condition is checked before each step, so an already true condition costs no
            // frames; otherwise there are at most maxFrames steps and one last check.
            if (done()) return true;
            // Runs before the step, so any value it forces is in place while that frame is
            // simulated.
            eachFrame?.Invoke();
            Host.Step(FRAME);
            DialogTutor dialog = UnityEngine.Object.FindObjectOfType<DialogTutor>();
            // Clicking the left button is the answer to a tutor dialog; left open, it would keep
            // the match from running.
            if (dialog != null) dialog.panelButtonLeft.GetComponent<Button>().onClick.Invoke();
            // A pause menu that is showing is resumed at once, so the loop keeps advancing play.
            if (game.hud.pauseMenu.activeSelf) game.hud.OnResumeClicked();
        }
        return done();
    }

    static void EndPeriodDrawn(Game game, float endMinute)
    {
        // Jumping the clock to the given minute makes the running period end within a few frames.
        Game.time = endMinute * MINUTE;
        // The score is forced to 1-1 on each of the up to 10 frames, so the period ends drawn
        // whatever happened during the jump.
        Assert.True(RunUntil(game, () => game.end != 0, 10, () => game.stat_score[1] = game.stat_score[2] = 1));
    }

    [Fact]
    public void DrawnQuickGameGoesToExtraTimeAndThenToAShootout()
    {
        Game game = StartMatch("QuickGame", 0);
        // A quick game has overtime on, which is what lets a draw go on past the second period.
        Assert.True(game.overtime);
        Assert.True(RunUntil(game, () => game.intro == 0 && game.isGameRunning, 2000));

        EndPeriodDrawn(game, 50);
        Assert.Equal(0, game.endMatch);
        // After a drawn first period, period 2 starts with side +1.
        Assert.True(RunUntil(game, () => game.period == 2 && game.end == 0, 1000));
        Assert.Equal(+1, game.side);

        EndPeriodDrawn(game, 95);
        Assert.Equal(0, game.endMatch);
        // A draw at minute 95 leads to period 3 (side -1) rather than the end of the match, and a
        // draw at 110 leads to period 4.
        Assert.True(RunUntil(game, () => game.period == 3 && game.end == 0, 1000));
        Assert.Equal(-1, game.side);
        EndPeriodDrawn(game, 110);
        Assert.True(RunUntil(game, () => game.period == 4 && game.end == 0, 1000));

        EndPeriodDrawn(game, 125);
        Assert.Equal(0, game.endMatch);
        // A draw at the end of period 4 starts a shoot-out, counted as period 5 and shown on the
        // penalty board.
        Assert.True(RunUntil(game, () => game.shootout != 0, 1000));
        Assert.Equal(5, game.period);
        Assert.True(game.hud.penaltyBoard.activeSelf);
        // The shoot-out is played out to its final whistle.
        Assert.True(RunUntil(game, () => game.endMatch != 0, 60 * 300));
        // The shoot-out has to end with unequal scores.
        Assert.NotEqual(game.stat_score[1], game.stat_score[2]);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void QuickGameWonInRegularTimeEndsAtTheFinalWhistle()
    {
        Game game = StartMatch("QuickGame", 0);
        Assert.True(RunUntil(game, () => game.intro == 0 && game.isGameRunning, 2000));
        EndPeriodDrawn(game, 50);
        Assert.True(RunUntil(game, () => game.period == 2 && game.end == 0, 1000));
        Game.time = 95 * MINUTE;
        // Team1 is kept 2-1 up while the second period ends, so it is a regular-time win.
        Assert.True(RunUntil(game, () => game.end != 0, 10, () => { game.stat_score[1] = 2; game.stat_score[2] = 1; }));
        Assert.NotEqual(0, game.endMatch);
        // The test waits until endMatch reaches 3, the point at which it expects the stats menu to
        // be showing.
        Assert.True(RunUntil(game, () => game.endMatch == 3, 300));
        Assert.Equal(Game.Team.Team1, game.won);
        Assert.True(game.hud.statsMenu.activeSelf);
    }

    [Fact]
    public void SlideTackleInTheBoxGivesTheOtherTeamAPenalty()
    {
        Game game = StartMatch("QuickGame", 0);
        Stick[] sticks = Sticks();
        Ball ball = GameObject.Find("Ball").GetComponent<Ball>();
        // The test waits until kick-off is over and some stick holds the ball, so the set-up below
        // starts from open play.
        Assert.True(RunUntil(game, () => game.intro == 0 && game.isGameRunning && game.hasBall != -1, 3000));
        // Team1 attacks +x in the first half: its forward carries the ball into the box and a
        // Team2 defender slides in on him. The referee calls nine fouls in ten.
        for (int attempt = 0; attempt < 5 && game.foul == 0; attempt++)
        {
            Assert.True(RunUntil(game, () => game.isGameRunning, 2000));
            // Stick 9 carries the ball for Team1 and stick 12 defends for Team2.
            Stick carrier = sticks[9];
            Stick defender = sticks[12];
            carrier.doStand();
            carrier.pos3d = carrier.runTo = new Vector3(38.0f, 0.0f, 2.0f);
            defender.doStand();
            // The defender starts 0.6 beyond the carrier on +x, with the ball placed between them
            // at 38.3, so his slide toward the carrier goes through the ball's spot.
            defender.pos3d = new Vector3(38.6f, 0.0f, 2.0f);
            defender.runTo = carrier.pos3d;
            ball.reset(38.3f, 0.0f, 2.0f);
            ball.flyTime = 1.0f;
            // Setting hasBall and hadBall to 9 makes the carrier the owner; getBall -1 clears any
            // pending pass receiver.
            game.hasBall = game.hadBall = 9;
            game.getBall = -1;
            defender.doSlide();
            Host.Step(FRAME);
        }
        // game.foul holds the team that committed the foul.
        Assert.Equal((int)Game.Team.Team2, game.foul);
        Assert.True(RunUntil(game, () => game.penalty != 0, 300));
        // The fouled team, Team1, gets the penalty, and the foul is cleared once it is awarded.
        Assert.Equal((int)Game.Team.Team1, game.penalty);
        Assert.Equal(0, game.foul);
        Assert.Equal(9, game.hasBall);
        Assert.Equal(35.0f, ball.x, 3);
        // Ball and taker 9 are placed for the kick, and stick 11 is sent to x = 44.
        Assert.Equal(new Vector3(Game.MAXZ, 0.0f, 0.0f), sticks[9].runTo);
        Assert.Equal(new Vector3(44.0f, 0.0f, 0.0f), sticks[11].runTo);

        // The whistle waits for the taker and the defending keeper, not the taker's own keeper.
        sticks[9].pos3d = sticks[9].runTo;
        sticks[0].pos3d = sticks[0].runTo;
        // Taker and stick 0 are put on their spots, but stick 11 is left far off at x = 20.
        sticks[11].pos3d = new Vector3(20.0f, 0.0f, 0.0f);
        Host.Step(FRAME);
        // One frame later the whistle has not gone, because stick 11 is not in place; it comes
        // once stick 11 has walked back.
        Assert.Equal(0, game.penaltyStep);
        Assert.True(RunUntil(game, () => game.penaltyStep != 0, 600));
    }

    [Fact]
    public void HumanPadMovesTheControlledStickAndAButtonReleasePasses()
    {
        // One human player, on pad 0, controls a Team1 stick.
        Game game = StartMatch("QuickGame", 1);
        Stick[] sticks = Sticks();
        Player pad = ReInput.players.GetPlayer(0);
        // Team1 kicks off; the human has the kick-off taker and waits after the whistle.
        Assert.True(RunUntil(game, () => game.intro == 0 && game.kickoff == 1 && game.start == 1 && game.timer > 2.0f, 3000));
        Assert.Equal(9, game.hasCtrl[0]);
        Assert.Equal(1, game.kickoff);

        pad.SetButton("Button1", true);
        // A press held for 6 frames is not enough for the kick-off to be taken.
        Host.Run(6);
        Assert.Equal(1, game.kickoff);
        pad.SetButton("Button1", false);
        // The release takes the kick-off within 3 frames as a pass to stick 8, and control moves
        // to the receiver.
        Assert.True(RunUntil(game, () => game.kickoff == 0, 3));
        Assert.Equal(1, game.stat_passes[1]);
        Assert.Equal(8, game.getBall);
        Assert.Equal(8, game.hasCtrl[0]);

        // Once nobody waits for a pass, the stick follows the pad's direction.
        Assert.True(RunUntil(game, () => game.getBall == -1, 300));
        Stick controlled = sticks[game.hasCtrl[0]];
        Vector3 from = controlled.pos3d;
        pad.SetAxis("Vertical", 1.0f);
        Host.Run(60);
        pad.SetAxis("Vertical", 0.0f);
        Vector3 moved = controlled.pos3d - from;
        // Vertical +1 for one second has to move the stick more than 2 along +z, and more in z
        // than sideways in x.
        Assert.True(moved.z > 2.0f, "moved " + moved);
        Assert.True(Mathf.Abs(moved.x) < moved.z, "moved " + moved);
    }

    [Fact]
    public void TwoHumansOfATeamInSlotsApartGetAStickEach()
    {
        // TestScene.StartMatch is called directly, with no first step, so the changed team slots
        // are in place before the first frame hands out sticks.
        Game game = TestScene.StartMatch("QuickGame", 2);
        PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
        pp.playersTeam[1] = Game.Team.NotSet;
        pp.playersTeam[2] = Game.Team.Team1;
        Host.Step(FRAME);
        // Human slots 0 and 2 are both on Team1 and each gets a stick (9 and 8); slots 1 and 3 get
        // none (-1).
        Assert.Equal(new[] { 9, -1, 8, -1 }, game.hasCtrl[0..4]);
    }

    [Fact]
    public void TouchModeTapOnATeamMatePassesToHimAndTapOnEmptyGrassPassesToNobody()
    {
        Game game = StartMatch("QuickGame", 1);
        GameEngineSingleton<PlayerProfile>.Instance.autoRun = true;
        Stick[] sticks = Sticks();
        // A tap: a touch that begins on one frame and ends on the next, at the spot's screen point.
        Action<Vector3> tap = spot =>
        {
            Vector3 at = game.mainCamera.WorldToScreenPoint(spot);
            // A tap is a touch that begins on one frame and ends on the next, at the spot's screen
            // point.
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
            Host.Step(FRAME);
            Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
            Host.Step(FRAME);
        };
        // The test waits for a Team1 field stick (1 to 10) with the ball, under human control and
        // able to run, so a tap can lead to a pass.
        Assert.True(RunUntil(game, () => game.isGameRunning && game.hasBall > 0 && game.hasBall < 11 && game.hasBall == game.hasCtrl[0] && sticks[game.hasBall].canRun(), 3000));
        int carrier = game.hasBall, passes = game.stat_passes[1];

        // The spot at z = -HALFZ on the centre line has no stick, and tapping it changes neither
        // the carrier nor the pass count.
        tap(new Vector3(0.0f, 0.0f, -Game.HALFZ));
        Assert.Equal(carrier, game.hasBall);
        Assert.Equal(passes, game.stat_passes[1]);

        // The mate is 9 or 10, whichever is not the carrier.
        int mate = carrier == 10 ? 9 : 10;
        tap(sticks[mate].pos3d);
        Assert.Equal(passes + 1, game.stat_passes[1]);
        Assert.Equal(mate, game.getBall);
    }

    [Fact]
    public void SkillgameCountsTimeAndGoalsUntilItsLevelsAreDone()
    {
        Game game = StartMatch("Skillgame", 1);
        Stick[] sticks = Sticks();
        Ball ball = GameObject.Find("Ball").GetComponent<Ball>();
        Player pad = ReInput.players.GetPlayer(0);
        // The skill game fields a single stick, stick 9.
        Assert.Single(Array.FindAll(sticks, s => s.active));
        Assert.True(sticks[9].active);
        int held = 0;
        // The test plays the pad: to the ball, then a shot (button 2 held and released).
        Action play = () =>
        {
            Stick s = sticks[9];
            Vector2 toBall = new Vector2(ball.x - s.pos3d.x, ball.z - s.pos3d.z);
            // With the ball the pad steers toward +x and back toward z = 0 (for example z = 10
            // gives an axis of (1, -0.5)); without it, toward the ball.
            Vector2 axis = game.hasBall == 9 ? new Vector2(1.0f, -s.pos3d.z / 20.0f) : toBall;
            // Any axis of length 0.3 or less becomes zero, so the stick stops close to the ball
            // instead of jittering around it.
            axis = axis.magnitude > 0.3f ? axis.normalized : Vector2.zero;
            pad.SetAxis("Horizontal", axis.x);
            pad.SetAxis("Vertical", axis.y);
            // held counts the frames with the ball, 1 to 10, then returns to 0: button 2 is down
            // for counts 1 to 9 and released at 10, which is a shot.
            held = game.hasBall == 9 && held < 10 ? held + 1 : 0;
            pad.SetButton("Button2", held > 0 && held < 10);
        };
        // The test runs until the skill game result menu shows, up to 120 seconds of play.
        Assert.True(RunUntil(game, () => game.hud.skillgameMenu.activeSelf, 60 * 120, play));
        Assert.True(game.stat_score[1] > 0);
        Assert.True(game.getTimeAsInt() > 0);
        Assert.Contains(game.getTimeAsString(), game.hud.labelSkillgameTime.text);
        // The time reached has to be posted to the skill game leaderboard.
        Assert.Contains((Defs.leaderboardSkillgame, (long)game.getTimeAsInt()), Social.scores);
        foreach (Skillgame level in GameObject.Find("Skillgames").GetComponentsInChildren<Skillgame>(true))
        {
            // Once the skill game is over, every level object has to be inactive.
            Assert.False(level.gameObject.activeSelf);
        }
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void TutorialFieldsItsReducedLineUp()
    {
        Game game = StartMatch("Tutorial", 0);
        Stick[] sticks = Sticks();
        Assert.True(RunUntil(game, () => game.isGameRunning, 3000));
        // The KI numbers the tutorial has to field; all other sticks have to be inactive and
        // placed behind z = -HALFZ.
        int[] fielded = { 5, 6, 8, 9, 10, 11, 13, 14 };
        for (int ki = 0; ki < 22; ki++)
        {
            Assert.Equal(Array.IndexOf(fielded, ki) >= 0, sticks[ki].active);
            if (!sticks[ki].active) Assert.True(sticks[ki].pos3d.z < -Game.HALFZ);
        }
    }

    [Fact]
    public void BallInTheBackNetMakesTheNetBulge()
    {
        Game game = StartMatch("QuickGame", 0);
        Ball ball = GameObject.Find("Ball").GetComponent<Ball>();
        Transform netBack = GameObject.Find("Goal2").transform.Find("NetBack");
        Vector3 rest = netBack.position;
        // The ball starts at x = 40, 1 up, pushed along +x toward Goal2.
        ball.reset(40.0f, 1.0f, 0.0f);
        ball.setAcceleration(30.0f, 0.0f, 0.0f);
        // Within 30 frames the back net has to bulge more than 0.1 past its rest x while the ball
        // is still short of that rest x.
        Assert.True(RunUntil(game, () => netBack.position.x > rest.x + 0.1f, 30));
        Assert.True(ball.x < rest.x);
        Host.Run(40);
        // After 40 more frames the net has to be exactly back at rest.
        Assert.Equal(rest, netBack.position);
    }

    static Stick NewStick()
    {
        Fresh();
        // A bare stick outside a match, set active so that it moves.
        Stick stick = new GameObject("Stick").AddComponent<Stick>();
        stick.active = true;
        return stick;
    }

    [Theory]
    [InlineData(true, false, Stick.WALK)]
    [InlineData(false, true, Stick.SPRINT)]
    [InlineData(false, false, Stick.RUN)]
    public void StickMovesTowardRunToAtItsPace(bool dontRun, bool dontWalk, float pace)
    {
        Stick stick = NewStick();
        stick.speed = 0.9f;
        stick.dontRun = dontRun;
        stick.dontWalk = dontWalk;
        stick.runTo = new Vector3(0.0f, 0.0f, -30.0f);
        Host.Run(60);
        // One second at speed 0.9 has to carry the stick 0.9 times the pace along -z, so pace is
        // distance per second at full speed.
        Assert.Equal(-pace * 0.9f, stick.pos3d.z, 1);
        Assert.Equal(stick.pos3d, stick.transform.position);
        Assert.Equal(new Vector2(0.0f, -1.0f), stick.runDir);
        // curSpeed is relative to the run pace: 0.9 for RUN, 0.9 * WALK / RUN for a walk.
        Assert.Equal(pace * 0.9f / Stick.RUN, stick.curSpeed, 3);
        // Heading along -z, the test expects runDir (0, -1) and a facing of 90.
        Assert.Equal(90.0f, stick.rot3dnow, 1);
        Assert.Equal(1, stick.run);
        Assert.Equal(1.0f, stick.life, 3);
        Assert.Equal(1.0f, stick.timerEvalRun, 3);

        // Arrived: it stands, within the 0.5 that Game counts as there.
        stick.runTo = stick.pos3d + new Vector3(0.3f, 0.0f, 0.0f);
        Host.Run(30);
        Assert.True((stick.runTo - stick.pos3d).magnitude < 0.001f);
        Assert.Equal(0, stick.run);
        Assert.Equal(0.0f, stick.curSpeed);
    }

    [Fact]
    public void StickKeepsItsFacingWhileRotationIsFixed()
    {
        Stick stick = NewStick();
        // A facing of 90 looks along -z, while runTo lies along +x.
        stick.rot3d = stick.rot3dnow = 90.0f;
        stick.rotationFixed = true;
        stick.runTo = new Vector3(10.0f, 0.0f, 0.0f);
        Host.Run(30);
        Assert.True(stick.pos3d.x > 1.0f);
        Assert.Equal(90.0f, stick.rot3dnow);
        stick.rotationFixed = false;
        Host.Run(30);
        // Once rotation is free, the facing turns to 0, along +x, the direction the stick is
        // running.
        Assert.Equal(0.0f, stick.rot3d, 3);
        Assert.Equal(0.0f, stick.rot3dnow, 3);
    }

    [Fact]
    public void StickActionsHoldItAndEndInOrder()
    {
        Stick stick = NewStick();
        stick.runTo = new Vector3(20.0f, 0.0f, 0.0f);

        // A pass holds the stick on its spot for its duration.
        stick.doPass();
        // A pass keeps the stick from running even though runTo is 20 away.
        Assert.False(stick.canRun());
        Host.Run(20);
        Assert.Equal(0.0f, stick.pos3d.x);
        // After 20 frames the stick is still on its spot; after 30 the pass is over and it has
        // started toward runTo.
        Assert.True(stick.timer > 0.3f);
        Host.Run(10);
        Assert.Equal(0, stick.pass);
        Assert.True(stick.canRun());
        Assert.True(stick.pos3d.x > 0.0f);

        // Throw-in: wind-up, release (phase 2), done.
        stick.doThrowin();
        // holdingBall is set after doThrowin, so the stick goes through the throw-in holding the
        // ball.
        stick.holdingBall = true;
        Host.Run(30);
        // Phase 1 lasts past 30 frames, phase 2 is reached by frame 40, and the throw-in is over
        // by frame 60.
        Assert.Equal(1, stick.throwin);
        Host.Run(10);
        Assert.Equal(2, stick.throwin);
        Host.Run(20);
        Assert.Equal(0, stick.throwin);

        // A trip lays the stick down, then it gets up, then it may run again.
        stick.doTrip(true);
        Host.Run(30);
        Assert.NotEqual(0, stick.trip);
        Host.Run(20);
        Assert.Equal(0, stick.trip);
        // After a trip ends the stick is still getting up and cannot run yet; about 40 frames
        // later it can.
        Assert.NotEqual(0, stick.standup);
        Assert.False(stick.canRun());
        Host.Run(40);
        Assert.True(stick.canRun());

        // Faint is the physics (ragdoll) state.
        stick.doFaint();
        Assert.True(stick.isPhysics());
        Host.Run(100);
        // The physics state is over within 100 frames and is followed by getting up.
        Assert.False(stick.isPhysics());
        Assert.NotEqual(0, stick.standup);

        // A keeper dive is not restarted while it lasts and moves fast toward runTo.
        stick.doStand();
        stick.runTo = stick.pos3d + new Vector3(0.0f, 0.0f, 3.0f);
        stick.doGoalJump(2.25f);
        Host.Run(10);
        float timer = stick.timer;
        // A second doGoalJump during the dive leaves its timer unchanged, so it does not restart.
        stick.doGoalJump(2.25f);
        Assert.Equal(timer, stick.timer);
        // Within 10 frames the dive covers at least 2 of the 3 units to runTo.
        Assert.True(stick.runTo.z - stick.pos3d.z < 1.0f);

        // A slide runs on in its direction past the target and ends.
        stick.doStand();
        Vector3 start = stick.pos3d;
        stick.runTo = start + new Vector3(1.0f, 0.0f, 0.0f);
        stick.doSlide();
        Host.Run(50);
        Assert.Equal(0, stick.slide);
        // runTo was only 1 ahead, but the slide has carried the stick more than 2.
        Assert.True(stick.pos3d.x - start.x > 2.0f);
    }

    static Joypad NewJoypad(int players)
    {
        Fresh();
        PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
        pp.players = players;
        // Slots below the player count are human and on Team1; the others are NotSet.
        for (int i = 0; i < 4; i++) pp.playersTeam[i] = i < players ? Game.Team.Team1 : Game.Team.NotSet;
        // The Joypad is created on its own object after the profile is set, so it sees these
        // slots.
        return new GameObject("Hud").AddComponent<Joypad>();
    }

    [Fact]
    public void JoypadReportsPressHoldAndReleaseEdgesOfTheCurrentPad()
    {
        Joypad joypad = NewJoypad(1);
        Player pad = ReInput.players.GetPlayer(0);
        pad.SetAxis("Horizontal", 0.5f);
        pad.SetButton("Button1", true);
        Host.Step(FRAME);
        Assert.Equal(new Vector2(0.5f, 0.0f), joypad.joy);
        // Index 0 stands for any button: a press of button 1 is seen on index 0 and 1, but not on
        // 2.
        Assert.True(joypad.ButtonPushStart(1));
        Assert.True(joypad.ButtonPushStart(0));
        Assert.False(joypad.ButtonPushStart(2));
        Assert.False(joypad.ButtonPushAfterStart(1));
        Assert.True(joypad.ButtonPush(1, false, Game.Team.NotSet));
        Assert.True(joypad.ButtonPush(0, true, Game.Team.Team1));
        // With a team given, the press counts only for the team of the pressing slot.
        Assert.False(joypad.ButtonPush(0, true, Game.Team.Team2));
        Host.Run(9);
        Assert.False(joypad.ButtonPushStart(1));
        // After 10 frames held, the press is no longer a start but an ongoing hold.
        Assert.True(joypad.ButtonPushAfterStart(1));
        Assert.False(joypad.ButtonPushEnd(1));

        pad.SetButton("Button1", false);
        Host.Step(FRAME);
        Assert.True(joypad.ButtonPushEnd(0));
        Assert.True(joypad.ButtonPushEnd(1));
        Assert.False(joypad.ButtonPushEnd(2));
        // Press time is the length of the hold: 10 frames, 10 * FRAME.
        Assert.Equal(10 * FRAME, joypad.buttonPressTime, 3);
        Assert.Equal(1, joypad.lastButtonPushed);
        Assert.Equal(10 * FRAME, joypad.lastButtonPressTime, 3);
        Host.Step(FRAME);
        // The release edge lasts a single frame.
        Assert.False(joypad.ButtonPushEnd(0));
        Assert.Equal(FRAME, joypad.timeSinceLastButtonPushed, 3);

        // The neutral pad has no input.
        joypad.currentJoypad = 4;
        Assert.Equal(Vector2.zero, joypad.joy);
        Assert.Equal(0, joypad.lastButtonPushed);
    }

    [Fact]
    public void JoypadResetForgetsAPressAndButton1ForcesTheSetPiece()
    {
        Joypad joypad = NewJoypad(1);
        Player pad = ReInput.players.GetPlayer(0);
        pad.SetButton("Button2", true);
        Host.Run(3);
        // The reset makes the held button 2 count as neither held nor released.
        joypad.ButtonReset(0, false);
        Assert.False(joypad.ButtonPush(2, false, Game.Team.NotSet));
        pad.SetButton("Button2", false);
        Host.Step(FRAME);
        Assert.False(joypad.ButtonPushEnd(2));
        Assert.Equal(0, joypad.lastButtonPushed);

        // A forced button 1 is seen on every pad, the neutral one too, until the next reset.
        joypad.currentJoypad = 4;
        Assert.False(joypad.ButtonPushEnd(0));
        // Setting button1 to -1 forces a button 1 release, seen after one frame on every pad, the
        // neutral pad included.
        joypad.button1 = -1;
        Host.Step(FRAME);
        Assert.True(joypad.ButtonPushEnd(0));
        Assert.True(joypad.ButtonPushEnd(1));
        Assert.False(joypad.ButtonPushEnd(2));
        joypad.currentJoypad = 0;
        Assert.True(joypad.ButtonPushEnd(1));
        // ButtonReset ends the forced press and sets button1 back to 0.
        joypad.ButtonReset(0, false);
        Assert.False(joypad.ButtonPushEnd(0));
        Assert.Equal(0, joypad.button1);

        joypad.button2 = -1;
        // A forced button2 is seen at once, with no step, and Reset clears it too.
        Assert.True(joypad.ButtonPushEnd(2));
        joypad.Reset();
        Assert.False(joypad.ButtonPushEnd(0));
    }
}
