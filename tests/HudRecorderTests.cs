/*
 * Drives the match scene and a bare Recorder one FRAME at a time and checks what the player would
 * see. Replays play back the ring of recorded frames and then restore the live state. Recorded
 * sounds and renderer states come back during playback. Tutorial pages hold the match paused until
 * OK, and full time shows the stats menu, whose Continue loads Menu. Three of the tests also
 * require Host.exceptions to stay empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HudRecorderTests
{
    const float FRAME = 1.0f / 60.0f;

    static Game StartMatch(string gameMode, int players)
    {
        return TestScene.StartMatch(gameMode, players);
    }

    static void Press(Button button)
    {
        button.OnSubmit(null);
    }

    /// <summary>
    /// The list holds the ball first, then every Stick. It is built once and reused, so each trace
    /// row and every later position read follow the same order.
    /// </summary>
    static List<Transform> Recorded(Game game)
    {
        List<Transform> list = new List<Transform> { GameObject.Find("Ball").transform };
        foreach (Stick s in UnityEngine.Object.FindObjectsOfType<Stick>()) list.Add(s.transform);
        return list;
    }

    [Fact]
    public void ReplayPlaysTheLastRecordedFramesThenRestoresTheLiveState()
    {
        Game game = StartMatch("QuickGame", 0);
        game.hud.replayDelay = float.MaxValue; // the test starts the replay itself
        Host.Step(FRAME);
        List<Transform> objects = Recorded(game);
        List<Vector3[]> trace = new List<Vector3[]>();
        // Past the intro and the kick-off, until more frames than the ring holds were recorded.
        for (int more = 100; more > 0 && trace.Count < 3000; )
        {
            Host.Step(FRAME);
            trace.Add(objects.ConvertAll(t => t.position).ToArray());
            if (Game.recorder.frameCount == Defs.recordFrames) more--;
        }
        Assert.Equal(Defs.recordFrames, Game.recorder.frameCount);
        // Game starts the next frame in its Update, before the Hud reads the oldest frame's clock.
        float oldest = Game.recorder.GetFrameTime(0);
        // Recording again before the next frame rewrites the current slot, so the oldest frame
        // time must not move.
        Game.recorder.Record(Game.time, FRAME);
        Assert.Equal(oldest, Game.recorder.GetFrameTime(0));
        Assert.True(oldest < Game.recorder.GetFrameTime(Defs.recordFrames - 1));
        Vector3[] live = trace[trace.Count - 1];
        Quaternion[] liveRotations = objects.ConvertAll(t => t.rotation).ToArray();

        game.hud.ShowReplay();
        // Playback frame f must exactly equal the live positions traced recordFrames - f rows
        // before the end, so the replay starts at the oldest kept frame.
        for (int f = 0; f < Defs.recordFrames; f++)
        {
            Host.Step(FRAME);
            Assert.True(Game.playbackModeActive);
            Assert.Equal(trace[trace.Count - Defs.recordFrames + f], objects.ConvertAll(t => t.position).ToArray());
        }
        Assert.NotEqual(live[0], trace[trace.Count - Defs.recordFrames][0]); // the ball really went back
        // One step past the last recorded frame ends playback and puts back the live positions and
        // rotations taken before it began.
        Host.Step(FRAME);
        Assert.False(Game.playbackModeActive);
        Assert.Equal(live, objects.ConvertAll(t => t.position).ToArray());
        Assert.Equal(liveRotations, objects.ConvertAll(t => t.rotation).ToArray());
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void RecorderLogsSoundsOnlyWhileRecordingAndReplaysThem()
    {
        Host.Reset();
        Recorder recorder = new GameObject("Recorder").AddComponent<Recorder>();
        AudioClip kick = AudioClip.Create("Kick", 1.0f);
        recorder.RecordAudioClip(kick, 1.0f); // nothing registered: not recording
        GameObject ball = new GameObject("Ball");
        MeshRenderer renderer = ball.AddComponent<MeshRenderer>();
        recorder.AddObject(ball.transform, RecordObject.RecordFlags.RecordDefaults | RecordObject.RecordFlags.RecordRenderer);
        // Records three frames at times 0, 60 and 120 with x = 0, 1 and 2. Only frame 1 hides the
        // renderer and logs the kick.
        for (int i = 0; i < 3; i++)
        {
            ball.transform.position = new Vector3(i, 0.0f, 0.0f);
            renderer.enabled = i != 1;
            if (i == 1) recorder.RecordAudioClip(kick, 0.5f);
            recorder.Record(i * 60.0f, FRAME);
            recorder.RecordNextFrame();
        }
        AudioSource.played.Clear();
        recorder.SaveObjects();
        recorder.StartPlayback();
        // The first playback step shows frame 0, which had no sound. The second shows frame 1 with
        // its position, the hidden renderer and the kick. The third runs off the end and stops
        // playback.
        Host.Step(FRAME);
        Assert.Empty(AudioSource.played);
        Host.Step(FRAME);
        Assert.Equal(new Vector3(1.0f, 0.0f, 0.0f), ball.transform.position);
        Assert.False(renderer.enabled);
        Assert.Equal(new[] { "Kick" }, AudioSource.played.ToArray());
        Host.Step(FRAME);
        Assert.False(recorder.isPlaying);
        recorder.Reset();
        Assert.Equal(0, recorder.frameCount);
    }

    [Fact]
    public void TutorPagesPauseTheMatchInOrderAndOkResumes()
    {
        StartMatch("Tutorial", 1);
        string[] titles = { "WELCOME", "MOVE", "PASS AND SHOOT" };
        foreach (string title in titles)
        {
            DialogTutor dialog = null;
            // Waits up to 600 frames for each page, and the pages must come in the listed order.
            for (int i = 0; i < 600 && dialog == null; i++)
            {
                Host.Step(FRAME);
                dialog = UnityEngine.Object.FindObjectOfType<DialogTutor>();
            }
            Assert.NotNull(dialog);
            Assert.Equal(title, dialog.labelTitle.text);
            Assert.True(Game.IsPause());
            // Sixty frames later the match is still paused under the same dialog, so only the
            // button resumes it. The dialog is gone one frame after the press.
            Host.Run(60);
            Assert.True(Game.IsPause());
            Assert.Same(dialog, UnityEngine.Object.FindObjectOfType<DialogTutor>());
            Press(dialog.panelButtonLeft.GetComponent<Button>());
            Assert.False(Game.IsPause());
            Host.Step(FRAME);
            Assert.True(dialog == null);
        }
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void StatsAfterFullTimeShowTheMatchNumbersAndContinueGoesBackToThePicker()
    {
        Game game = StartMatch("QuickGameParty", 0);
        Host.Step(FRAME);
        game.timeStep *= 8.0f; // a 15-second match
        Hud hud = game.hud;
        // Steps up to 20000 frames to full time, pressing Resume whenever the pause menu comes up
        // so the match keeps going.
        for (int i = 0; i < 20000 && !hud.statsMenu.activeSelf; i++)
        {
            Host.Step(FRAME);
            if (hud.pauseMenu.activeSelf) Press(hud.pauseMenu.transform.Find("ButtonResume").GetComponent<Button>());
        }
        Assert.True(hud.statsMenu.activeSelf);
        int[] score = game.stat_score;
        Assert.Equal("Brightland " + score[1] + " : " + score[2] + " Coastria", hud.labelStatsScore.text);
        Assert.Equal(score[1] > score[2] ? "Brightland wins" : score[2] > score[1] ? "Coastria wins" : "Draw", hud.labelStatsResult.text);
        // Possession is team 1's rounded share of ball time: with 2 and 1, 66.67 + 0.5 truncates
        // to 67, leaving 33 for the other side.
        int share = (int)(game.stat_ball[1] * 100.0f / (game.stat_ball[1] + game.stat_ball[2]) + 0.5f);
        Assert.Equal("Possession " + share + "% : " + (100 - share) + "%", hud.labelStatsPossession.text);
        Assert.Equal("Shots " + game.stat_shots[1] + " : " + game.stat_shots[2], hud.labelStatsShots.text);
        Assert.Equal("Passes " + game.stat_passes[1] + " : " + game.stat_passes[2], hud.labelStatsPasses.text);
        Assert.Equal("Passes completed " + game.stat_passok[1] + " : " + game.stat_passok[2], hud.labelStatsPassesCompleted.text);
        Assert.Equal("Corners " + game.stat_corner[1] + " : " + game.stat_corner[2], hud.labelStatsCorners.text);
        Assert.Equal("Penalties " + game.stat_penalty[1] + " : " + game.stat_penalty[2], hud.labelStatsPenalties.text);
        Assert.True(game.stat_passes[1] + game.stat_passes[2] > 0);

        // The Menu builder is registered before Continue so the scene load can build it. Two
        // frames later the match objects are destroyed and the picker is active.
        Host.RegisterScene("Menu", () => MenuScene.Build());
        Press(hud.statsMenu.transform.Find("ButtonContinue").GetComponent<Button>());
        Host.Run(2);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.True(game == null && hud == null);
        MenuGameModeQuickGame picker = UnityEngine.Object.FindObjectOfType<MenuGameModeQuickGame>();
        Assert.True(picker.gameObject.activeSelf);
        Assert.Equal("Menu", GameEngine.Instance.location);
        Assert.Empty(Host.exceptions);
    }
}
