using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public partial class Game : Photon.MonoBehaviour
{
    /// <summary>
    /// Pitch half-length on x; the goal lines sit at plus and minus HALFX, and the ball counts as
    /// past the line beyond HALFX + 0.375.
    /// </summary>
    public const float HALFX = 45.0f;
    /// <summary>
    /// Pitch half-width on z; throw-ins are triggered once the ball passes plus or minus (HALFZ +
    /// 0.25).
    /// </summary>
    public const float HALFZ = 25.0f;
    public const float BLOCKX = 5.0f;
    public const float BLOCKZ = 5.0f;
    public const float MAXX = 53.0f;
    public const float MAXZ = 31.0f;
    public const float BALLD = 0.25f;
    public const float GOALX = 2.3f;
    public const float GOALY = 3.0f;
    public const float GOALZ = 3.75f;
    /// <summary>
    /// The distance table covers 0 to 44.9 in 0.1 steps on each axis, so 450 entries per axis.
    /// </summary>
    public const int distanceTableSize = 5 * 90;
    public static Recorder recorder;
    static string logText = string.Empty;
    float[] pref_goalie;
    float[] pref_defense;
    float[] pref_offense;
    Stick[] stick;
    Ball ball;
    PlayerProfile pp;
    public Hud hud;
    /// <summary>
    /// Index layout used throughout: 0..10 are Team1 and 11..21 are Team2, with 0 and 11 as
    /// goalkeepers and 9 and 20 as kick-off takers.
    /// </summary>
    public int sticks = 22;
    public int period;
    public bool overtime;
    public static float time;
    public float timeStep;
    public int timeAdd;
    public int side;
    public int goal;
    public int out_;
    public int start;
    public int end;
    public int endMatch;
    public Team won;
    public Vector3 outPos;
    public float timer;
    public float timerSound;
    public float life;
    public float timeSincePrepareKickoff;
    bool skipIntro = false;
    public int intro;
    public int kickoff;
    public int goalkick;
    public int corner;
    public int throwin;
    public int penalty;
    public int penaltyStep;
    public int shootout;
    public int foul;
    public int[] hasCtrl;
    public int hasBall = -1;
    public int hadBall = -1;
    public int getBall = -1;
    public int lastTouch = -1;
    public int lastPass = -1;
    public int passTarget = -1;
    public float evalRun;
    public float evalCtrl;
    public float dribbel;
    public float timeBall;
    public float goalieDelay;
    public int chearer = -1;
    public int goalChearType;
    bool isTutor;
    bool isFastGame;
    bool isSpace;
    bool isShootout;
    bool isSeason;
    bool isParty;
    bool isSkillgame;
    bool isMultiplayer;
    bool isRecordingSupported;
    Vector3 touchEndNodeSpace;
    Vector3 touchEndNodeSpaceSaved;
    int touchEndPassTo;
    Vector2[] joyRunTo = new Vector2[5];
    bool header;
    int lastButtonPushed;
    float lastButtonTime;
    float throwinPassX;
    float throwinPassZ;
    int throwinPassTo;
    string unlockAchievementAtNextKickoff;
    float deltaTimeForAnalyticsSum;
    int deltaTimeForAnalyticsCount;
    public Joypad joypad;
    [HideInInspector] public int[] stat_score;
    [HideInInspector] public int[] stat_ball;
    [HideInInspector] public int[] stat_shots;
    [HideInInspector] public int[] stat_passes;
    [HideInInspector] public int[] stat_passok;
    [HideInInspector] public int[] stat_corner;
    [HideInInspector] public int[] stat_penalty;
    public Camera mainCamera;
    public Camera cameraGoal1;
    public Camera cameraGoal2;
    CameraMove cameraMove;
    float cameraShiftX;
    float[,] distanceTable;
    [Header("Audio Clips")]
    public AudioClip audioClipCrowdExcite;
    public AudioClip[] audioClipWhistle;
    public AudioClip audioClipWhistleEnd;
    public AudioClip audioClipCrowdFew;
    public AudioClip audioClipCrowdGoal;
    public AudioClip audioClipCrowdAuuu;
    public AudioClip audioClipCrowdDrums;
    public AudioClip audioClipCrowdSing;
    public AudioClip audioClipGlittergun;
    public AudioSource audioSourceDance;
    public GameModeDefinition defaultGameModeDefinition;
    public static bool playbackModeActive;
    bool recordedFrame;


    /// <summary>
    /// PASS_ and SHOT_ are the action codes that RunWithBall returns and DoShotPass reads, so they
    /// must stay distinct and non-zero.
    /// </summary>
    static Game()
    {
        PASS_ = 1;
        SHOT_ = 2;
        logText = string.Empty;
    }

    /// <summary>
    /// When the game mode supports recording, the clip is also logged with the recorder so that
    /// replays play it again; it is always played at the origin, whatever pos is given.
    /// </summary>
    public static void PlayRecordableAudioClip(AudioClip clip, Vector3 pos, float volume = 1.0f)
    {
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.recordingSupported)
        {
            recorder.RecordAudioClip(clip, volume);
        }
        AudioSource.PlayClipAtPoint(clip, Vector3.zero, volume);
    }

    public void RemoveDelegates()
    {
        GameEngineAds.OnShowInterstitial -= OnShowInterstitial;
        GameEngineInput.onControllerDisconnected -= OnControllerDisconnected;
    }

    public void OnShowInterstitial()
    {
        hud.ShowPauseMenu(true);
    }

    public void OnControllerDisconnected()
    {
        hud.ShowTutorDialog("CONTROLLER DISCONNECTED", "Please reconnect the controller and continue with OK.", false);
    }
    public static void SetPause(bool pause)
    {
        // Pausing works by stopping Unity's time scale, so deltaTime becomes zero and every timer
        // in this class stops with it.
        Time.timeScale = (!pause ? 1f : 0f);
    }

    public static bool IsPause()
    {
        return Time.timeScale == 0.0f;
    }

    void Awake()
    {
        recordedFrame = false;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    void Start()
    {
        // Match length in minutes, indexed by pp.time; timeStep below turns it into a 90-minute
        // game clock, for example 90 / 4 = 22.5.
        float[] timeOptions = { 4.0f, 6.0f, 8.0f, 16.0f, 2.0f/* test */ };

        recorder = GameObject.Find("Recorder").GetComponent<Recorder>();
        joypad = GameObject.Find("Hud").GetComponent<Joypad>();

        GameEngineSingleton<GameEngine>.Initialize();

        GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();

        GameEngineAds.OnShowInterstitial += OnShowInterstitial;
        GameEngineInput.onControllerDisconnected += OnControllerDisconnected;

        pp = GameEngineSingleton<PlayerProfile>.Instance;

        GameEngineSingleton<GameEngine>.Instance.location = "Game";
        hasCtrl = new int[] { -1, -1, -1, -1, -1 };
        // test without menu
        if (pp.selectedGameModeDefinition == null)
        {
            Debug.Log("*** test without menu ***");
            if (pp.selectedGameModeDefinition == null)
            {
                pp.selectedGameModeDefinition = defaultGameModeDefinition;
            }
            pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(x => x.name.Contains("Skillgame"));
            pp.demo = false;
            pp.level = 3;
            pp.autoRun = false;
            pp.time = 0;
            skipIntro = true;
            pp.players = 1;
            pp.playersTeam[0] = Team.Team1;
        }
        isTutor = pp.selectedGameModeDefinition.gameMode == GameMode.Tutorial;
        isFastGame = pp.selectedGameModeDefinition.gameMode == GameMode.QuickGame;
        isSpace = pp.selectedGameModeDefinition.gameMode == GameMode.Space;
        isShootout = pp.selectedGameModeDefinition.gameMode == GameMode.Shootout;
        isSeason = pp.selectedGameModeDefinition.gameMode == GameMode.Season;
        isParty = pp.selectedGameModeDefinition.partyMode;
        isSkillgame = pp.selectedGameModeDefinition.gameMode == GameMode.Skillgame;
        isMultiplayer = pp.players > 1;
        isRecordingSupported = pp.selectedGameModeDefinition.recordingSupported;

        if (isFastGame)
        {
            if (isParty)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>
                {
                    { "Type", "Quick Game Party" }
                }, "Play", "Quick Game Party");
            }
            else if (isMultiplayer)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>
                {
                    { "Type", "Quick Game Multiplayer" }
                }, "Play", "Quick Game Multiplayer");
            }
            else
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>
                {
                    { "Type", "Quick Game" }
                }, "Play", "Quick Game");
            }
        }
        if (isTutor)
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>
            {
                { "Type", "Tutorial" }
            }, "Play", "Tutorial");
        }
        else if (isShootout)
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>
            {
                { "Type", "Shootout" }
            }, "Play", "Shootout");
        }
        else if (isSkillgame)
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>
            {
                { "Type", "Skillgame" }
            }, "Play", "Skillgame");
        }
        if (isSeason)
        {
            if (pp.selectedGameModeDefinition.seasonDefinition.isEM)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>
                {
                    { "Type", "EM" }
                }, "Play", "EM");
            }
            if (pp.selectedGameModeDefinition.seasonDefinition.isLeague)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>
                {
                    { "Type", "League" }
                }, "Play", "League");
            }
            if (pp.selectedGameModeDefinition.seasonDefinition.isSeason)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>
                {
                    { "Type", "Season" }
                }, "Play", "Season");
            }
        }
        if (isFastGame || isTutor || isSeason)
        {
            string difficulty = "Easy";
            switch (pp.level)
            {
                case 1:
                    difficulty = "Normal";
                    break;
                case 2:
                    difficulty = "Hard";
                    break;
                case 3:
                    difficulty = "Pro";
                    break;
            }
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Settings", new Dictionary<string, object>
            {
                { "Running", !pp.autoRun ? "Manual" : "Automatic" },
                { "Time", ((int)timeOptions[pp.time]).ToString() + " min" },
                { "Difficulty", difficulty },
                { "Players", GameEngineSingleton<PlayerProfile>.Instance.players.ToString() + " players" }
            });
        }
        if (isTutor || isShootout || isSkillgame)
        {
            skipIntro = true;
        }
        if (pp.selectedTeam1 == null)
        {
            pp.selectedTeam1 = pp.teamDefinitions[0];
            pp.selectedTeam2 = pp.teamDefinitions[1];
        }
        // Picks one of five stadium scenes from the home team's number, for example team no 7
        // gives 7 % 5 + 1 = 3; Skillgame uses scene 10 and Space uses scene 0.
        int scene = pp.selectedTeam1.no % 5 + 1;
        if (!pp.homeMatch)
        {
            scene = pp.selectedTeam2.no % 5 + 1;
        }
        if (isSkillgame)
        {
            scene = 10;
        }
        else if (isSpace)
        {
            scene = 0;
        }
        GameObject locations = GameObject.Find("Locations");
        Location[] locationList = locations.transform.GetComponentsInChildren<Location>(true);
        Transform grid = null;
        // Only the chosen location's grid is kept as the field source. Its own renderer, or its
        // first child's, is hidden because it is replaced by the 20x10 tiles built below.
        foreach (Location location in locationList)
        {
            if (location.no == scene)
            {
                if (location.transform.childCount == 0)
                {
                    grid = location.transform;
                    location.gameObject.SetActive(false);
                }
                else
                {
                    grid = location.transform.GetChild(0);
                    location.transform.GetChild(0).gameObject.SetActive(false);
                }
            }
            else
            {
                location.gameObject.SetActive(false);
            }
        }
        int nx = 20;
        int nz = 10;
        // Throws if no Location has the chosen scene number, because grid is still null here.
        SpriteRenderer gridRenderer = grid.GetComponent<SpriteRenderer>();
        float gridSizeOutX = gridRenderer.sprite.bounds.size.x * grid.localScale.x;
        float divSizeOutX = gridSizeOutX / nx;
        float gridSizeOutZ = gridRenderer.sprite.bounds.size.y * grid.localScale.y;
        float divSizeOutZ = gridSizeOutZ / nz;
        // Cuts the field sprite into nx*nz sub-sprites placed edge to edge; each is scaled up by
        // 0.01 so that seams do not show between tiles.
        for (int x = 0; x < nx; x++)
        {
            for (int z = 0; z < nz; z++)
            {
                GameObject div = new GameObject("Field." + x + "." + z);
                div.transform.SetParent(locations.transform);
                div.transform.position = new Vector3(-gridSizeOutX * 0.5f + divSizeOutX * 0.5f + x * divSizeOutX, grid.position.y,
                    -gridSizeOutZ * 0.5f + divSizeOutZ * 0.5f + z * divSizeOutZ);
                div.transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
                div.transform.localScale = new Vector3(grid.localScale.x + 0.01f, grid.localScale.y + 0.01f, grid.localScale.z + 0.01f);
                div.AddComponent<SpriteRenderer>();
                SpriteRenderer spriteRenderer = div.GetComponent<SpriteRenderer>();
                spriteRenderer.sortingOrder = gridRenderer.sortingOrder;
                float rectSizeX = gridRenderer.sprite.rect.width / nx;
                float rectSizeY = gridRenderer.sprite.rect.height / nz;
                Rect rect = new Rect(x * rectSizeX, z * rectSizeY, rectSizeX, rectSizeY);
                spriteRenderer.sprite = Sprite.Create(gridRenderer.sprite.texture, rect, new Vector2(0.5f, 0.5f));
                spriteRenderer.material = gridRenderer.material;
            }
        }

        // Stick 0 is the scene template; the other 21 sticks are clones of it.
        stick = new Stick[sticks];
        stick[0] = GameObject.Find("Stickman").GetComponent<Stick>();
        for (int ki = 0; ki < sticks; ki++)
        {
            if (ki != 0)
            {
                stick[ki] = Instantiate(stick[0]);
            }
            stick[ki].KI = ki;
            // Staggers the sticks' life and AI timers by 15 ms each, so the 22 sticks do not all
            // re-evaluate in the same frame.
            stick[ki].life = ki * 0.015f;
            stick[ki].timerEvalRun = ki * 0.015f;
            // KI 0..10 are Team1 and 11..21 are Team2; Team2 faces the other way (180 degrees).
            stick[ki].team = (ki > 10 ? Team.Team2 : Team.Team1);
            stick[ki].rot3d = (stick[ki].team != Team.Team1 ? 180 : 0);
            // Special modes field only a subset of sticks; the others stay inactive and stand as
            // spectators.
            stick[ki].active = !isSpace && !isTutor && !isSkillgame;
            if (isSpace)
            {
                switch (ki)
                {
                    case 0: case 2: case 3: case 8: case 9: case 11: case 13: case 14: case 19: case 20:
                        stick[ki].active = true;
                        break;
                }
            }
            else if (isTutor)
            {
                if (ki == 5 || ki == 6 || ki == 8 || ki == 9 || ki == 10 || ki == 11 || ki == 13 || ki == 14)
                {
                    stick[ki].active = true;
                }
            }
            else if (isSkillgame)
            {
                if (ki == 9)
                {
                    stick[ki].active = true;
                }
            }
            stick[ki].name = "Stickman/" + stick[ki].team + "/KI:" + stick[ki].KI;
            stick[ki].doStand();
            if (isRecordingSupported)
            {
                recorder.AddObject(stick[ki].transform, RecordObject.RecordFlags.RecordDefaults);
                recorder.AddObject(stick[ki].visualParts, RecordObject.RecordFlags.RecordDefaults);
                recorder.AddObject(stick[ki].arrow, RecordObject.RecordFlags.RecordDefaults | RecordObject.RecordFlags.RecordRenderer);
                recorder.AddObject(stick[ki].control, RecordObject.RecordFlags.RecordDefaults | RecordObject.RecordFlags.RecordRenderer);
            }
        }
        ball = GameObject.Find("Ball").GetComponent<Ball>();

        cameraMove = mainCamera.GetComponent<CameraMove>();
        cameraMove.transform.position = new Vector3(0.0f, cameraMove.basePos.y * 1.4f, cameraMove.basePos.z * 1.4f);
        cameraGoal1.gameObject.SetActive(false);
        cameraGoal2.gameObject.SetActive(false);

        pref_goalie = new float[3];
        pref_defense = new float[3];
        pref_offense = new float[3];

        // Difficulty bonus that lifts the AI skill values; team ratings of 0..100 map onto 0..0.6
        // on top of it. For example, a rating of 80 at level 2 gives 0.8 * 0.6 + 0.38 = 0.86.
        float k = 0.2f;
        if (pp.level == 1)
        {
            k = 0.25f;
        }
        if (pp.level == 2)
        {
            k = 0.38f;
        }
        if (pp.level == 3)
        {
            k = 0.50f;
        }
        pref_goalie[1] = pp.selectedTeam1.goal / 100.0f * 0.6f + k;
        pref_defense[1] = pp.selectedTeam1.defense / 100.0f * 0.6f + k;
        pref_offense[1] = pp.selectedTeam1.offense / 100.0f * 0.6f + k;
        pref_goalie[2] = pp.selectedTeam2.goal / 100.0f * 0.6f + k;
        pref_defense[2] = pp.selectedTeam2.defense / 100.0f * 0.6f + k;
        pref_offense[2] = pp.selectedTeam2.offense / 100.0f * 0.6f + k;

        // Extra time and a shootout apply only to non-party quick games and to season knockout
        // rounds.
        overtime = (isFastGame && !isParty) || (isSeason && GameEngineSingleton<SeasonManager>.Instance.isKOPhase(pp.selectedGameModeDefinition.seasonDefinition, pp.selectedTeam1));

        GameEngineSingleton<GameEngineAudio>.Instance.audioListener = GetComponent<AudioListener>();

        GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1.0f;

        logText = string.Empty;

        // The stat arrays are indexed by (int)Team, so index 0 (NotSet) is unused and 1 and 2 are
        // the teams.
        stat_score = new int[3];
        stat_ball = new int[3];
        stat_shots = new int[3];
        stat_passes = new int[3];
        stat_passok = new int[3];
        stat_corner = new int[3];
        stat_penalty = new int[3];

        intro = 1;
        // Game-clock units per frame at 60 fps; with 4 minutes chosen, timeStep is 22.5, so 90
        // game minutes pass in 4 real minutes.
        timeStep = 90 / timeOptions[pp.time];

        // Must be built before preparePeriod, because distance() reads the table.
        InitDistanceTable();

        preparePeriod();

        hud.ShowPenaltyScore(false);

        if (isSkillgame)
        {
            prepareSkillgame();
        }
        else if (!isShootout)
        {
            prepareKickoff();
        }
        else
        {
            // Shootout mode skips straight to period 5 and puts the players on their penalty spots
            // at once.
            period = 5;
            preparePenalty();
            hud.ShowPenaltyScore(true);
            shootout = 1;
            foreach (var aStick in stick)
            {
                aStick.basePos = aStick.pos3d = aStick.runTo;
            }
        }

        if (skipIntro)
        {
            intro = 0;
            foreach (var aStick in stick)
            {
                aStick.pos3d = aStick.basePos;
            }
            GameObject.Find("TeamFlagLeft").SetActive(false);
            GameObject.Find("TeamFlagRight").SetActive(false);
        }

        if (isRecordingSupported)
        {
            for (int ki = 0; ki < sticks; ki++)
            {
                foreach (var bodyPart in stick[ki].animatedCharacter.ragdollBodyParts)
                {
                    recorder.AddObject(bodyPart.transform, RecordObject.RecordFlags.RecordDefaults);
                }
            }
            recorder.AddObject(ball.transform, RecordObject.RecordFlags.RecordDefaults | RecordObject.RecordFlags.RecordRenderer);
            recorder.AddObject(ball.shadow1.transform, RecordObject.RecordFlags.RecordDefaults);
            recorder.AddObject(ball.shadow2.transform, RecordObject.RecordFlags.RecordDefaults);
            recorder.AddObject(mainCamera.transform, RecordObject.RecordFlags.RecordDefaults);
        }
    }

    /// <summary>
    /// True while any set piece (kick-off, goal kick, corner, throw-in, foul, penalty or shootout)
    /// is in progress.
    /// </summary>
    public bool isSpecial
    {
        get
        {
            return (kickoff != 0 || goalkick != 0 || corner != 0 || throwin != 0 || foul != 0 || penalty != 0 || shootout != 0);
        }
    }

    public bool isGameRunning
    {
        get
        {
            return (!isSpecial && out_ == 0 && goal == 0);
        }
    }

    void Update()
    {
        // All timers advance before the intro and skill-game early returns, so they keep
        // running in those phases too.
        timer += deltaTime;
        timerSound += deltaTime; // Sound timer
        life += deltaTime;
        timeSincePrepareKickoff += deltaTime;

        if (pp.autoRun)
        {
            joypad.showControls = false;
            getAutoRunTouch();
        }

        // While the intro runs, nothing else is updated.
        if (intro != 0)
        {
            doIntro();
            return;
        }

        if (isSkillgame)
        {
            showSkillgameInfo();
            moveCamera();
            updateSkillgame();
            return;
        }

        if (!playbackModeActive)
        {
            if (isTutor)
            {
                ShowTutor();
            }
            else if (pp.level == 0 && !isShootout)
            {
                ShowEasyGameInfo();
            }
            // Order matters: goals and outs found in checkBall are acted on by gameStarters in
            // the next frame, and updateTime reads the state that updateSticks has just set.
            moveCamera();
            gameStarters();
            checkBall();
            changeControl();
            handlePenalty();
            updateSticks();
            updateTime();
            endPeriodAndGame();
            // Recording starts only 1 s after a kick-off is prepared; prepareKickoff resets
            // the recorder.
            if (isRecordingSupported && !IsPause() && timeSincePrepareKickoff >= 1)
            {
                recordedFrame = true;
                recorder.Record(time, deltaTime);
            }
        }
    }

    /// <summary>
    /// Dribbling pins the ball in the physics step so that the ball follows the stick's animated
    /// feet.
    /// </summary>
    void FixedUpdate()
    {
        DribbelBall();
    }

    /// <summary>
    /// The frame is closed after all Update calls have run, so every recorded object is captured in
    /// the same frame.
    /// </summary>
    public void LateUpdate()
    {
        if (recordedFrame && isRecordingSupported)
        {
            recordedFrame = false;
            recorder.RecordNextFrame();
        }
    }

    public void TestPhysic()
    {
        if (hasBall != -1)
        {
            stick[hasBall].doFaint();
            getBall = -1;
            hadBall = hasBall;
            hasBall = -1;
            timer = 0.0f;
        }
    }

    Ball[] balls;
    int testBall;
    int testInx;

    void Tests()
    {
        // Camera

        cameraMove.Follow(ball.gameObject, 0.0f, cameraMove.basePos.y, cameraMove.basePos.z);

        // Ball physic test

        if (balls == null)
        {
            balls = new Ball[32];
            balls[0] = ball;
            for (int i = 1; i < 32; i++)
            {
                balls[i] = Instantiate(ball);
            }
            for (int i = 1; i < 16; i++)
            {
                balls[i].reset(-30.0f, 0.0f, -10.0f + i * 1.5f);
            }
            for (int i = 16; i < 32; i++)
            {
                balls[i].reset(-25.0f, 0.0f, -10.0f + (i - 16) * 1.5f);
            }
        }

        if (life >= 1.2f && testBall < 32)
        {
            balls[testBall++].shotTo(-45.0f, rnd(-2.2f, 2.2f), 1.8f, false, false);
            life = 0.0f;
        }
    }

    /// <summary>
    /// Object state is saved before a replay and restored after it, so the live match continues
    /// unchanged.
    /// </summary>
    public void OnPlayback(bool playbackMode)
    {
        if (playbackMode)
        {
            recorder.SaveObjects();
            for (int ki = 0; ki < sticks; ki++)
            {
                stick[ki].OnPlayback(playbackMode);
            }
            ball.OnPlayback(playbackMode);
            audioSourceDance.Stop();
        }
        else
        {
            recorder.RestoreObjects();
            for (int ki = 0; ki < sticks; ki++)
            {
                stick[ki].OnPlayback(playbackMode);
            }
            ball.OnPlayback(playbackMode);
        }
        playbackModeActive = playbackMode;
    }

    void moveCamera()
    {
        // Sideways camera lead; during a kick-off it decays toward zero.
        if (kickoff != 0)
        {
            cameraShiftX *= 0.5f;
        }
        else if (hadBall != -1)
        {
            float dir = -side;
            // The lead decays while the carrier runs back; Team2 attacks the other way.
            if (((stick[hadBall].team == Team.Team1) == (dir > 0) && stick[hadBall].runDir.x < 0) ||
                ((stick[hadBall].team == Team.Team1) == (dir < 0) && stick[hadBall].runDir.x > 0))
            {
                cameraShiftX *= 0.25f;
            }
            else
            {
                cameraShiftX += (stick[hadBall].team != Team.Team1 ? -0.5f : 0.5f) * dir;
            }
        }
        // The lead is capped at 12 units either way.
        cameraShiftX = Mathf.Clamp(cameraShiftX, -12.0f, 12.0f);
        if (won != Team.NotSet && timer > 2)
        {
            // At the end of the match the camera follows a winning midfielder, stick 6 or stick
            // 17.
            cameraMove.Follow(won == Team.Team1 ? stick[6].gameObject : stick[17].gameObject, 0.0f, cameraMove.basePos.y, cameraMove.basePos.z);
        }
        else if (penalty != 0 || shootout != 0 || won != Team.NotSet)
        {
            cameraMove.Follow(ball.gameObject, 0.0f, cameraMove.basePos.y, cameraMove.basePos.z);
        }
        else if (goal != 0)
        {
            if (cameraMove.follow != null)
            {
                // Chooses the goal camera at the end where the goal fell, from the scoring team
                // and the current side.
                Camera camGoal = (goal == 1 && side == -1) || (goal == 2 && side == 1) ? cameraGoal2 : cameraGoal1;
                cameraMove.TransformTo(camGoal.transform);
            }
        }
        else
        {
            cameraMove.Follow(ball.gameObject, cameraShiftX, cameraMove.basePos.y, cameraMove.basePos.z);
        }
    }

    void checkBall()
    {
        // Goal and out detection runs only while no goal, out, period end or throw-in is pending.
        if (goal == 0 && out_ == 0 && end == 0 && throwin == 0)
        {
            // Who touched the ball before it went out
            if (hadBall != -1)
            {
                lastTouch = hadBall;
            }
            // Before anyone has touched the ball, stick 0 is treated as the last touch, so the
            // team lookups below never index -1.
            if (lastTouch == -1)
            {
                lastTouch = 0;
            }
            // Check goal on x-axis
            if (Mathf.Abs(ball.x) > HALFX + 0.375f)
            {
                // Goal
                if (Mathf.Abs(ball.x) <= HALFX + GOALX && Mathf.Abs(ball.z) <= GOALZ && ball.y <= GOALY)
                {
                    if (shootout == 0)
                    {
                        // The scoring team depends on which end the ball is at and which side
                        // Team1 is playing to in this period.
                        goal = (side == -1 && ball.x > 0) || (side == 1 && ball.x < 0) ? 1 : 2;
                    }
                    else
                    {
                        // In a shootout the goal goes to the shooting team.
                        goal = penalty;
                    }
                    timerSound = 0.0f;
                }
                // Out
                else if (shootout == 0)
                {
                    // If the attacking team touched it last, it is a goal kick for the defenders;
                    // otherwise it is a corner for the attackers.
                    if (side == -1 && ball.x > 0) out_ = stick[lastTouch].team != Team.Team1 ? (int)Out.Corner1 : (int)Out.Goalkick2;
                    if (side == -1 && ball.x < 0) out_ = stick[lastTouch].team != Team.Team2 ? (int)Out.Corner2 : (int)Out.Goalkick1;
                    if (side == +1 && ball.x < 0) out_ = stick[lastTouch].team != Team.Team1 ? (int)Out.Corner1 : (int)Out.Goalkick2;
                    if (side == +1 && ball.x > 0) out_ = stick[lastTouch].team != Team.Team2 ? (int)Out.Corner2 : (int)Out.Goalkick1;
                }
                if (out_ == (int)Out.Corner1 || out_ == (int)Out.Corner2) PlayWhistle(Whistle.KickOff);
            }
            // Check throw-in on z-axis
            if (ball.z > HALFZ + 0.25f || ball.z < -(HALFZ + 0.25f))
            {
                if (shootout == 0)
                {
                    // The throw-in goes to the team that did not touch the ball last.
                    out_ = lastTouch != -1 && stick[lastTouch].team != Team.Team1 ? (int)Out.Throwin1 : (int)Out.Throwin2;
                }
            }

            // The Space mode has no outs.
            if (isSpace) out_ = 0;

            // Do out or goal
            if (out_ != 0 || goal != 0)
            {
                timer = 0.0f;
                outPos.Set(ball.x, 0, ball.z);

                // Freezes AI running until the restart.
                for (int ki = 0; ki < sticks; ki++)
                {
                    stick[ki].dontRun = true;
                }

                if (goal != 0)
                {
                    if (penalty == 1)
                    {
                        stat_score[1]++;
                        if (!pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer && !isSkillgame)
                        {
                            // Achievements are queued and unlocked at the next kick-off; they are
                            // only given in single-player modes with a real match.
                            unlockAchievementAtNextKickoff = Defs.achievementPenaltyGoal;
                        }
                    }
                    else if (penalty == 2)
                    {
                        stat_score[2] += 1;
                    }
                    else if (goal == 1)
                    {
                        stat_score[1]++;
                        if (!pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer && !isSkillgame)
                        {
                            if (stat_score[1] == 1)
                            {
                                unlockAchievementAtNextKickoff = Defs.achievementFirstGoal;
                            }
                            else if (stat_score[1] == 3)
                            {
                                unlockAchievementAtNextKickoff = Defs.achievement3GoalsInGame;
                            }
                            else if (stat_score[1] == 5)
                            {
                                unlockAchievementAtNextKickoff = Defs.achievement5GoalsInGame;
                            }
                        }
                    }
                    else if (goal == 2)
                    {
                        stat_score[2] += 1;
                    }
                    // Count party goals
                    if (isParty && goal == 1)
                    {
                        pp.partyPlayer.goalsSelfRound += 1;
                        pp.partyPlayer.goalsSelfTotal += 1;
                    }
                    else if (isParty && goal == 2)
                    {
                        pp.partyPlayer.goalsOtherRound += 1;
                        pp.partyPlayer.goalsOtherTotal += 1;
                    }
                    if (isParty)
                    {
                        GameEngineSingleton<GameEngineStorage>.Instance.Save();
                    }
                    if (isSpace)
                    {
                        PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero);
                    }
                    else if (!isTutor)
                    {
                        PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero);
                        if (!isShootout && shootout == 0)
                        {
                            // The dance music is also recorded, so that the replay plays it.
                            audioSourceDance.PlayDelayed(1.0f);
                            recorder.RecordAudioClip(audioSourceDance.clip, 1.0f);
                        }
                    }
                }
                if (out_ == (int)Out.Goalkick1 || out_ == (int)Out.Goalkick2)
                {
                    if (!isTutor && !isSpace) PlayRecordableAudioClip(audioClipCrowdAuuu, Vector3.zero);
                }
            }
        }
        // Check hit post
        if (ball.hitPole && isGameRunning)
        {
            ball.hitPole = false;
            if (!isTutor && !isSpace) PlayRecordableAudioClip(audioClipCrowdAuuu, Vector3.zero);
            // Ball is free, the last player who had the ball touched it last
            if (hadBall != -1) lastTouch = hadBall;
            getBall = -1; hasBall = -1; hadBall = -1;
        }
    }

    void gameStarters()
    {
        // Called for its side effect of setting joypad.currentJoypad to the ball holder's
        // controller.
        HasCtrl(hasBall);
        if (goal != 0 && end == 0)
        {
            if (timer > 2.0f)
            {
                endCam(Reason.Goal);
            }
            Team withCtrl = Team.NotSet;
            // The restart button is limited to the conceding team only when humans play on both
            // teams; otherwise any button counts.
            if (HasPlayers(Team.Team1) && HasPlayers(Team.Team2))
            {
                withCtrl = (Team)goal;
            }
            // Restarts after 15 s, or when a button is pressed after 1 s.
            if (timer > 15.0f || (timer > 1.0f && joypad.ButtonPush(0, true, withCtrl)))
            {
                endCam(Reason.Goal);
                if (shootout == 0) prepareKickoff();
            }
        }
        if (out_ != 0 && end == 0)
        {
            // Latest after the waiting time the out play is started
            float waitBeforeStartingRetaking = out_ != (int)Out.Throwin1 && out_ != (int)Out.Throwin2 ? 3.0f : 1.0f;
            Team withCtrl = Team.NotSet;
            if (out_ == (int)Out.Goalkick1 || out_ == (int)Out.Corner1 || out_ == (int)Out.Throwin1)
            {
                withCtrl = Team.Team1;
            }
            else
            {
                withCtrl = Team.Team2;
            }
            // Do out play for corner, goal kick, or throw-in
            if (timer > waitBeforeStartingRetaking || (timer > 1.0f && joypad.ButtonPush(0, true, withCtrl)))
            {
                if (out_ == (int)Out.Goalkick1 || out_ == (int)Out.Goalkick2)
                {
                    endCam(Reason.OutGoal);
                    prepareGoalkick();
                }
                else if (out_ == (int)Out.Corner1 || out_ == (int)Out.Corner2)
                {
                    endCam(Reason.OutCorner);
                    prepareCorner();
                }
                else if (out_ == (int)Out.Throwin1 || out_ == (int)Out.Throwin2)
                {
                    endCam(Reason.OutThrowin);
                    prepareThrowin();
                }
            }
        }
        if (foul != 0 && end == 0)
        {
            // Jumps the timer forward by 0.5 s so that the whistle plays only once in this window.
            if (timer > 0.25f && timer < 0.75f)
            {
                timer += 0.5f;
                PlayWhistle(Whistle.Intervention);
            }
            if (timer > 1.0f)
            {
                endCam(Reason.Foul);
            }
            if (timer > 2.5f)
            {
                // foul holds the fouling team, so the penalty goes to the other team.
                penalty = (foul == 1 ? 2 : 1);
                preparePenalty();
            }
        }
        // Restart in tutorial as soon as team 2 is too close to team 1 goal
        if (isTutor && hadBall != -1 && stick[hadBall].team == Team.Team2 && ball.x < -15.0f)
        {
            prepareKickoff();
        }
        // Starting the camera is a no-op in this class.
        if (kickoff != 0 || penalty != 0)
        {
            if (timer > 0.9f)
            {
                startCam();
            }
        }
        // Fires once: the timer is moved past the 1.0..1.5 window straight away.
        if (kickoff != 0 && timer >= 1.0f && timer < 1.5f)
        {
            timer = 1.5f;
            start = 1;
            joypad.ButtonReset(0, true);
            PlayWhistle(Whistle.KickOff);
        }
        // From the second period on, a button press puts the players on their kick-off spots at
        // once.
        if (period > 1 && kickoff != 0 && start == 0 && joypad.ButtonPush(0, true, Team.NotSet))
        {
            // Players not needed to run into kickoff positions
            foreach (var aStick in stick)
            {
                aStick.pos3d = aStick.runTo;
            }
        }
        if (kickoff != 0 || goalkick != 0 || corner != 0 || throwin != 0 || penalty != 0)
        {
            // Player with the ball not yet arrived
            if (distToRunTo(hasBall) > 0.5f)
            {
                timer = 0.0f;
            }
            // Early presses are cleared so that a press carried over does not take the set piece
            // at once.
            if ((!pp.demo && timer <= 0.5f) || (!HasCtrl(hasBall) && timer <= 2) || (start == 0 && penalty == 0))
            {
                joypad.ButtonReset(0, false);
                touchEndNodeSpace = Vector3.zero;
            }
            else if (pp.demo || !HasCtrl(hasBall) || timer > 10.0f)
            {
                // Forces button 1 for the AI, for demo games, or after 10 s of waiting.
                joypad.button1 = -1;
            }

        }
        // Penalty step 0 waits until both the taker (who + 9) and the defending goalkeeper
        // (11 - who) are on their spots, then whistles and moves to step 1.
        if (penalty != 0 && penaltyStep == 0)
        {
            joypad.ButtonReset(0, false);
            touchEndNodeSpace = Vector3.zero;
            // Wait until penalty player arrives
            int who = penalty == 1 ? 0 : 11;
            int taker = who + 9;
            if (distToRunTo(11 - who) < 0.5f && distToRunTo(taker) < 0.5f)
            {
                penaltyStep = 1;
            }
            if (penaltyStep == 1)
            {
                PlayWhistle(Whistle.KickOff);
            }
            timer = 0.0f;
            out_ = 0;
        }
    }

    void PlayWhistle(Whistle whistle)
    {
        PlayWhistle(whistle, Vector3.zero);
    }

    void PlayWhistle(Whistle whistle, Vector3 point)
    {
        switch (whistle)
        {
            case Whistle.GameEnd:
                PlayRecordableAudioClip(audioClipWhistleEnd, point);
                break;
            case Whistle.KickOff:
                PlayRecordableAudioClip(audioClipWhistle[0], point);
                break;
            case Whistle.Intervention:
                // Index 0 is the kick-off whistle. About 90% of interventions use a random one of
                // the others; Range(1, Length - 1) never picks the last clip.
                int inx = 0;
                if (GameEngineMath.GetRandomBool(90)) // Mostly use one of the short whistles
                {
                    int totalNumber = audioClipWhistle.Length;
                    inx = UnityEngine.Random.Range(1, totalNumber - 1);
                }
                AudioClip audioClip = audioClipWhistle[inx];
                PlayRecordableAudioClip(audioClip, point);
                break;
        }
    }

    void changeControl()
    {
        pp = GameEngineSingleton<PlayerProfile>.Instance;
        for (int i = 0; i < pp.players; i++)
        {
            if (pp.playersTeam[i] == Team.NotSet) continue;
            // Control does not switch while this player's stick is the pass receiver.
            if (hasCtrl[i] == getBall) continue;
            joypad.currentJoypad = i;
            bool changeCtrl = false;
            if (start != 0 && joypad.ButtonPushEnd(1))
            {
                // A short tap between about 33 ms and 0.5 s on button 1 asks for a switch; longer
                // presses do not count.
                changeCtrl = joypad.buttonPressTime > 0.0333f && joypad.buttonPressTime < 0.5f;
            }
            if (!isMultiplayer)
            {
                evalCtrl += deltaTime;
            }
            // In single-player, control also moves to a better-placed stick after 2 s.
            if (hasBall != hasCtrl[i] && (evalCtrl >= 2.0f || changeCtrl))
            {
                if (penalty == 0)
                {
                    float dir = side * -1;
                    if (pp.playersTeam[i] == Team.Team2) dir = -dir;
                    float oldDist = 9999f;
                    int newCtrl = -1;
                    int team = pp.playersTeam[i] == Team.Team1 ? 0 : 11;
                    // Keepers (KI 0 and 11) are never chosen.
                    for (int ki = 1 + team; ki < 11 + team; ki++)
                    {
                        if (!stick[ki].active) continue;
                        if (changeCtrl && HasCtrl(ki, false)) continue;
                        float dist = distToBall(ki);
                        if (hasBall != -1)
                        {
                            if (stick[hasBall].team != pp.playersTeam[i])
                            { // Prefer players between ball and own goal
                                // When defending, sticks ahead of the ball get HALFX added, which
                                // favours those between the ball and the own goal.
                                if (stick[ki].pos3d.x * dir > ball.x * dir && dist > 1)
                                {
                                    dist += HALFX;
                                }
                            }
                            else
                            { // Prefer players ahead of the ball
                                // When attacking, sticks not at least one block ahead of the ball
                                // get HALFZ added.
                                if (stick[ki].pos3d.x * dir < ball.x * dir + BLOCKX * 1)
                                {
                                    dist += HALFZ;
                                }
                            }
                        }
                        // Prefer players closer to the middle than the ball
                        if (Mathf.Abs(stick[ki].pos3d.z) > Mathf.Abs(ball.z))
                        {
                            dist += (Mathf.Abs(stick[ki].pos3d.z - ball.z) * 2.0f);
                        }
                        if (dist < oldDist)
                        {
                            oldDist = dist;
                            newCtrl = ki;
                        }
                    }
                    if (newCtrl != -1)
                    {
                        SetCtrl(newCtrl, i);
                    }
                    if (!pp.autoRun)
                    {
                        if (changeCtrl) joypad.ButtonReset(0, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs each frame after the kick (penaltyStep of 2 or more) and resolves the keeper's save,
    /// the shootout result and the return to play.
    /// </summary>
    void handlePenalty()
    {
        if (penalty != 0 && penaltyStep >= 2)
        {
            penaltyStep++;
            // who is the defending keeper: stick 11 when Team1 shoots, stick 0 when Team2 shoots.
            int who = penalty == 1 ? 11 : 0;
            bool penaltyChearDone = false;
            // Goal keeper stops the ball
            if (!penaltyChearDone &&
                Mathf.Abs(stick[who].pos3d.x - ball.x) < BLOCKX * 0.08f &&
                Mathf.Abs(stick[who].pos3d.z - ball.z) < BLOCKX * 0.25f)
            {
                // Reverses the ball, at 20% speed, only while it is still moving into the goal.
                if ((ball.x > 0 && ball.accX > 0) || (ball.x < 0 && ball.accX < 0))
                {
                    ball.accX *= -0.2f;
                }
                penaltyChearDone = true;
                if (chearer == -1)
                {
                    PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
                    PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
                }
            }
            // Shootout
            if (chearer == -1 && shootout != 0)
            {
                // Goal or missed shot
                if (ball.flyTime >= 1.0f || goal != 0 || penaltyChearDone || out_ != 0 || ball.x > 45.5f)
                {
                    if (goal == 0)
                    {
                        PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero);
                        out_ = (int)Out.PenaltyMiss;
                    }
                    hud.SetPenaltyResult(
                        penalty,
                        goal != 0,
                        (shootout - 1) / 2);
                    // The keeper (0 or 11) celebrates a save; the kick-off forward (9 or 20)
                    // celebrates a goal.
                    chearer = goal == 0 ? (penalty == 1 ? 11 : 0) : (penalty == 1 ? 9 : 20);
                    timer = 0;
                    if (stick[chearer].role != Role.Goal)
                    {
                        if (shootout != 0)
                        {
                            RunToBase(chearer);
                        }
                        else
                        {
                            stick[chearer].runTo.z -= 10;
                            for (int ki = 0; ki < sticks; ki++)
                            {
                                if (goal != 0 && stick[ki].team == (Team)penalty && stick[ki].role != Role.Goal)
                                {
                                    stick[ki].runTo = stick[chearer].pos3d;
                                    stick[ki].runTo.z -= 5;
                                }
                                else
                                {
                                    RunToBase(ki);
                                }
                            }
                        }
                    }
                }
            }
            // Back to normal play after a penalty
            if (shootout == 0)
            {
                if (ball.flyTime >= 1.0f || ball.hitPole || penaltyChearDone)
                {
                    joypad.Reset();
                    penalty = 0;
                }
            }
            // Next shot of the shootout
            if (shootout != 0)
            {
                // After 2.8 s of flight the next shot is set up; period alternates the shooting
                // team.
                if (ball.flyTime > 2.8f)
                {
                    period++;
                    preparePenalty();
                    shootout++;
                }
            }
        }
    }

    void updateSticks()
    {
        // Find stick I can pass the ball to
        passTarget = -1;
        // The pass target is only shown for human-controlled carriers.
        if (HasCtrl(hasBall) && penalty == 0)
        {
            passTarget = StickOnUserPassline(hasBall);
        }
        // Only while an out or goal is pending, a ball that was held still at the end of the last
        // frame is sent on along its direction.
        if (ball.fixedPos != Vector3.zero)
        {
            if (out_ != 0 || goal != 0)
            {
                ball.setAcceleration(ball.dir.x * 20.0f, 0.0f, ball.dir.z * 20.0f);
            }
        }
        // fixedPos is cleared each frame; setting it again below (by throw-in or keeper) pins the
        // ball for this frame.
        ball.fixedPos = Vector3.zero;
        for (int ki = 0; ki < sticks; ki++)
        {
            if (!stick[ki].active)
            {
                // Spectator mode
                int[] specRow = new int[] { 4, 1, 8, 3, 6, 3, 7, 2, 9, 5, 4, 8, 3, 7, 1, 4, 6, 2, 9, 5, 2, 3, 0, 0, 0 };
                // Inactive sticks stand in a row along the touchline; specRow only gives the row a
                // slight stagger.
                stick[ki].pos3d.x = -18.2f + ki * 5.0f * 0.35f - specRow[ki] * 5.0f * 0.02f;
                stick[ki].pos3d.z = -30.0f + specRow[ki] * 5.0f * 0.02f +
                    (!isTutor ? (!isSpace ? 0.0f : -1.75f) : 1.75f);
                stick[ki].runTo = stick[ki].pos3d;
                stick[ki].doStand();
            }
            else
            {
                // Players are controlled by the intro
                if (intro != 0)
                {
                    continue;
                }

                // After a penalty shot
                if (chearer != -1)
                {
                    if (ki == chearer && CCRANDOM_0_1() < 0.1f)
                    {
                        stick[ki].doChear(0);
                    }
                }
                else if (goal != 0) // Goal celebration
                {
                    if (!isTutor)
                    {
                        if (ki == 0 && timerSound > 4)
                        {
                            timerSound = 0;
                            if (isSpace)
                            {
                                PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero);
                            }
                            else
                            {
                                PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
                            }
                        }
                        stick[ki].dontRun = false;
                        // Only outfield players of the scoring team celebrate, in a group near the
                        // goal that was scored on.
                        if (stick[ki].team == (Team)goal && stick[ki].role != Role.Goal)
                        {
                            if (stick[ki].life > 1.0f)
                            {
                                stick[ki].life = 0.0f;
                                stick[ki].runTo.Set(
                                    (ball.x < 0 ? -1 : +1) * (HALFX - BLOCKX * 1.5f) + Mathf.Sin(stick[ki].KI) * 5 * 1.0f,
                                    0.0f,
                                    -(BLOCKZ * 2) + Mathf.Sin(stick[ki].KI * 1.2f) * 5 * 1.0f * 0.5f);
                                if (goalChearType != 0 && distToRunTo(ki) < 5)
                                {
                                    stick[ki].doChear(goalChearType);
                                }
                            }
                            if (goalChearType == 0 && CCRANDOM_0_1() < 0.035f)
                            {
                                stick[ki].doChear(0);
                            }
                        }
                        else
                        {
                            stick[ki].dontRun = true;
                            stick[ki].defend = 0.0f;
                            RunToBase(ki);
                        }
                    }
                    else
                    {
                        stick[ki].dontRun = true;
                        stick[ki].defend = 0.0f;
                        RunToBase(ki);
                    }
                }
                else
                {
                    // Dont play after the end of the game
                    if (end != 0)
                    {
                        continue;
                    }

                    // Normal Game AI

                    if (isSpecial)
                    {
                        SpecialAI(ki);
                    }
                    else
                    {
                        // Players not needed to run when waiting an out event
                        if (out_ == 0)
                        {
                            // While an out is pending, the AI does not move the sticks.
                            GameAI(ki);
                        }
                    }

                    // But always intercept
                    if (!isSpecial && stick[ki].faint == 0 && stick[ki].trip == 0 && stick[ki].standup == 0 && stick[ki].goaljump == 0 && stick[ki].pass == 0 && stick[ki].kick == 0 && stick[ki].throwin == 0)
                    {
                        Intercept(ki);
                    }
                }
            }
        }
        if (!isSpecial && out_ == 0 && goal == 0 && end == 0 && hasBall == -1)
        {
            GoForBall();
        }
        if (!isSpecial && out_ == 0 && goal == 0 && end == 0 && hasBall != -1)
        {
            Defend();
        }
    }

    void updateTime()
    {
        if (hadBall != -1)
        { // Count ball possession for stats
            if (start > 0 && end == 0)
            {
                // Possession is counted in frames, not seconds.
                stat_ball[(int)stick[hadBall].team]++;
            }
        }
        if (start == 0 || end != 0 || isTutor || shootout != 0 || IsPause())
        {
            // Time stands still
        }
        else if (isGameRunning)
        {
            time += timeStep * deltaTimeFactor;
            deltaTimeForAnalyticsSum += deltaTime;
            deltaTimeForAnalyticsCount++;
        }
        else
        {
            // With play stopped the clock runs at real speed (1 unit per 60 fps frame) instead of
            // timeStep.
            time += 1.0f * deltaTimeFactor;
        }
        // End of the first period, add extra time
        if (period == 1 && end == 0 && time >= (45.0f + timeAdd) * 3600.0f)
        {
            if (timeAdd == 0)
            {
                timeAdd = (int)(period + CCRANDOM_0_1() * 3.99f);
            }
            else
            {
                end = 1;
                timer = 0.0f;
                kickoff = goalkick = corner = throwin = foul = penalty = 0;
                time = (45.0f + timeAdd) * 3600.0f;
                PlayWhistle(Whistle.KickOff);
            }
        }
        // Period ends in minutes: 45, 90, 105, 120; index 0 is unused.
        float[] periodEnd = { 0.0f, 45.0f, 90.0f, 105.0f, 120.0f };
        if (2 <= period && period <= 4 && end == 0 && time >= (periodEnd[period] + timeAdd) * 3600.0f)
        {
            if (timeAdd == 0)
            {
                if (period == 2)
                {
                    timeAdd = (int)(period + CCRANDOM_0_1() * 3.99f);
                }
                else
                {
                    // Extra-time periods get 1 or 2 added minutes.
                    timeAdd = (int)(1 + CCRANDOM_0_1() * 1.99f);
                }
            }
            else
            {
                end = 1;
                timer = 0.0f;
                timerSound = 0.0f;
                kickoff = goalkick = corner = throwin = foul = penalty = 0;
                time = (periodEnd[period] + timeAdd) * 3600.0f;
                // Game end: no overtime, or no draw after regular time or overtime
                if (!overtime || (period == 2 && stat_score[1] != stat_score[2]) || (period == 4 && stat_score[1] != stat_score[2]))
                {
                    PlayWhistle(Whistle.GameEnd);
                    endMatch = 1;
                }
                // Overtime or shootout needed
                else
                {
                    PlayWhistle(Whistle.KickOff);
                }
            }
        }
        // Period 5 and on is the shootout.
        if (period >= 5 && (goal != 0 || out_ != 0))
        {
            bool findMatchEnd = false;
            // Early decision after shot 6: the score is compared with the shots each team still
            // has left from its five.
            if (shootout >= 6 && shootout <= 9)
            {
                // Team1 shoots on odd-numbered shootout shots, so (shootout+1)/2 of its shots are
                // used.
                int missedMyTeam = (5 - (shootout + 1) / 2);
                int missedOppTeam = 5 - shootout / 2;

                if (stat_score[1] > stat_score[2] + missedOppTeam || stat_score[2] > stat_score[1] + missedMyTeam)
                {
                    findMatchEnd = true;
                }
            }
            // After the first ten shots, the shootout ends at the first tie-free pair (sudden
            // death).
            if ((shootout >= 10 && shootout % 2 == 0) || findMatchEnd)
            {
                if (stat_score[1] != stat_score[2])
                {
                    PlayRecordableAudioClip(audioClipWhistleEnd, Vector3.zero);
                    shootout = 0; end = 1; penalty = 0; penaltyStep = 0; timer = 0.0f; timerSound = 0.0f; endMatch = 1;
                }
            }
            ball.hitPole = false;
        }
        // Spectator cheering
        if (end == 0 && !isTutor)
        {
            // Each chant plays once: the ++ moves timerSound past its 1 s window.
            if (timerSound > 5.0f && timerSound < 6.0f)
            {
                timerSound++;
                PlayRecordableAudioClip(audioClipCrowdSing, Vector3.zero);
            }
            else if (timerSound > 20.0f && timerSound < 21.0f)
            {
                timerSound++;
                PlayRecordableAudioClip(audioClipCrowdDrums, Vector3.zero);
            }
            else if (timerSound > 30.0f)
            {
                timerSound = 0;
            }
        }
    }

    void endPeriodAndGame()
    {
        // Collect data from match for statistics and save
        if (endMatch == 1)
        {
            endMatch++;
            if (stat_score[1] > stat_score[2]) won = Team.Team1;
            else if (stat_score[2] > stat_score[1]) won = Team.Team2;
            else won = Team.NotSet;
            // Submit score and achievements
            if (won == Team.Team1 && !pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer)
            {
                GameEngineSingleton<SeasonManager>.Instance.submitScoreAndAchievement(pp.selectedTeam1, pp.selectedTeam2, stat_score[1] - stat_score[2], pp.level);
            }
            if ((isFastGame || isSpace || isShootout) && !isMultiplayer)
            {
                GameEngineSingleton<SeasonManager>.Instance.saveTrophy(pp.selectedGameModeDefinition, pp.selectedTeam1, won != Team.Team1 ? SeasonManager.Trophy.Cup : SeasonManager.Trophy.Champion);
            }
            // Achievement ball control
            if (!pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer)
            {
                float allBall = stat_ball[1] + stat_ball[2];
                float team1Ball = stat_ball[1];
                // Ball possession in percent, rounded (+0.5); 70% or more unlocks the achievement.
                // It gives NaN when no possession was counted.
                float team1BallControllPercent = team1Ball / allBall * 100.0f + 0.5f;
                if (team1BallControllPercent >= 70)
                {
                    GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(Defs.achievementBallPossession);
                }
            }
            // Simulate the season round
            if (isSeason)
            {
                GameEngineSingleton<SeasonManager>.Instance.simuRound(pp.selectedGameModeDefinition.seasonDefinition, pp.selectedTeam1, pp.selectedTeam2,
                    won, stat_score[1], stat_score[2]);
            }
            if (deltaTimeForAnalyticsCount != 0)
            {
                // The average FPS over game-running frames is rounded down to a multiple of 5, for
                // example 58 becomes 55.
                int avgFPS = (int)(1.0f / (deltaTimeForAnalyticsSum / deltaTimeForAnalyticsCount));
                avgFPS /= 5;
                avgFPS *= 5;
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Quality", new Dictionary<string, object>()
                {
                    { "AvgFPS", avgFPS.ToString() + " FPS" },
                    { "Quality", "Quality " + GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevel().ToString() }
                });
            }
        }
        // Timer elapsed, display stats
        if (endMatch == 2 && timer > 2.0f)
        {
            endMatch++;
            endCam(Reason.GameEnd);
            Debug.Log("11111111111111111111111111111");
            hud.ShowStatsAfterGame();
        }
        // Period end, crowd sound
        if (end > 0)
        {
            // end counts frames since the whistle; the leaving order below uses it as a clock.
            end++;
            if (timerSound > 3.0f)
            {
                timerSound = 0.0f;
                if (isSpace)
                {
                    PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero);
                }
                else
                {
                    PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
                }
            }
        }
        // After a while or user touch, prepare next period or shootout
        if (period >= 1 && end > 0 && endMatch == 0)
        {
            if (timer > 10.0f || (timer > 1.0f && joypad.ButtonPush(0, true, Team.NotSet)))
            {
                endCam(Reason.HalfTime);

                PlayerPrefs.SetInt("ShowAd", 1);
                OnShowInterstitial();

                Adunion4Unity.Instance.AndroidFullAd("22");
                Debug.Log("2222222222222222222222222222222222");
                preparePeriod();
                if (period <= 4)
                {
                    prepareKickoff();
                }
                else
                {
                    preparePenalty();
                    hud.ShowPenaltyScore(true);
                    shootout = 1;
                }
                end = 0;
                start = 0;
                // Moves to the half-time screen after period 1, and after period 2 when overtime
                // is possible; preparePeriod has already counted the next period.
                if (period == 2 || (overtime && period == 3))
                {
                    GameEngineSingleton<GameEngine>.Instance.location = "HalfTime";
                    Debug.Log("333333333333333333333333333");
                }
            }
        }
        // Players leave the pitch, the winners celebrate
        if (end > 0)
        {
            for (int ki = 0; ki < sticks; ki++)
            {
                if (!stick[ki].active)
                {
                    continue;
                }
                stick[ki].defend = 0.0f;
                // The losers, or everyone at half time, walk off the pitch one by one; frame
                // delays rise with role and KI.
                if (period == 1 || stick[ki].team != won)
                {
                    stick[ki].dontRun = true;
                    if (end > 15 + (int)stick[ki].role * 10 + ki * 10)
                    {
                        if (!isSpace)
                        {
                            if (Mathf.Abs(stick[ki].pos3d.x) < BLOCKX)
                            {
                                stick[ki].runTo.Set(0, 0, -(HALFZ * 2) - ki * BLOCKX * 0.25f);
                            }
                            else
                            {
                                stick[ki].runTo.Set(0, 0, -(HALFZ + BLOCKZ * 0.5f) - ki * BLOCKX * 0.25f);
                            }
                        }
                        else
                        {
                            stick[ki].runTo.Set(-9.1f + ki * BLOCKX * 0.18f, 0, -11.7f);
                        }
                    }
                }
                // After the end of the game the winner can celebrate
                else if (period >= 2 && won != Team.NotSet)
                {
                    stick[ki].dontRun = false;
                    if (stick[ki].team == won)
                    {
                        if (stick[ki].life > 1.0f)
                        {
                            stick[ki].life = 0.0f;
                            stick[ki].runTo.Set(
                                Mathf.Sin(stick[ki].KI) * 5 * 0.75f,
                                0.0f,
                                -5 + Mathf.Sin(stick[ki].KI * 1.2f) * 5 * 0.75f);
                        }
                        if (CCRANDOM_0_1() < 0.035f)
                        {
                            stick[ki].doChear(0);
                        }
                    }
                }
            }
        }
    }

    void preparePeriod()
    {
        // In the Tutorial start normal with kickoff
        intro = (isTutor || isSpace || isSkillgame) ? 0 : 1;
        // Only the first period has an intro.
        if (period != 0)
        {
            intro = 0;
        }

        // Formation
        float[] pos = { -5f * (!isSpace ? 8.8f : 8.7f), 0f, -5.5f * BLOCKX, -3.2f * BLOCKZ, -6f * BLOCKX, -1f * BLOCKZ, -6f * BLOCKX, 1f * BLOCKZ, -5.5f * BLOCKX, 3.2f * BLOCKZ, -3.5f * BLOCKX, -2.8f * BLOCKZ, -3f * BLOCKX, 0f * BLOCKZ, -3.5f * BLOCKX, 2.8f * BLOCKZ, -1f * BLOCKX, -2.5f * BLOCKZ, -1f * BLOCKX, 0f * BLOCKZ, -1f * BLOCKX, 2.5f * BLOCKZ, };
        Role[] pos2 = { Role.Goal, Role.Def, Role.Def, Role.Def, Role.Def, Role.Mid, Role.Mid, Role.Mid, Role.Off, Role.Off, Role.Off };

        float[] periodEnd = { 0.0f, 45.0f, 90.0f, 105.0f, 120.0f };
        if (period <= 4)
        {
            // Reset the clock to this period's start before period increments; 0..4 cover the
            // starts of periods 1..5.
            time = periodEnd[period] * 3600.0f;
        }
        period++;
        // The teams change ends each period: odd periods -1, even periods +1.
        side = period % 2 == 1 ? -1 : +1;
        joypad.Reset();
        timeAdd = 0;

        // Players run toward start position
        for (int ki = 0; ki < 11; ki++)
        {
            // Kick off position
            stick[ki].pos3d.Set(11.849999f, 0.0f, -(HALFZ + BLOCKZ * 3.5f) - ki * BLOCKX * 0.2f);
            stick[ki + 11].pos3d.Set(-11.849999f, 0.0f, -(HALFZ + BLOCKZ * 4) - ki * BLOCKX * 0.2f);
            // but in Space they are standing at the middle line
            if (isSpace && period == 1)
            {
                stick[ki].pos3d.Set(-BLOCKX * 0.36f - ki * BLOCKX * 0.09f, 0.0f, ki * BLOCKX * 0.2f);
                stick[ki + 11].pos3d.Set(+BLOCKX * 0.36f + ki * BLOCKX * 0.09f, 0.0f, -ki * BLOCKX * 0.2f);
            }
            float noise = 2.0f;
            // Goal keeper in the middle
            if (ki == 0 || ki == 11)
            {
                noise = 0.0f;
            }
            // Roles are fixed in period 1 from the formation order and kept for the match.
            if (period == 1)
            {
                stick[ki].role = pos2[ki];
                stick[ki + 11].role = pos2[ki];
            }
            stick[ki].runTo.Set(
                -pos[ki * 2] * side + CCRANDOM_MINUS1_1() * noise,
                0.0f,
                pos[ki * 2 + 1] + CCRANDOM_MINUS1_1() * noise);
            stick[ki + 11].runTo.Set(
                pos[ki * 2] * side + CCRANDOM_MINUS1_1() * noise,
                0.0f,
                pos[ki * 2 + 1] + CCRANDOM_MINUS1_1() * noise);
            stick[ki].basePos.Set(
                -pos[ki * 2] * side,
                0.0f,
                pos[ki * 2 + 1]);
            stick[ki + 11].basePos.Set(
                pos[ki * 2] * side,
                0.0f,
                pos[ki * 2 + 1]);
        }
        // Speed is 0.8 to 1.0 from team ratings (at level 0 a rating of 50 gives 0.8 + 0.5 * 0.2 =
        // 0.9); it is 0.15 lower at level 0 and 0.1 higher at level 3.
        for (int ki = 0; ki < sticks; ki++)
        {
            if (stick[ki].role == Role.Def || stick[ki].role == Role.Mid)
            {
                stick[ki].speed = 0.8f + pref_defense[(int)stick[ki].team] * 0.2f;
            }
            else if (stick[ki].role == Role.Off)
            {
                stick[ki].speed = 0.8f + pref_offense[(int)stick[ki].team] * 0.2f;
            }
            else
            {
                stick[ki].speed = 1.0f;
            }
            if (pp.level == 0)
            {
                stick[ki].speed -= 0.15f;
            }
            if (pp.level == 3)
            {
                stick[ki].speed += 0.1f;
            }
        }
    }

    void prepareKickoff()
    {
        audioSourceDance.Stop();
        timeSincePrepareKickoff = 0;
        if (!string.IsNullOrEmpty(unlockAchievementAtNextKickoff))
        {
            GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(unlockAchievementAtNextKickoff);
            unlockAchievementAtNextKickoff = string.Empty;
        }
        recorder.Reset();
        for (int ki = 0; ki < sticks; ki++)
        {
            stick[ki].doStand();
            stick[ki].dontRun = false;
            stick[ki].defend = 0.0f;
            RunToBase(ki);
            if (goal != 0)
            {
                // After a goal the sticks are placed at their spots at once instead of running
                // there.
                stick[ki].pos3d.Set(stick[ki].runTo.x, 0, stick[ki].runTo.z);
            }
        }
        float dir = side * -1;
        // Team1 starts kick-off
        if ((goal == 0 && side == -1) || goal == 2 || isTutor)
        {
            stick[9].runTo.Set(-1.25f * dir, 0, 0);
            stick[8].runTo.Set(-0.75f * dir, 0, -BLOCKZ * 1.1f);
            stick[20].runTo.Set(12.5f * dir, 0, 0);
            if (isSpace)
            {
                stick[20].runTo.Set(17.5f * dir, 0, +BLOCKX * 0.5f);
                stick[19].runTo.Set(18.5f * dir, 0, -3.5f);
            }
            hasBall = 9;
            hadBall = hasBall;
            getBall = -1;
            kickoff = 1;
            SetCtrl(hasBall);
        }
        // Team2 starts kick-off
        else if ((goal == 0 && side == +1) || goal == 1)
        {
            stick[20].runTo.Set(1.25f * dir, 0, 0);
            stick[19].runTo.Set(0.75f * dir, 0, -BLOCKZ * 1.1f);
            stick[9].runTo.Set(-12.5f * dir, 0, 0);
            if (isSpace)
            {
                stick[9].runTo.Set(-17.5f * dir, 0, +BLOCKX * 0.5f);
                stick[8].runTo.Set(-18.5f * dir, 0, -3.5f);
            }
            hasBall = 20;
            hadBall = hasBall;
            getBall = -1;
            kickoff = 2;
            SetCtrl(hasBall);
        }
        // Controls are assigned again from these preferred sticks, for each human's team.
        hasCtrl = new int[] { -1, -1, -1, -1, -1 };
        SetCtrls(new int[] { 9, 8, 10, 7 });
        SetCtrls(new int[] { 20, 21, 19, 18 });
        ball.reset(0, 0, 0);
        // Reset camera
        if (goal != 0)
        {
            cameraMove.Reset();
        }
        goal = out_ = 0;
        goalkick = corner = throwin = 0;
        penalty = penaltyStep = 0;
        timer = 0.0f;
        // Range(0, 4) already returns 0..3; goal celebration style 0 means random cheering.
        goalChearType = Mathf.Clamp(UnityEngine.Random.Range(0, 4), 0, 3);
    }

    void prepareGoalkick()
    {
        for (int ki = 0; ki < sticks; ki++)
        {
            stick[ki].dontRun = false;
            stick[ki].defend = 0.0f;
            RunToBase(ki);
        }
        float dir = side * -1;
        // The goal kick is taken from the side of the goal where the ball went out.
        float centerPoint = (outPos.z > 0 ? 1 : -1) * BLOCKZ * 1.2f;
        // Goal kick Team 1
        if (out_ == 1)
        {
            ball.reset(-(HALFX - BLOCKX) * dir, 0, centerPoint);
            stick[0].runTo.Set(-(HALFX - 0.5f) * dir, 0, centerPoint * 0.9f);
            hasBall = 0;
            hadBall = hasBall;
            SetCtrl(hasBall);
        }
        // Goal kick Team 2
        else if (out_ == 2)
        {
            ball.reset((HALFX - BLOCKX) * dir, 0, centerPoint);
            stick[11].runTo.Set((HALFX - 0.5f) * dir, 0, centerPoint * 0.9f);
            hasBall = 11;
            hadBall = hasBall;
            SetCtrl(hasBall);
        }
        goalkick = out_;
        goal = out_ = 0;
        timer = 0.0f;
        chearer = -1;
    }

    void prepareCorner()
    {
        float dir = side * -1;
        // Out 11 is Corner2, which flips the direction for Team2.
        if (out_ == 11)
        {
            dir = -dir;
        }
        // Layout all players for corner
        for (int ki = 0; ki < sticks; ki++)
        {
            stick[ki].dontRun = false;
            stick[ki].defend = 0.0f;
            if (stick[ki].role == Role.Goal)
            {
                RunToBase(ki);
            }
            else
            {
                float nav = 0.0f;
                // Attackers move up to the box (x 40..47.5) and defenders drop back by 10..15.
                if ((stick[ki].team == Team.Team1 && out_ == (int)Out.Corner1) || (stick[ki].team == Team.Team2 && out_ == (int)Out.Corner2))
                {
                    if (stick[ki].role == Role.Def) nav = +42.5f * dir;
                    if (stick[ki].role == Role.Mid) nav = +47.5f * dir;
                    if (stick[ki].role == Role.Off) nav = +40.0f * dir;
                }
                if ((stick[ki].team == Team.Team1 && out_ == (int)Out.Corner2) || (stick[ki].team == Team.Team2 && out_ == (int)Out.Corner1))
                {
                    if (stick[ki].role == Role.Def) nav = 10.0f * dir;
                    if (stick[ki].role == Role.Mid) nav = 15.0f * dir;
                    if (stick[ki].role == Role.Off) nav = 15.0f * dir;
                }
                float noise = 2.0f;
                float noisePositionX = stick[ki].basePos.x + CCRANDOM_MINUS1_1() * noise + nav;
                float noisePositionZ = stick[ki].basePos.z + CCRANDOM_MINUS1_1() * noise;
                stick[ki].runTo.Set(noisePositionX, 0.0f, noisePositionZ);
            }
        }
        // Who will take the corner?
        float centerPoint = (outPos.z > 0 ? 1 : -1) * BLOCKZ * 4.9f;
        // Midfielder 7 takes corners on the +z side and 5 on the -z side; Space and tutorial use
        // other sticks because of their reduced line-ups.
        int who = centerPoint > 0 ? 7 : 5;
        if (isSpace)
        {
            who = centerPoint > 0 ? 9 : 8;
        }
        else if (isTutor)
        {
            who = centerPoint > 0 ? 6 : 5;
        }
        if (out_ == (int)Out.Corner2)
        {
            who += 11;
        }
        dir = side * -1;
        if (out_ == (int)Out.Corner1)
        {
            ball.reset(44.5f * dir, 0, centerPoint);
            stick[who].runTo.Set(45.5f * dir, 0.0f, centerPoint * 1.1f);
            hasBall = who;
            hadBall = hasBall;
            SetCtrl(hasBall);
            // Human control also moves to a box player of the team taking the corner.
            SetCtrl(centerPoint < 0 ? 13 : 14);
        }
        else if (out_ == (int)Out.Corner2)
        {
            ball.reset(-44.5f * dir, 0, centerPoint);
            stick[who].runTo.Set(-45.5f * dir, 0.0f, centerPoint * 1.1f);
            hasBall = who;
            hadBall = hasBall;
            SetCtrl(hasBall);
            SetCtrl(centerPoint < 0 ? 2 : 3);
        }
        corner = out_;
        goal = out_ = 0;
        timer = 0.0f;
        chearer = -1;
    }

    void prepareThrowin()
    {
        // Reset all players, but also take care of ball position
        for (int ki = 0; ki < sticks; ki++)
        {
            stick[ki].dontRun = false;
            stick[ki].defend = 0.0f;
            if (stick[ki].role == Role.Goal)
            {
                RunToBase(ki);
            }
            else
            {
                float ballX = outPos.x;
                int check = 6;
                if (stick[ki].team == Team.Team2)
                {
                    check += 11;
                }
                // The team shifts toward the ball by at most 8 ninths of a half, or 3 ninths if
                // stick 6/17 is already on the ball's half.
                ballX = (outPos.x - stick[check].basePos.x);
                float limitMeter = HALFX / 9.0f;
                int percentage = 8;
                if (outPos.x < 0 && stick[check].basePos.x < 0 ||
                    outPos.x > 0 && stick[check].basePos.x > 0)
                {
                    percentage = 3;
                }
                if (ballX > limitMeter * percentage)
                {
                    ballX = limitMeter * percentage;
                }
                if (ballX < -limitMeter * percentage)
                {
                    ballX = -limitMeter * percentage;
                }
                if (stick[ki].role == Role.Mid)
                {
                    ballX *= 0.8f;
                }
                else if (stick[ki].role == Role.Def)
                {
                    ballX *= 0.7f;
                }
                float ballZ = 0.0f;
                if (stick[ki].team == Team.Team1 && out_ == (int)Out.Throwin1 || stick[ki].team == Team.Team2 && out_ == (int)Out.Throwin2)
                {
                    ballZ = BLOCKZ * 1.0f;
                }
                else
                {
                    ballZ = -BLOCKZ * 0.5f;
                }
                if (outPos.z < 0)
                {
                    ballZ = -ballZ;
                }
                float noise = 2.0f;
                float noisePositionX = stick[ki].basePos.x + CCRANDOM_MINUS1_1() * noise + ballX;
                float noisePositionZ = stick[ki].basePos.z + CCRANDOM_MINUS1_1() * noise + ballZ;
                // Keeps sticks near the touchline pulled one block inward.
                if (noisePositionZ > (HALFZ - BLOCKZ))
                {
                    noisePositionZ -= BLOCKZ;
                }
                else if (noisePositionZ < -(HALFZ - BLOCKZ))
                {
                    noisePositionZ += BLOCKZ;
                }
                stick[ki].runTo.Set(noisePositionX, 0.0f, noisePositionZ);
            }
        }
        // Nearest player takes the throw-in
        float centerPointX = outPos.x;
        float centerPointZ = (outPos.z > 0 ? 1 : -1) * BLOCKZ * 6.0f;
        // The throw-in taker is searched among KI 1..7 of the team, keepers excluded.
        int skip = out_ != (int)Out.Throwin1 ? 0 + 1 + 11 : 0 + 1;
        float minDist = 9999;
        int who = -1;
        for (int ki = skip; ki < skip + 7; ki++)
        {
            if (!stick[ki].active) continue;
            float sDist = distance(centerPointX, centerPointZ, stick[ki].pos3d.x, stick[ki].pos3d.z);
            if (sDist < minDist)
            {
                minDist = sDist;
                who = ki;
            }
        }
        // Throws if none of KI 1..7 is active, because who stays -1.
        stick[who].runTo.Set(centerPointX, 0f, centerPointZ);
        ball.reset(centerPointX, 0, centerPointZ * 0.95f);
        hasBall = who;
        hadBall = hasBall;
        SetCtrl(hasBall);
        throwin = out_;
        goal = out_ = 0;
        timer = 0.0f;
    }

    void preparePenalty()
    {
        int dir = 1;
        // Penalty after a foul
        if (foul != 0)
        {
            // The fouled team gets the penalty; dir flips the spot to the end the team attacks in
            // this period.
            penalty = foul == 1 ? 2 : 1;
            if (penalty == 1 && side == 1)
            {
                dir = -1;
            }
            if (penalty == 2 && side == -1)
            {
                dir = -1;
            }
            for (int ki = 0; ki < sticks; ki++)
            {
                if (stick[ki].role == Role.Goal) continue;
                float fact = Mathf.Abs(stick[ki].runTo.z) < BLOCKZ * 1.5f ? 5.1f : 5.8f;
                if (stick[ki].team == (Team)penalty && stick[ki].role == Role.Def)
                {
                    fact = 4; // normal line up
                }
                stick[ki].runTo.x = (BLOCKX * fact + CCRANDOM_MINUS1_1() * BLOCKX * 0.09f) * dir;
            }
        }
        // Shootout
        else
        {
            // Shootout: odd periods Team1 shoots, even periods Team2; all sticks wait near x 23.5.
            penalty = period % 2 == 1 ? 1 : 2;
            for (int ki = 0; ki < 11; ki++)
            {
                stick[ki].runTo.Set(23.5f + ki * BLOCKX * 0.1f + CCRANDOM_MINUS1_1() * BLOCKX * 0.1f, 0, BLOCKZ * 0.75f + ki * BLOCKX * 0.19f + CCRANDOM_MINUS1_1() * BLOCKX * 0.05f);
                stick[ki + 11].runTo.Set(23.5f + ki * BLOCKX * 0.1f + CCRANDOM_MINUS1_1() * BLOCKX * 0.1f, 0, -BLOCKZ * 0.75f - ki * BLOCKX * 0.19f + CCRANDOM_MINUS1_1() * BLOCKX * 0.05f);
            }
        }
        // Arrange also ball and goalies
        int team = penalty == 1 ? 0 : 11;
        // The taker is KI 9 or 20; 11 - team is the other team's keeper.
        int who = team + 9;
        stick[who].runTo.Set(31.0f * dir, 0, 0);
        stick[11 - team].runTo.Set(44f * dir, 0, 0);
        ball.reset(35f * dir, 0.0f, 0.0f);
        for (int ki = 0; ki < sticks; ki++)
        {
            stick[ki].dontRun = false;
            stick[ki].defend = 0.0f;
        }
        hasBall = who;
        hadBall = hasBall;
        if (penalty == 1)
        {
            SetCtrl(who);
            SetCtrl(11);
        }
        else
        {
            SetCtrl(who);
            SetCtrl(0);
        }
        foul = 0;
        goal = out_ = 0;
        timer = 0.0f;
        penaltyStep = 0;
        chearer = -1;
    }

    /// <summary>
    /// Walks up to 9 steps along the stick direction and returns the first teammate within reach. A
    /// second pass uses a wider reach (for headers). Returns -1 when there is none.
    /// </summary>
    int StickOnUserPassline(int who)
    {
        if (pp.autoRun)
        {
            // In touch mode the teammate tapped last is the target.
            return touchEndPassTo;
        }
        Vector2 dir = joypad.joy;
        dir.Normalize();
        float passStart = BLOCKX / 2.0f;
        float passMul = BLOCKX * 0.02f;
        float passCheckDist = 1.0f;
        float passReachDist = BLOCKX / 2.0f;
        for (int withHeader = 0; withHeader < 2; withHeader++)
        {
            float x = stick[who].pos3d.x;
            float z = stick[who].pos3d.z;
            for (int count = 1; count < 10; count++)
            {
                x += dir.x * (passStart + count * passMul);
                z += dir.y * (passStart + count * passMul);
                float max_dist = withHeader != 0 ? passReachDist * count : passCheckDist + passCheckDist * count;
                float dist = 9999f;
                int team = stick[who].team != Team.Team1 ? 11 : 0;
                for (int ki = 0 + team; ki < 11 + team; ki++)
                {
                    if (ki == who || !stick[ki].canRun()) continue;
                    dist = distance(x, z, stick[ki].pos3d.x, stick[ki].pos3d.z);
                    if (dist < max_dist)
                    {
                        return ki;
                    }
                }
            }
        }
        return -1;
    }

    void RunToBase(int who)
    {
        float noise = 2.5f;
        if (stick[who].role == Role.Goal)
        {
            noise = 0.0f;
        }
        float noisePositionX = stick[who].basePos.x + CCRANDOM_MINUS1_1() * noise;
        float noisePositionZ = stick[who].basePos.z + CCRANDOM_MINUS1_1() * noise;
        // Only moves the target when the new spot is more than 5 units off, so sticks do not
        // jitter toward a new random point every call.
        if (Mathf.Abs(stick[who].runTo.x - noisePositionX) > 5.0f || Mathf.Abs(stick[who].runTo.z - noisePositionZ) > 5.0f)
        {
            stick[who].runTo.Set(noisePositionX, 0.0f, noisePositionZ);
        }
    }

    void getAutoRunTouch()
    {
        touchEndNodeSpace = Vector3.zero;
        touchEndPassTo = -1;
        foreach (Touch finger in GameEngineSingleton<GameEngineInput>.Instance.touches)
        {
            if (finger.phase != TouchPhase.Ended) continue;
            Vector2 touchPos = finger.position;
            Camera camera = cameraMove.GetComponent<Camera>();
            Ray ray = camera.ScreenPointToRay(touchPos);
            RaycastHit hit;
            // If the ray hits nothing, hit.point is zero, which reads as no touch.
            Physics.Raycast(ray, out hit);
            touchEndNodeSpace = hit.point;
            for (int i = 0; i < 11; i++)
            {
                if (!stick[i].active || i == hasCtrl[0]) continue;
                if (distance(stick[i].pos3d.x, stick[i].pos3d.z, touchEndNodeSpace.x, touchEndNodeSpace.z) < BLOCKX)
                {
                    touchEndPassTo = i;
                    break;
                }
            }
        }
    }

    void SpecialAI(int who)
    {
        HasCtrl(hasBall);

        int dir = -side;
        if (stick[who].team == Team.Team2)
        {
            dir *= -1;
        }
        int t = (int)stick[who].team;
        int team = (int)stick[who].team == 1 ? 0 : 11;
        int opp = (int)stick[who].team == 1 ? 11 : 0;

        if (pp.autoRun)
        {
            if (touchEndNodeSpace.x != 0 || touchEndNodeSpace.y != 0)
            {
                // A tap disables button 2 so that a touch set piece is never taken as a long shot.
                joypad.button2 = -1; // disable goal kick
                touchEndNodeSpaceSaved = touchEndNodeSpace;
            }
        }

        // Kick-off pass to guys behind mid
        if (who == hasBall && joypad.ButtonPushEnd(0) && kickoff != 0)
        {
            // The kick-off pass goes back to the partner at KI 8 or 19.
            int passTo = (kickoff == 1 ? 8 : 19);
            ball.passTo(stick[passTo].pos3d.x, stick[passTo].pos3d.z, +1.0f, false, true);
            stat_passes[(int)stick[hasBall].team]++;
            stick[hasBall].doPass();
            kickoff = 0;
            getBall = passTo;
            hadBall = hasBall;
            hasBall = -1;
            SetCtrl(getBall, joypad.currentJoypad);
            joypad.ButtonReset(0, false);
            return;
        }

        // Goal kick
        if (who == hasBall && goalkick != 0)
        {
            // lastButtonPushed holds the choice across frames while the taker walks to the ball.
            if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0)
            {
                if (lastButtonPushed == 0)
                {
                    lastButtonPushed = joypad.ButtonPushEnd(1) ? 1 : 2; // 1 = pass, 2 = shot
                    lastButtonTime = joypad.buttonPressTime;
                }
                stick[hasBall].runTo = new Vector3(ball.x, 0, ball.z);
                hadBall = hasBall; // Update who the last player was who played the ball
                // Pass or shot
                if (Mathf.Abs(stick[hasBall].pos3d.x - ball.x) < 0.5f)
                {
                    int receiver = hasBall;
                    // Get pass to
                    if (HasCtrl(hasBall))
                    {
                        if (lastButtonPushed == 2)
                        {
                            receiver = -1;
                        }
                        else
                        {
                            receiver = StickOnUserPassline(who);
                        }
                    }
                    else
                    {
                        if (CCRANDOM_0_1() < 0.5f)
                        {
                            receiver = -1;
                        }
                        else
                        {
                            // Random teammate among KI 1..10 (or 12..21), so it skips the keeper;
                            // loops until it hits an active stick.
                            while (receiver == hasBall || !stick[receiver].active)
                            {
                                receiver = (int)(CCRANDOM_0_1() * 9.99f) + (goalkick == (int)Out.Goalkick1 ? 0 + 1 : 0 + 12);
                            }
                        }
                    }
                    // Generate pass
                    if (receiver != -1)
                    {
                        float speedMul = 0.9f + CCRANDOM_0_1() * 0.2f;
                        if (!pp.autoRun && HasCtrl(hasBall))
                        {
                            // Holding the button longer adds up to 0.5 to speed; full at 0.666 s.
                            float speedBust = Mathf.Min(BLOCKX * 0.1f, lastButtonTime / 0.666f * BLOCKX * 0.1f);
                            speedMul += speedBust;
                        }
                        else
                        {
                            // bot uses some random speed
                            speedMul += CCRANDOM_0_1() * 0.5f;
                        }
                        ball.passTo(stick[receiver].pos3d.x, stick[receiver].pos3d.z, speedMul, true, true);
                        stat_passes[(int)stick[hasBall].team] += 1;
                    }
                    // Generate long ball
                    else
                    {
                        float speedMul = 1.3f;
                        if (!pp.autoRun && HasCtrl(hasBall))
                        {
                            float x = ball.x + joypad.joy.x * BLOCKX * 6.0f;
                            float z = ball.z + joypad.joy.y * BLOCKX * 6.0f;
                            float speedBust = Mathf.Min(BLOCKX * 0.1f, lastButtonTime / 0.666f * BLOCKX * 0.1f);
                            speedMul += speedBust;
                            ball.passHigh(x, z, speedMul); // Goal kick looks better with passes
                        }
                        else
                        {
                            // bot uses some random speed
                            speedMul += CCRANDOM_0_1() * 0.5f;
                            ball.passHigh(0.0f, CCRANDOM_MINUS1_1() * HALFZ * 0.75f, speedMul); // Goal kick looks better with passes
                        }
                    }
                    // Play kick or pass animation
                    stick[hasBall].doPass();
                    goalkick = 0;
                    lastButtonPushed = 0;
                    getBall = receiver;
                    hadBall = hasBall;
                    hasBall = -1;
                    SetCtrl(getBall, joypad.currentJoypad);
                }
                startCam();
                return;
            }
        }

        // Corner
        if (who == hasBall && corner != 0)
        {
            if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0)
            {
                if (lastButtonPushed == 0)
                {
                    lastButtonPushed = joypad.ButtonPushEnd(1) ? 1 : 2;
                    lastButtonTime = joypad.buttonPressTime;
                }
                // A header cross is chosen when the human presses button 2, or by 75% chance for
                // Team2.
                if ((corner == (int)Out.Corner1 && joypad.ButtonPushEnd(2)) ||
                    (corner == (int)Out.Corner2 && UnityEngine.Random.value < 0.75f))
                {
                    header = true;
                }
                stick[hasBall].runTo = new Vector3(ball.x, 0, ball.z);
                hadBall = hasBall; // Update who the last player was who played the ball
                if (distToBall(hasBall) < 0.5f)
                {
                    int act = hasBall;
                    // Get pass to header working position
                    if (header)
                    {
                        float minDist = 9999f;
                        // Header target: the midfielder or forward nearest the centre line z = 0
                        // inside x 30.
                        for (int ki = team + 5; ki <= team + 10; ki++)
                        {
                            float dist = Mathf.Abs(stick[ki].pos3d.z);
                            if (dist < minDist && stick[ki].pos3d.x * dir > 30f)
                            {
                                minDist = dist;
                                act = ki;
                                header = true;
                            }
                        }
                    }
                    else if (!pp.autoRun && HasCtrl(hasBall))
                    {
                        act = StickOnUserPassline(who);
                        // Also generate headers for players in the penalty area
                        if (act != -1 && Mathf.Abs(stick[act].pos3d.z) < 3f * BLOCKZ)
                        {
                            header = true;
                        }
                    }
                    else
                    {
                        while (act == hasBall || !stick[act].active)
                        {
                            // The AI picks a random stick among KI 5..10 of Team1, or 16..21 of
                            // Team2.
                            act = (int)(CCRANDOM_0_1() * 5.99f) + (corner != (int)Out.Corner1 ? 0 + 16 : 0 + 5);
                        }
                    }
                    // Generate pass
                    if (act != -1)
                    {
                        // Players far from the box get a flat pass; those inside get a header
                        // ball.
                        if (Mathf.Abs(stick[act].pos3d.z) > 2.5f * BLOCKZ)
                        {
                            ball.passTo(stick[act].pos3d.x, stick[act].pos3d.z, 0.7f + CCRANDOM_0_1() * 0.2f, true, true);
                        }
                        else
                        {
                            ball.passHeader(stick[act].pos3d.x, stick[act].pos3d.z);
                        }
                        stat_passes[(int)stick[hasBall].team] += 1;
                    }
                    // Generate cross
                    else
                    {
                        float ballZ = 0.0f;
                        Vector2 joy = joypad.joy;
                        if (joy.x == 0.0f && joy.y == 0.0f)
                        {
                            ballZ = ball.z < 0 ? 0.1f : -0.1f;
                        }
                        float x = stick[hasBall].pos3d.x + joypad.joy.x * BLOCKX * 3.0f;
                        float z = stick[hasBall].pos3d.z + (joypad.joy.y + ballZ) * BLOCKX * 3.0f;
                        ball.passTo(x, z, 0.7f + CCRANDOM_0_1() * 0.2f, true, true);
                    }
                    // Play pass/cross animation
                    stick[hasBall].doPass();
                    stat_corner[(int)stick[hasBall].team] += 1;
                    corner = 0;
                    lastButtonPushed = 0;
                    getBall = act;
                    hadBall = hasBall;
                    hasBall = -1;
                    SetCtrl(getBall, joypad.currentJoypad);
                }
                startCam();
                return;
            }
        }

        // Throw-in
        if (who == hasBall && throwin != 0 && throwin != (int)Out.ThrowinDone)
        {
            // Fix Ball position while Throw-in Animation is active
            if (distToBall(hasBall) < BLOCKX * 0.33f)
            {
                ball.fixedPos = new Vector3(
                    (stick[hasBall].animatedCharacter.transformLeftHand.position.x + stick[hasBall].animatedCharacter.transformRightHand.position.x) * 0.5f,
                    ball.y,
                    (stick[hasBall].animatedCharacter.transformLeftHand.position.z + stick[hasBall].animatedCharacter.transformRightHand.position.z) * 0.5f * 0.98f);
                ball.fixedHeight = (stick[hasBall].animatedCharacter.transformLeftHand.position.y + stick[hasBall].animatedCharacter.transformRightHand.position.y) * 0.5f;
                if (throwin == (int)Out.Throwin1 || throwin == (int)Out.Throwin2)
                {
                    stick[hasBall].holdingBall = true;
                }
            }
            if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0)
            {
                if (lastButtonPushed == 0)
                {
                    lastButtonPushed = joypad.ButtonPushEnd(1) ? 1 : 2;
                    lastButtonTime = joypad.buttonPressTime;
                    // Pass target
                    throwinPassTo = 0;
                    if (HasCtrl(hasBall))
                    {
                        throwinPassTo = StickOnUserPassline(who);
                    }
                    // Bot passes, increasing the allowed distance
                    else
                    {
                        // The AI draws random targets, easing the 20-unit limit by 0.5 each try,
                        // until one is in reach.
                        for (float dist = 999f, passDistance = 4.0f; dist > BLOCKX * passDistance; passDistance += 0.1f)
                        {
                            throwinPassTo = hasBall;
                            while (throwinPassTo == hasBall || !stick[throwinPassTo].active)
                            {
                                throwinPassTo = (int)(CCRANDOM_0_1() * 9.99f) + (throwin != (int)Out.Throwin1 ? 0 + 12 : 0 + 1);
                            }
                            dist = dist2Sticks(hasBall, throwinPassTo);
                        }
                    }
                    // Pass to player
                    if (throwinPassTo != -1)
                    {
                        throwinPassX = stick[throwinPassTo].pos3d.x;
                        throwinPassZ = stick[throwinPassTo].pos3d.z;
                    }
                    // Throw in joystick direction
                    else
                    {
                        float ballZ = 0.0f;
                        Vector2 joy = joypad.joy;
                        if (joy.x == 0.0f && joy.y == 0.0f)
                        {
                            ballZ = ball.z < 0 ? 0.1f : -0.1f;
                        }
                        throwinPassX = stick[hasBall].pos3d.x + joypad.joy.x * BLOCKX * 3.0f;
                        throwinPassZ = stick[hasBall].pos3d.z + (joypad.joy.y + ballZ) * BLOCKX * 3.0f;
                        // Throws aimed outside the pitch get that coordinate reset to 0 (only x is
                        // checked first).
                        if (Mathf.Abs(throwinPassX) > HALFX)
                        {
                            throwinPassX = 0;
                        }
                        else if (Mathf.Abs(throwinPassZ) > HALFZ)
                        {
                            throwinPassZ = 0;
                        }
                    }
                    stick[hasBall].runTo.x +=
                        new Vector2(throwinPassX - stick[hasBall].pos3d.x, throwinPassZ - stick[hasBall].pos3d.z).normalized.x * BLOCKX * 1.0f;
                    stick[hasBall].runTo.z = (stick[hasBall].pos3d.z < 0 ? -1 : 1) * BLOCKZ * 5.2f;
                    stick[hasBall].doThrowin();
                    stick[hasBall].holdingBall = false;
                }
                // The ball leaves only when the throw-in animation reaches phase 2.
                if (stick[hasBall].throwin == 2)
                {
                    ball.passTo(throwinPassX, throwinPassZ, 0.7f + CCRANDOM_0_1() * 0.2f, false, false);
                    stat_passes[(int)stick[hasBall].team]++;
                    getBall = throwinPassTo;
                    hadBall = hasBall;
                    hasBall = -1;
                    throwin = (int)Out.ThrowinDone;
                    SetCtrl(getBall, joypad.currentJoypad);
                }
                startCam();
                return;
            }
        }
        if (throwin == (int)Out.ThrowinDone)
        {
            // The throw-in ends once the ball is back in play and the thrower is done.
            if (Mathf.Abs(ball.z) < HALFZ && stick[hadBall].throwin == 0)
            {
                throwin = 0;
                lastButtonPushed = 0;
            }
            return;
        }

        // Penalty
        if (penalty == 1 && timer < 0.5f)
        {
            joypad.ButtonReset(0, false); // For AutoRun case here
        }
        if (who == hasBall && penalty != 0 && penaltyStep == 1)
        {
            if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0)
            {
                if (lastButtonPushed == 0)
                {
                    if (joypad.ButtonPushEnd(1))
                    {
                        lastButtonPushed = 1;
                    }
                    else
                    {
                        lastButtonPushed = 2;
                    }
                    lastButtonTime = joypad.buttonPressTime;
                }
                stick[hasBall].runTo = new Vector3(ball.x, 0, ball.z);
                hadBall = hasBall; // Update who the last player was who played the ball
                startCam();
                // Pass or shot
                if (distToBall(hasBall) < 0.5f)
                {
                    penaltyStep = 2;
                    bool shot = true;
                    float kickSpeed = 0.7f;
                    stat_penalty[t]++;
                    float ballZ = 0.0f;
                    if (HasCtrl(hasBall))
                    {
                        if (lastButtonPushed == 1)
                        {
                            shot = false;
                        }
                        float speedBust = Mathf.Min(0.8f, lastButtonTime / 0.666f * 0.8f);
                        kickSpeed += speedBust;
                        if (!pp.autoRun)
                        {
                            // Aim from the stick's y axis with up to ±20% noise, scaled to the
                            // goal's half-width.
                            ballZ = (joypad.joy.y * 1.2f + CCRANDOM_MINUS1_1() * 0.2f) * GOALZ;
                        }
                        else
                        {
                            ballZ = ((touchEndNodeSpaceSaved.z > 0 ? 1 : -1) * 0.7f + 0.3f * CCRANDOM_0_1()) * GOALZ;
                            kickSpeed += 0.2f + CCRANDOM_0_1() * 0.5f; // enough speed here so that the ball will reach the goalie
                            shot = true;
                        }
                    }
                    else
                    {
                        if (CCRANDOM_0_1() < 0.3f)
                        {
                            shot = false;
                        }
                        if (CCRANDOM_0_1() * 1.5f < pref_offense[t])
                        {
                            ballZ = GOALZ * 0.9f;
                            if (CCRANDOM_0_1() > 0.5f)
                            {
                                ballZ = -ballZ;
                            }
                        }
                        else
                        {
                            ballZ = GOALZ * CCRANDOM_MINUS1_1();
                        }
                        kickSpeed += 0.2f + CCRANDOM_0_1() * 0.5f;
                    }
                    bool kickHigh = false;
                    // Hard shots aim wider and, if a shot, lift higher.
                    if (kickSpeed > 1.3f)
                    {
                        ballZ *= 1.5f;
                        kickHigh = shot;
                    }
                    int dirX = (ball.x < 0 ? -1 : 1);
                    if (shot)
                    {
                        ball.shotTo(HALFX * dirX, ballZ, kickSpeed, false, false);
                        if (kickHigh)
                            ball.accY *= 1.75f;
                        stick[hasBall].doKick(false);
                    }
                    else
                    {
                        ball.passTo(HALFX * dirX, ballZ, kickSpeed, false, true);
                        stick[hasBall].doPass();
                    }
                    getBall = -1;
                    hadBall = hasBall;
                    hasBall = -1;
                    joypad.buttonPressTime = 0;
                    lastButtonPushed = 0;
                    // Goal keeper react
                    int targetTeam = penalty == 1 ? 0 + 11 : 0;
                    if (HasCtrl(targetTeam))
                    {
                        if (!pp.autoRun)
                        {
                            ballZ = Mathf.Min(joypad.joy.y, 1f) * GOALZ;
                        }
                        else
                        {
                            ballZ = ((touchEndNodeSpaceSaved.z > 0 ? 1 : -1) * 0.7f + 0.3f * CCRANDOM_0_1()) * GOALZ;
                        }
                    }
                    else
                    {
                        bool freezeBall = false;
                        // A slow, central pass makes the AI keeper stay in the middle.
                        if (kickSpeed < 0.8f && Mathf.Abs(ballZ) < BLOCKZ * 0.16f && shot == false) // Slow passes to the middle
                        {
                            freezeBall = true;
                        }
                        // Otherwise the AI keeper dives: 40% left, 40% right, 20% nearly central.
                        ballZ = (0.5f + CCRANDOM_0_1() * 0.5f) * GOALZ;
                        float rnd = CCRANDOM_0_1();
                        if (freezeBall)
                        {
                            ballZ = 0.0f;
                        }
                        else if (rnd < 0.4f)
                        {
                            ballZ = -ballZ;
                        }
                        else if (rnd > 0.6f)
                        {
                            // ballZ keeps its side
                        }
                        else
                        {
                            ballZ *= 0.2f;
                        }
                    }
                    stick[targetTeam].runTo.z = ballZ;
                    stick[targetTeam].doGoalJump(2.25f);
                }
                return;
            }
        }
    }

    void GameAI(int who)
    {
        // Order matters: pass or shot uses the run evaluation from this same frame.
        int doPass = 0; // 1 = pass, 2 = shot
        // Run without ball
        if (who != hasBall && who != getBall)
        {
            RunNoBall(who);
        }
        // Handle with ball
        if (who == hasBall)
        {
            doPass = RunWithBall(who);
        }
        // Pass or shot
        if (who == hasBall)
        {
            DoShotPass(who, doPass);
        }
        if (header && getBall != -1)
        {
            DoHeaderShot(getBall);
        }
        // Get ball
        if (who == getBall)
        {
            RunReceive(who);
        }
        // When getBall==-1 keeper has to be prepared for a shot
        if (getBall == -1 && stick[who].role == Role.Goal)
        {
            CheckGoalLine(who);
        }
    }

    void RunNoBall(int who)
    {
        int dir = -side;
        if (stick[who].team == Team.Team2)
        {
            dir = -dir;
        }
        int team = (int)stick[who].team == 1 ? 0 : 11;
        int opp = (int)stick[who].team == 1 ? 11 : 0;
        float x_ = stick[who].pos3d.x * dir;
        float z_ = stick[who].pos3d.z;
        if (hasBall == -1 || stick[hasBall].team == stick[who].team)
        {
            stick[who].defend = 0;
        }

        // Goal keeper
        if (stick[who].role == Role.Goal && stick[who].timerEvalRun > 0.15f)
        {
            stick[who].timerEvalRun -= 0.15f;
            if (stick[who].goaljump == 0 && stick[who].standup == 0)
            {
                stick[who].runTo.x = stick[who].basePos.x;
                // The keeper steps further out to the ball's side when the ball is far away
                // (beyond 37.5).
                float scalePlayerNearGoalZ = (Mathf.Abs(ball.x) > (BLOCKX * 7.5f) ? 0.6f : 0.3f);
                if (ball.z > BLOCKZ * 1.0f)
                {
                    stick[who].runTo.z = +BLOCKZ * 1.0f * scalePlayerNearGoalZ;
                }
                else if (ball.z < -BLOCKZ * 1.0f)
                {
                    stick[who].runTo.z = -BLOCKZ * 1.0f * scalePlayerNearGoalZ;
                }
                else
                {
                    stick[who].runTo.z = 0;
                }
            }
        }
        else if (stick[who].role != Role.Goal && stick[who].timerEvalRun > 0.3f)
        {
            stick[who].timerEvalRun -= 0.3f;
            // Move sticks forward and back depending on ball position
            float ball_x = ball.x * dir;
            float ball_z = ball.z;
            bool done = false;
            bool danger = false;
            if (hadBall != -1)
            {
                done = stick[who].team == stick[hadBall].team;
                danger = !done;
            }
            stick[who].dontWalk = false;
            float start = 20.0f;
            float minX = 0.0f;
            float maxX = 0.0f;
            float wheelX = CCRANDOM_0_1() * 5;
            if (danger)
            {
                wheelX *= -1;
                if (stick[who].role == Role.Def)
                {
                    minX = -HALFX / 1.5f;
                    maxX = -HALFX / 2.25f;
                }
                else if (stick[who].role == Role.Mid)
                {
                    minX = -HALFX / 2.25f;
                    maxX = -HALFX / 9f;
                }
                else if (stick[who].role == Role.Off)
                {
                    minX = -HALFX / 4.5f;
                    maxX = +HALFX / 9f;
                }
            }
            else if (done)
            {
                if (stick[who].role == Role.Def)
                {
                    minX = -HALFX / 1.5f;
                    maxX = 0f;
                }
                else if (stick[who].role == Role.Mid)
                {
                    wheelX += 5.0f;
                    minX = -HALFX / 3f;
                    maxX = +HALFX / 3f;
                }
                else if (stick[who].role == Role.Off)
                {
                    wheelX += 10.0f;
                    minX = -HALFX / 9f;
                    maxX = HALFZ;
                }
            }

            if (danger || done)
            {
                // The stick moves between minX and maxX as the ball moves, plus random drift; at
                // ball_x = 20 it moves by the full range.
                float dest = x_ + ball_x / start * (maxX - minX) + wheelX;
                if (dest > maxX)
                {
                    dest = maxX + wheelX;
                }
                if (dest < minX)
                {
                    dest = minX + wheelX;
                }
                float act = stick[who].runTo.x * dir;
                // Only moves the target when it is off by a margin, to avoid jitter; the margin is
                // lopsided toward attack or defence.
                if ((done && (act < dest - 5.0f || act > dest + 20.0f)) ||
                    (danger && (act < dest - 20.0f || act > dest + 5.0f)))
                {
                    stick[who].runTo.x = dest * dir;
                }
            }
            // Offside
            if (stick[who].role == Role.Off)
            {
                // Forwards stay level with the deepest of opp KI 1..4 (or the ball, or own
                // carrier) minus 0.5.
                float off = 0.0f;
                for (int ki = opp + 1; ki < opp + 5; ki++)
                {
                    float off2 = stick[ki].pos3d.x * dir;
                    if (off2 > off)
                    {
                        off = off2;
                    }
                }
                if (hasBall == -1 && ball.x * dir > off)
                {
                    off = 999.0f;
                }
                if (hadBall != -1 && stick[hadBall].team == stick[who].team)
                {
                    float off2 = stick[hadBall].pos3d.x * dir;
                    if (off2 > off)
                    {
                        off = off2;
                    }
                }
                if (stick[who].runTo.x * dir > off)
                {
                    stick[who].runTo.x = (off - 0.5f) * dir;
                }
            }
            // Move sticks sideways depending on ball position
            if (distToBall(who) < 20)
            {
                float divide = 50;
                float lower = stick[who].basePos.z - 7.5f;
                float upper = stick[who].basePos.z + 7.5f;
                // Sideways shift follows the ball across z, kept within ±7.5 of the base.
                float dest = z_ + ball_z / divide * (upper - lower);
                if (dest > upper)
                {
                    dest = upper;
                }
                if (dest < lower)
                {
                    dest = lower;
                }
                float act = stick[who].runTo.z;
                if (act < dest - 2.5f || act > dest + 2.5f)
                {
                    stick[who].runTo.z = dest;
                }
            }
            else
            {
                float act = stick[who].runTo.z;
                float noise = stick[who].basePos.z + CCRANDOM_MINUS1_1() * BLOCKZ * 0.5f;
                if (act < noise - 2.5f || act > noise + 2.5f)
                {
                    stick[who].runTo.z = noise;
                }
            }
        }

        // User controlled run without ball
        if (stick[who].role != Role.Goal && HasCtrl(who) && kickoff == 0 && !pp.autoRun)
        {
            if (joypad.joy.x != 0.0f || joypad.joy.y != 0.0f)
            {
                float x = stick[who].pos3d.x + joypad.joy.x * BLOCKX * 2.5f;
                float z = stick[who].pos3d.z + joypad.joy.y * BLOCKX * 2.5f;
                stick[who].runTo.Set(x, 0.0f, z);
                // Keeps a short target so the stick keeps coasting a little after the stick is
                // released.
                joyRunTo[joypad.currentJoypad].Set(stick[who].pos3d.x + joypad.joy.x * BLOCKX * 0.25f,
                    stick[who].pos3d.z + joypad.joy.y * BLOCKX * 0.25f);
            }
            else if (joyRunTo[joypad.currentJoypad].x != 0.0f || joyRunTo[joypad.currentJoypad].y != 0.0f)
            {
                stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0.0f, joyRunTo[joypad.currentJoypad].y);
                stick[who].dontWalk = false;
            }
            else
            {
                stick[who].runTo = stick[who].pos3d;
            }
        }

    }

    int RunWithBall(int who)
    {
        int dir = -side;
        if (stick[who].team == Team.Team2)
        {
            dir = -dir;
        }
        int t = (int)stick[who].team;
        int team = (int)stick[who].team == 1 ? 0 : 11;
        int opp = (int)stick[who].team == 1 ? 11 : 0;
        float x_ = stick[who].pos3d.x * dir;
        float z_ = stick[who].pos3d.z;

        // Run, pass or shot with evaluation
        int doPass = 0; // pass = 1, shot = 2
        // The AI decides only when not receiving or kicking.
        if (stick[hasBall].receive == 0 && stick[hasBall].kick == 0)
        {
            timeBall += deltaTime;
            stick[hasBall].dontWalk = true;
            evalRun -= deltaTime;
            // Stronger offence shoots from further out more often.
            bool direct = CCRANDOM_0_1() <= pref_offense[t] / 4.0f;
            float distShootInside = BLOCKX * ((direct ? 3.5f : 5.0f) + CCRANDOM_0_1()); // direct or dribbling
            // Goal keeper has other rules
            if (stick[hasBall].role == Role.Goal)
            {
                if (timeBall > 1.5f || Mathf.Abs(x_) < 40)
                {
                    doPass = UnityEngine.Random.value < 0.5f ? PASS_ : SHOT_;
                }
            }
            // Shot
            else if (evalRun <= 0.0f && x_ > distShootInside && x_ < HALFX - 2.5f &&
                Mathf.Abs(z_) < BLOCKZ * 3.0f)
            {
                doPass = SHOT_;
            }
            // Pass
            else if (evalRun <= 0.0f && CCRANDOM_0_1() * ((int)stick[hasBall].role * 1.0f) < timeBall)
            {
                for (int ki = team; ki < team + 11; ki++)
                {
                    if (ki == who || !stick[ki].active) continue;
                    if (stick[ki].pos3d.x * dir > x_)
                    {
                        doPass = PASS_;
                        break;
                    }
                }
                if (x_ >= BLOCKX * 7 && Mathf.Abs(z_) > BLOCKZ * 3)
                    doPass = PASS_;
            }
            // Pass when far in the opponent half
            else if (evalRun <= 0.0f && x_ > BLOCKX * 6.0f)
            {
                doPass = PASS_;
            }
            // Choose a running direction
            else if (evalRun <= 0.0f)
            {
                // Tries directions every 0.33 s. The list pairs (forward, side) in order of
                // preference; 999 ends it.
                evalRun = 0.333f;
                // Directions to run
                int[] list = new int[]
                {
                    30, 0, 29, 5, 29, -5, 26, 10, 26, -10, 22, 15, 22, -15, 17, 21,
                    17, -21, 10, 27, 10, -27, 0, 30, 0, -30, -22, 15, -22, -15, -30, 0,
                    999, 999,
                };
                // Past HALFZ (x 25) toward goal, the list is turned by 0.5 or 1 rad toward the
                // middle.
                if (x_ > HALFZ) // Always run toward goal
                {
                    float mul = 0.5f;
                    if (x_ > BLOCKX * 7) mul = 1.0f;
                    if (z_ > 0) mul *= -1;
                    for (int ki = 0; list[ki] != 999; ki += 2)
                    {
                        float x = list[ki];
                        float y = list[ki + 1];
                        // Not a true rotation (no sign on sin): both rows add sin*other.
                        list[ki] = (int)(Mathf.Cos(mul) * x + Mathf.Sin(mul) * y);
                        list[ki + 1] = (int)(Mathf.Sin(mul) * x + Mathf.Cos(mul) * y);
                    }
                }
                else
                {
                    // Elsewhere the side offsets are mirrored toward the touchline the stick is
                    // on.
                    int trick = (int)(stick[hasBall].runDir.y * BLOCKX * 0.25f);
                    for (int ki = 0; list[ki] != 999; ki += 2)
                    {
                        if (z_ > 0)
                        {
                            list[ki + 1] -= trick;
                            list[ki + 1] *= -1;
                        }
                        else
                        {
                            list[ki + 1] += trick;
                        }
                    }
                }
                // Restricted forward urge
                bool restrictedForwardUrge = false;
                // Roles stop running straight ahead past their zone.
                if ((stick[hasBall].role == Role.Def && x_ > BLOCKX * 2.0f) ||
                    (stick[hasBall].role == Role.Mid && x_ > BLOCKX * 4.0f) ||
                    (stick[hasBall].role == Role.Off && x_ > BLOCKX * 7.0f))
                    restrictedForwardUrge = true;
                // Find first direction with free space
                int goal = -1;
                for (int ki = 0; list[ki] != 999; ki += 2)
                {
                    float x = list[ki] * BLOCKX * 0.033f;
                    float y = list[ki + 1] * BLOCKX * 0.033f;
                    if (restrictedForwardUrge && list[ki] > 17)
                        continue;
                    if (Mathf.Abs(x_ + x) > HALFX - 2.5f)
                        continue;
                    if (Mathf.Abs(z_ + y) > HALFZ - 2.5f)
                        continue;
                    float dist = 9999f;
                    // Checks the closest opponent that is nearer to the spot than to the carrier.
                    for (int t2 = opp; t2 < opp + 11; t2++)
                    {
                        float tryDist = distance(x_ + x, z_ + y, stick[t2].pos3d.x * dir, stick[t2].pos3d.z);
                        if (tryDist < dist && dist2Sticks(hasBall, t2) > tryDist)
                        {
                            dist = tryDist;
                        }
                    }
                    if (dist > 3.5f)
                    {
                        goal = ki;
                        break;
                    }
                }
                // Run direction with levels
                if (goal != -1)
                {
                    // Higher levels drift the player away from the opposing player
                    float a = 0.0f;
                    // Above level 0, sticks drift away from a defender within 2.5 ahead.
                    if (pp.level != 0)
                    {
                        float distLeft = 9999f;
                        float distRight = 9999f;
                        for (int opp1 = opp + 1; opp1 < opp + 11; opp1++)
                        {
                            float dist = (stick[opp1].pos3d.x) * dir - x_;
                            if (dist > 0 && dist < 2.5f)
                            {
                                float z = stick[hasBall].pos3d.z - stick[opp1].pos3d.z;
                                if (z < 0 && Mathf.Abs(z) < distLeft)
                                {
                                    distLeft = Mathf.Abs(z);
                                }
                                if (z > 0 && z < distRight)
                                {
                                    distRight = z;
                                }
                            }
                        }
                        if (distLeft < distRight && distLeft < BLOCKZ)
                        {
                            a = -BLOCKZ;
                        }
                        else if (distRight < distLeft && distRight < BLOCKZ)
                        {
                            a = BLOCKZ;
                        }
                        if (pp.level == 1)
                        {
                            a *= 0.5f;
                        }
                        else if (pp.level == 2)
                        {
                            a *= 0.75f;
                        }
                    }
                    stick[hasBall].runTo.Set(stick[hasBall].pos3d.x + list[goal] * dir * BLOCKZ * 0.05f,
                        0, stick[hasBall].pos3d.z + list[goal + 1] * BLOCKZ * 0.05f + a);
                }
                // No free path: pass
                else
                {
                    doPass = PASS_;
                }
            }

            // Goalkeeper runs out with the ball
            if (stick[hasBall].role == Role.Goal && stick[hasBall].goaljump == 0)
            {
                if (pp.autoRun || !HasCtrl(hasBall))
                {
                    if (evalRun < 0.0f)
                    {
                        stick[hasBall].runTo.Set(stick[hasBall].pos3d.x + BLOCKX * 1.0f * dir,
                            0.0f, stick[hasBall].pos3d.z);
                        if (pp.autoRun && HasCtrl(hasBall) && stick[hasBall].runTo.x > -(HALFX - BLOCKX))
                            stick[hasBall].runTo.x = -(HALFX - BLOCKX);
                    }
                }
            }
        }

        // dribbel advances a phase from π/2 to π, then makes the ball touch sound and wraps; the
        // ball swings with sin(dribbel).
        if (stick[hasBall].receive != 0)
        {
            dribbel = Mathf.PI / 2;
        }
        else if (dribbel <= Mathf.PI)
        {
            dribbel += deltaTime * 10;
        }
        else if (stick[hasBall].run != 0)
        {
            dribbel -= Mathf.PI;
            if (stick[hadBall].curSpeed > 0.1f)
            {
                PlayRecordableAudioClip(ball.audioClipBallKick, Vector3.zero, 0.3f);
            }
        }

        // Goal keeper hands touch the ball
        if (isGameRunning && stick[hasBall].role == Role.Goal && stick[hasBall].goaljump != 0)
        {
            ball.fixedPos = new Vector3(
                (stick[hasBall].animatedCharacter.transformLeftHand.position.x + stick[hasBall].animatedCharacter.transformRightHand.position.x) * 0.5f,
                ball.y,
                (stick[hasBall].animatedCharacter.transformLeftHand.position.z + stick[hasBall].animatedCharacter.transformRightHand.position.z) * 0.5f * 0.98f);
            ball.fixedHeight = (stick[hasBall].animatedCharacter.transformLeftHand.position.y + stick[hasBall].animatedCharacter.transformRightHand.position.y) * 0.5f;
        }

        // UserRun control
        if (!pp.autoRun && stick[hasBall].receive == 0 && stick[hasBall].kick == 0 && stick[hasBall].goaljump == 0 && HasCtrl(who))
        {
            // Human carrier: stick direction steers; holding button 0 sets a far target so the run
            // keeps going.
            if ((joypad.joy.x != 0.0f || joypad.joy.y != 0.0f || joypad.ButtonPushStart(0)) && !joypad.ButtonPushAfterStart(0)) // Do not run on ball when pass has started
            {
                float x = stick[who].pos3d.x + joypad.joy.x * BLOCKX * 2.5f;
                float z = stick[who].pos3d.z + joypad.joy.y * BLOCKX * 2.5f;
                stick[who].runTo.Set(x, 0.0f, z);
                float mul = joypad.ButtonPush(0, false, Team.NotSet) ? 90f : 2.5f;
                joyRunTo[joypad.currentJoypad].Set(stick[who].pos3d.x + joypad.joy.x * mul,
                    stick[who].pos3d.z + joypad.joy.y * mul);
            }
            else if (joyRunTo[joypad.currentJoypad].x != 0.0f || joyRunTo[joypad.currentJoypad].y != 0.0f)
            {
                stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0.0f, joyRunTo[joypad.currentJoypad].y);
                stick[who].dontWalk = false;
            }
            else
            {
                stick[who].runTo = stick[who].pos3d;
            }
        }
        return doPass;
    }

    // When has ball, run with animation

    void DribbelBall()
    {
        if (isGameRunning && hasBall != -1)
        {
            if (stick[hasBall].run != 0 || stick[hasBall].receive != 0 || stick[hasBall].pass != 0 || stick[hasBall].kick != 0)
            {
                float BALLR = BLOCKX * 0.12f;
                // Ball moves halfway from its place to a point ahead of the feet, eased each
                // physics step.
                ball.fixedPos = new Vector3((ball.x + stick[hasBall].pos3d.x + Mathf.Cos(CC_DEGREES_TO_RADIANS(stick[hasBall].rot3dnow)) * (BALLR + Mathf.Sin(dribbel) * BALLR)) * 0.5f,
                    ball.y,
                    (ball.z + stick[hasBall].pos3d.z - Mathf.Sin(CC_DEGREES_TO_RADIANS(stick[hasBall].rot3dnow)) * (BALLR + Mathf.Sin(dribbel) * BALLR)) * 0.5f);
                ball.fixedHeight = 0.375f;
                // Keepers inside the goal width are kept 0.45 in front of the goal line.
                if (stick[hasBall].role == Role.Goal && Mathf.Abs(ball.fixedPos.z) < GOALZ)
                {
                    ball.fixedPos.x = Mathf.Clamp(ball.fixedPos.x, -(HALFX - 0.45f), +(HALFX - 0.45f));
                }
            }
        }
    }

    void DoShotPass(int who, int doPass)
    {
        int dir = -side;
        if (stick[who].team == Team.Team2)
        {
            dir = -dir;
        }
        int t = (int)stick[who].team;
        int team = (int)stick[who].team == 1 ? 0 : 11;
        int opp = (int)stick[who].team == 1 ? 11 : 0;
        float x_ = stick[who].pos3d.x * dir;
        float z_ = stick[who].pos3d.z;

        // User input for pass and shot
        if (HasCtrl(hasBall))
        {
            doPass = 0;
            if (!pp.autoRun)
            {
                if (joypad.ButtonPushEnd(0) && stick[hasBall].canRun())
                {
                    if (joypad.ButtonPushEnd(1))
                    {
                        doPass = PASS_;
                    }
                    else if (joypad.ButtonPushEnd(2))
                    {
                        doPass = SHOT_;
                    }
                    joypad.ButtonReset(0, false);
                }
                // Button pushed shortly before receiving the ball: direct play
                if (joypad.lastButtonPushed != 0 && joypad.timeSinceLastButtonPushed <= 1.0f)
                {
                    if (lastPass != -1 && lastPass != hasBall && stick[lastPass].team == stick[hasBall].team)
                    {
                        if (joypad.lastButtonPushed == 1)
                        {
                            doPass = PASS_;
                        }
                        else if (joypad.lastButtonPushed == 2)
                        {
                            doPass = SHOT_;
                        }
                        if (joypad.lastButtonPushed != 0) joypad.buttonPressTime = joypad.lastButtonPressTime;
                    }
                    joypad.ButtonReset(0, false);
                }
            }
            // Touch action for pass and shot
            else if (touchEndNodeSpace.x != 0.0f || touchEndNodeSpace.y != 0.0f)
            {
                if ((dir == +1 && touchEndNodeSpace.x > HALFX) || (dir == -1 && touchEndNodeSpace.x < -HALFX))
                {
                    doPass = SHOT_;
                }
                else if (touchEndPassTo != -1)
                {
                    doPass = PASS_;
                }
                touchEndNodeSpaceSaved = touchEndNodeSpace;
            }
        }

        // Start shot
        if (doPass == SHOT_ && stick[hasBall].kick == 0)
        {
            // A ball above GOALY - 0.6 gives a high (volley) kick.
            stick[hasBall].doKick(ball.y > GOALY - 0.6f);
        }
        // Generate shot
        else if (stick[hasBall].kick != 0 && stick[hasBall].timer > 0.1f)
        {
            float dirX = HALFX * dir;
            float dirZ = 0.0f;
            // User
            if (HasCtrl(hasBall))
            {
                if (!pp.autoRun)
                {
                    dirZ = Mathf.Min(joypad.joy.y * 1.75f, 1f) * GOALZ * 0.9f;
                }
                else
                {
                    dirZ = ((touchEndNodeSpaceSaved.z > 0 ? 1 : -1) * 0.6f + 0.3f * CCRANDOM_MINUS1_1()) * GOALZ;
                }
            }
            // AI
            else if (CCRANDOM_0_1() * 1.5f < pref_offense[t])
            {
                dirZ = GOALZ * 0.9f;
                if (z_ < 0)
                {
                    dirZ = -dirZ;
                }
                if (CCRANDOM_0_1() > 0.7f)
                {
                    dirZ = -dirZ;
                }
            }
            else
            {
                dirZ = GOALZ * CCRANDOM_MINUS1_1();
            }
            float dist = distance(stick[hasBall].pos3d.x, stick[hasBall].pos3d.z, dirX, dirZ);
            dist *= 0.1f;
            // Shot force grows with time on the ball, up to the team's offence cap.
            float forceMin = 0.8f + timeBall * 1.0f;
            float forceMax = 0.8f + pref_offense[t] * 0.6f;
            if (forceMin > forceMax)
            {
                forceMin = forceMax;
            }
            if (HasCtrl(hasBall) && !pp.autoRun)
            {
                float speedBust = Mathf.Min(BLOCKX * 0.1f, joypad.buttonPressTime / 0.666f * BLOCKX * 0.1f);
                forceMin += speedBust;
            }
            else
            {
                // bot uses some random speed
                forceMin += Mathf.Clamp(timeBall * 0.25f, 0.0f, 0.5f);
            }
            // Noise grows with force and weak offence; it scales the spread with distance below.
            float noise = (1.5f - pref_offense[t]) * forceMin;
            // Player runs toward his own goal
            bool heAimsForTheWrongGoal = false;
            if (t == 1 && ((stick[hasBall].runDir.x < -0.1f && side < 0) || (stick[hasBall].runDir.x > 0.1f && side > 0))
                || t == 2 && ((stick[hasBall].runDir.x > 0.1f && side < 0) || (stick[hasBall].runDir.x < -0.1f && side > 0)))
                heAimsForTheWrongGoal = true;
            // Only if close to goal - shoot!
            if (Mathf.Abs(ball.x - dirX) < BLOCKX * 6.0f || isSkillgame)
            {
                if (heAimsForTheWrongGoal)
                {
                    forceMin *= 0.75f;
                }
                bool bigBounce = false;
                // Far shots may bounce: the chance rises 0 to 1 from 15 to 50 units off.
                float diff = (Mathf.Abs(ball.x - dirX) - BLOCKX * 3.0f) / (BLOCKX * 7.0f);
                if (forceMin > 1.2f && rnd(0.0f, 1.0f) < diff)
                {
                    bigBounce = true;
                }
                if (isSkillgame) bigBounce = false;

                float shotDirZ = dirZ + CCRANDOM_MINUS1_1() * dist * noise;
                ball.shotTo(dirX, shotDirZ, forceMin, false, bigBounce);
                stat_shots[(int)stick[hasBall].team]++;
                if (!isTutor && !isSpace)
                {
                    PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
                }
                int targetTeam = t == 1 ? 11 : 0;
                getBall = targetTeam;
                hadBall = hasBall;
                hasBall = -1;
                // The keeper reacts after 0.1..0.34 s (lower for strong keepers), 5% of the time
                // 0.1 s later.
                goalieDelay = 0.1f + CCRANDOM_0_1() * (1.2f - pref_goalie[3 - t]) * 0.2f;
                // 5%
                if (CCRANDOM_0_1() > 0.95f)
                {
                    goalieDelay += 0.1f;
                }
            }
            else
            {
                float forceX = dir;
                float forceZ = UnityEngine.Random.value * 0.75f;
                if (HasCtrl(hasBall))
                {
                    if (joypad.joy.x == 0.0f && joypad.joy.y == 0.0f)
                    {
                        joypad.joy = new Vector2(dir, joypad.joy.y);
                    }
                    forceX = joypad.joy.x;
                    forceZ = joypad.joy.y;
                }
                float x = stick[hasBall].pos3d.x + forceX * BLOCKX * 5.5f; // Away from goal
                float z = stick[hasBall].pos3d.z + forceZ * BLOCKX * 5.5f;
                ball.passHigh(x, z, forceMin);
                getBall = -1;
                hadBall = hasBall;
                hasBall = -1;
            }
            if (stick[hadBall].role == Role.Goal)
            {
                endCam(Reason.Goalie);
                startCam();
            }
        }

        // Generate pass
        if (doPass == PASS_ && hasBall != -1)
        {
            int target = -1;
            header = false;
            // Wide in the final third, a cross is played to the most central forward beyond x 30.
            if (stick[hasBall].pos3d.x * dir > BLOCKX * 4.0f && Mathf.Abs(stick[hasBall].pos3d.z) > BLOCKZ * 3.0f)
            {
                if (!HasCtrl(hasBall) ||
                    (stick[hasBall].pos3d.z < 0 && joypad.joy.y > 0.5f) ||
                    (stick[hasBall].pos3d.z > 0 && joypad.joy.y < -0.5f))
                {
                    float minDist = 9999f;
                    for (int ki = team + 5; ki <= team + 10; ki++)
                    {
                        if (ki == hasBall || !stick[ki].active) continue;
                        float dist = Mathf.Abs(stick[ki].pos3d.z);
                        if (dist < minDist && stick[ki].pos3d.x * dir > BLOCKX * 6.0f)
                        {
                            minDist = dist;
                            target = ki;
                            header = true;
                        }
                    }
                }
            }
            if (target == -1 && HasCtrl(hasBall))
            {
                target = StickOnUserPassline(who);
            }
            else if (target == -1)
            {
                float minDist = 9999f;
                float maxDist = 0.0f;
                // Sometimes, by offence rating, the AI passes to the farthest open player under 40
                // instead of the nearest one over GOALZ.
                bool formation = CCRANDOM_0_1() <= pref_offense[t] / 2.0f && stick[hasBall].role != Role.Off;
                for (int ki = team + 1; ki < team + 11; ki++)
                {
                    if (ki == who || !stick[ki].active) continue;
                    if (stick[hasBall].role == Role.Off || stick[ki].role >= stick[hasBall].role || formation)
                    {
                        if (stick[ki].pos3d.x * dir >= x_)
                        {
                            float dist = dist2Sticks(who, ki);
                            if (!formation && dist < minDist && dist > GOALZ)
                            {
                                minDist = dist;
                                target = ki;
                            }
                            else if (formation && dist > maxDist && dist < 40)
                            {
                                maxDist = dist;
                                target = ki;
                            }
                        }
                    }
                }
                // Fallback: the nearest teammate of at most one role higher.
                if (target == -1)
                {
                    minDist = 9999f;
                    for (int ki = team + 1; ki < team + 11; ki++)
                    {
                        if (ki == who || !stick[ki].active) continue;
                        if (stick[ki].role <= stick[hasBall].role + 1)
                        {
                            float dist = dist2Sticks(who, ki);
                            if (dist < minDist)
                            {
                                minDist = dist;
                                target = ki;
                            }
                        }
                    }
                }
            }
            stick[hasBall].doPass();
            float speedBust = Mathf.Min(BLOCKX * 0.75f / 5.0f, joypad.buttonPressTime / 0.666f * BLOCKX * 0.75f / 5.0f);
            if (target != -1)
            {
                float dist = dist2Sticks(hasBall, target);
                dist *= 0.25f;
                float forceMin = 0.4f + timeBall * 1.0f;
                float forceMax = 0.6f + pref_offense[t] * 0.5f;
                if (stick[hasBall].role == Role.Goal)
                {
                    forceMax = 0.7f;
                }
                if (forceMin > forceMax)
                {
                    forceMin = forceMax;
                }
                float noise = 1.5f - pref_offense[t];
                if (HasCtrl(hasBall) && !pp.autoRun)
                {
                    noise = 0.5f;
                    forceMin += speedBust;
                }
                else
                {
                    forceMin += Mathf.Clamp(timeBall * 0.25f, 0.0f, 0.5f);
                }
                float bump = 0.0f;
                if (!header)
                {
                    // Passes lead the receiver: the lead grows with distance and is cut for
                    // sideways passes, capped at ±10.
                    bump = dist * dir * 2.5f / forceMin; // Pass ahead of the receiver
                    if (Mathf.Abs(ball.x - stick[target].pos3d.x) < Mathf.Abs(ball.z - stick[target].pos3d.z))
                    {
                        bump *= 0.25f;
                    }
                    bump = Mathf.Clamp(bump, -10.0f, +10.0f);
                }
                float x = stick[target].pos3d.x + CCRANDOM_MINUS1_1() * dist * noise + bump;
                float z = stick[target].pos3d.z + CCRANDOM_MINUS1_1() * dist * noise;
                if (!header)
                {
                    ball.passTo(x, z, forceMin, false, true);
                }
                else
                {
                    ball.passHeader(x, z);
                }
                stat_passes[(int)stick[hasBall].team]++;
            }
            else
            {
                float forceMin = 0.7f + CCRANDOM_0_1() * 0.2f;
                float x;
                float z;
                if (HasCtrl(hasBall))
                {
                    x = ball.x + joypad.joy.x * BLOCKX * 3.0f;
                    z = ball.z + joypad.joy.y * BLOCKX * 3.0f;
                    forceMin += speedBust;
                }
                else
                {
                    x = stick[hasBall].pos3d.x + 5 * dir;
                    z = CCRANDOM_MINUS1_1() * 5 * 0.25f;
                }
                ball.passTo(x, z, forceMin, false, true);
            }
            getBall = target;
            hadBall = hasBall;
            hasBall = -1;
            SetCtrl(getBall, joypad.currentJoypad);
            if (stick[hadBall].role == Role.Goal)
            {
                endCam(Reason.Goalie);
                startCam();
            }
        }
    }

    void DoHeaderShot(int who)
    {
        int dir = -side;
        if (stick[who].team == Team.Team2)
        {
            dir = -dir;
        }
        int t = (int)stick[who].team;
        int team = (int)stick[who].team == 1 ? 0 : 11;
        int opp = (int)stick[who].team == 1 ? 11 : 0;
        float x_ = stick[who].pos3d.x * dir;
        float z_ = stick[who].pos3d.z;

        // Header only once the jump kick is past 0.3 s and the ball is head high.
        if (stick[who].kick == 2 && stick[who].timer > 0.3f && distToBall(who) < 1.0f &&
            ball.y > GOALY - 0.3f && ball.y < BLOCKZ * 0.9f)
        {
            float dirX = HALFX * dir;
            float dirZ = 0.0f;
            if (!pp.autoRun && HasCtrl(who))
            {
                dirZ = Mathf.Min(joypad.joy.y * 1.75f, 1f) * GOALZ * 0.9f;
            }
            else if (CCRANDOM_0_1() * 1.5f < pref_offense[t])
            {
                dirZ = GOALZ * 0.9f;
                if (z_ < 0)
                {
                    dirZ = -dirZ;
                }
                if (CCRANDOM_0_1() > 0.7f)
                {
                    dirZ = -dirZ;
                }
            }
            else
            {
                dirZ = GOALZ * CCRANDOM_MINUS1_1();
            }
            float shotDirZ = dirZ;
            bool bigBounce = CCRANDOM_0_1() * 1.2f < pref_offense[t];
            ball.shotTo(dirX, shotDirZ, 1.2f, bigBounce, false);
            stat_shots[(int)stick[who].team]++;
            if (!isTutor && !isSpace)
            {
                PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
            }
            int targetTeam = t == 1 ? 11 : 0;
            getBall = targetTeam;
            hadBall = who;
            hasBall = -1;
            goalieDelay = 0.1f + CCRANDOM_0_1() * (1.2f - pref_goalie[3 - t]) * 0.2f;
            // 5%
            if (CCRANDOM_0_1() > 0.95f)
            {
                goalieDelay += 0.1f;
            }
            header = false;
        }
        // A header attempt ends once the ball has bounced after 1 s.
        if (ball.flyTime > 1.0f && ball.bounce)
        {
            header = false;
        }
    }

    void RunReceive(int who)
    {
        int dir = -side;
        if (stick[who].team == Team.Team2)
        {
            dir = -dir;
        }
        int t = (int)stick[who].team;
        float x_ = stick[who].pos3d.x * dir;
        float z_ = stick[who].pos3d.z;
        if (out_ == 0)
        {
            // Receive with closest time and position
            float minDist = 999f;
            int interpolate = -1;
            // Looks at every fifth preview step; preview must hold at least 60 steps.
            for (int ki = 0; ki < 60; ki += 5)
            {
                float dist = distance(stick[getBall].pos3d.x, stick[getBall].pos3d.z, ball.preview[ki].x, ball.preview[ki].z);
                if (stick[getBall].role == Role.Goal)
                {
                    // The keeper targets the step just before the ball crosses the line or reaches
                    // him; at step 0 that gives -1, so he waits.
                    if (Mathf.Abs(ball.preview[ki].x) > HALFX || dist < BLOCKX * 0.25f)
                    {
                        interpolate = ki - 1;
                        break;
                    }
                }
                else
                {
                    float dx = Mathf.Abs(stick[getBall].pos3d.x - ball.preview[ki].x);
                    float dz = Mathf.Abs(stick[getBall].pos3d.z - ball.preview[ki].z);
                    // Field players prefer steps on their z line; balls already past them at speed
                    // cost one block more.
                    dist += dz * 10f;
                    if (ball.preview[ki].x * dir < stick[getBall].pos3d.x * dir && dx > dz && ball.speed > 15f)
                    {
                        dist += BLOCKX;
                    }
                    if (dist < minDist)
                    {
                        minDist = dist;
                        interpolate = ki;
                    }
                }
            }
            if (stick[getBall].role == Role.Goal)
            {
                goalieDelay -= deltaTime;
                // Goal keeper anticipation
                if (goalieDelay <= 0 && interpolate >= 0)
                {
                    stick[getBall].runTo.Set(ball.preview[interpolate].x, 0.0f, ball.preview[interpolate].z);
                    stick[getBall].dontWalk = true;
                    float limit = 0.75f;
                    stick[getBall].runTo.x = Mathf.Clamp(stick[getBall].runTo.x,
                        -HALFX + limit, HALFX - limit);
                    stick[getBall].runTo.z = Mathf.Clamp(stick[getBall].runTo.z, -5.0f, 5.0f);
                    // The keeper dives when the ball is under 25 steps away.
                    if (interpolate < 25)
                    {
                        stick[getBall].doGoalJump(0.0f);
                    }
                }
                // Catch or deflect the ball
                if (distToBall(getBall) < 1.0f && ball.y < GOALY * 1.2f)
                {
                    bool caught = false;
                    // Slow balls, or by chance strong keepers, are caught; otherwise 90% are
                    // deflected.
                    if ((ball.speed < 35f || CCRANDOM_0_1() < pref_goalie[t] * 0.4f) && ball.y < GOALY)
                    {
                        ball.accX = 0.0f;
                        ball.accY = 0.0f;
                        ball.accZ = 0.0f;
                        getBall = -1;
                        lastPass = -1;
                        hasBall = who;
                        hadBall = who;
                        SetCtrl(hasBall);
                        caught = true;
                    }
                    if (!caught && CCRANDOM_0_1() < 0.9f)
                    {
                        float noiseX = this.rnd(-0.2f, +0.2f);
                        float noiseZ = this.rnd(-0.2f, +0.2f);
                        bool big = CCRANDOM_0_1() < pref_goalie[t] - 0.1f;
                        if (big)
                        {
                            if (CCRANDOM_0_1() < 0.75f)
                            {
                                ball.accX *= -0.3f + noiseX;
                                if (ball.z < 0)
                                {
                                    ball.accZ = -Mathf.Abs(ball.accX) - noiseZ;
                                }
                                else
                                {
                                    ball.accZ = +Mathf.Abs(ball.accX) + noiseZ;
                                }
                                ball.accY *= 1.2f + this.rnd(-0.2f, +0.2f);
                            }
                            else
                            {
                                ball.accX *= 0.3f;
                                ball.accZ *= 0.3f;
                                ball.accY = 25.0f;
                            }
                        }
                        else
                        {
                            bool mini = CCRANDOM_0_1() < pref_goalie[t] - 0.1f;
                            if (mini)
                            {
                                ball.accX *= 0.1f + noiseX;
                                ball.accZ *= 1.2f - noiseZ;
                            }
                            else
                            {
                                ball.accX *= 0.25f + noiseX;
                                ball.accZ *= 0.25f + noiseZ;
                            }
                            ball.accY *= 1.2f + this.rnd(-0.2f, +0.2f);
                        }
                        lastTouch = who;
                        getBall = -1;
                        hasBall = -1;
                        hadBall = -1;
                    }
                    if (HasCtrl(who))
                    {
                        joypad.ButtonReset(0, false);
                    }
                    PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
                    timeBall = 0.0f;
                    evalRun = 0.0f;
                }
            }
            // Field player receives the ball
            else
            {
                // Throws if no step was picked (interpolate -1).
                stick[getBall].runTo.Set(ball.preview[interpolate].x, 0.0f, ball.preview[interpolate].z);
                stick[getBall].dontWalk = interpolate < 20;
                if (stick[getBall].receive == 0 && stick[getBall].kick == 0)
                {
                    bool receive = false;
                    // The stick starts receiving when the ball will be within 1 unit in 5..15
                    // steps.
                    for (int ki = !header ? 10 : 15; ki > 0; ki -= 5)
                    {
                        if (distance(stick[getBall].pos3d.x, stick[getBall].pos3d.z, ball.preview[ki].x, ball.preview[ki].z) < 1.0f)
                        {
                            receive = true;
                        }
                    }
                    if (header && !pp.autoRun && HasCtrl(getBall))
                    {
                        receive = joypad.ButtonPushStart(0);
                    }
                    if (receive)
                    {
                        bool jumping = ball.y > GOALY;
                        if (header)
                        {
                            stick[getBall].doKick(header);
                        }
                        else
                        {
                            stick[getBall].doReceive(jumping);
                        }
                    }
                }
                // The ball is taken within 1 unit below head height; a jump stops it dead.
                if (distToBall(getBall) < 1.0f && ball.y < BLOCKZ * 0.9f && stick[getBall].receive > 0)
                {
                    if (stick[getBall].jump > 0)
                    {
                        ball.accX = 0.0f;
                        ball.accY = 0.0f;
                        ball.accZ = 0.0f;
                    }
                    else
                    {
                        ball.accX *= -0.1f;
                        ball.accY = 0.0f;
                        ball.accZ *= -0.1f;
                    }
                    if (stick[getBall].role != Role.Goal)
                    {
                        stat_passok[(int)stick[getBall].team]++;
                    }
                    PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
                    getBall = -1;
                    // lastPass notes the passer so that a quick button press works as a one-touch
                    // pass.
                    lastPass = hadBall;
                    hasBall = who;
                    hadBall = who;
                    timeBall = 0.0f;
                    evalRun = 0.0f;
                    SetCtrl(hasBall);
                }
            }
        }
    }

    void CheckGoalLine(int who)
    {
        int interpolate = -1;
        for (int ki = 0; ki < 60; ki += 5)
        {
            if (Mathf.Abs(ball.preview[ki].x) > HALFX && Mathf.Abs(ball.preview[ki].z) < BLOCKZ * 0.9f)
            {
                interpolate = ki - 1;
                break;
            }
        }
        if (interpolate >= 0)
        {
            stick[who].runTo.Set(ball.preview[interpolate].x, 0.0f, ball.preview[interpolate].z);
        }
    }

    void Intercept(int who)
    {
        // Only opponents of the carrier, or anyone on a loose ball that is fast or has flown 0.25
        // s.
        bool applies = hasBall != who && (hasBall == -1 || stick[who].team != stick[hasBall].team) && (ball.flyTime > 0.25f || ball.speed >= 40f);
        if (!applies) return;
        // Timing
        float grace = 1.0f;
        // A stick holding position gets a wider reach the longer the carrier keeps the ball.
        if (distToRunTo(who) < 0.5f && timeBall > 2.0f)
        {
            grace += timeBall * 5.0f * 0.1f;
        }
        // Counts time near the ball
        if (distToBall(who) <= grace)
        {
            stick[who].interceptCnt += deltaTime;
        }
        else if (stick[who].interceptCnt > 0.0f)
        {
            stick[who].interceptCnt -= deltaTime;
        }
        bool interceptable = distToBall(who) <= 1.0f || (hasBall != -1 && dist2Sticks(who, hasBall) <= 1.0f);
        // Ball overtaken
        if (interceptable && ball.y < GOALZ * 0.9f)
        {
            // Keeper keeps the ball
            if (hasBall != -1 && stick[hasBall].role == Role.Goal && Mathf.Abs(stick[hasBall].pos3d.x) >= BLOCKX * 7 && timeBall < 5)
            {
                return;
            }
            // Ball just played by the goal keeper
            if (hadBall != -1 && stick[hadBall].role == Role.Goal && ball.flyTime < 1.0f)
            {
                return;
            }
            // Intercept carefully
            if (hasBall != -1 && ball.speed < 40f
                 && stick[who].slide == 0 && stick[who].defend == 0.0f && stick[who].interceptCnt < (3 - pp.level) * 0.0333f)
            {
                return;
            }
            // Count number of players in physics mode
            int activePlayers = 0;
            for (int ki = 0; ki < 22; ki++)
            {
                activePlayers += !stick[ki].isPhysics() ? 0 : 1;
            }
            // Has ball - tackling or stopping the ball
            if (hasBall != -1)
            {
                // The faint (ragdoll) is used only if at most 2 sticks are already in physics.
                if (stick[who].slide > 0 && stick[who].timer < 0.3f && activePlayers <= 2)
                {
                    stick[hasBall].doFaint();
                }
                else
                {
                    stick[hasBall].doTrip(true);
                }
                // Foul in the penalty area
                bool foulPlayed = !isSpace && !isTutor && CCRANDOM_0_1() < 0.9f;
                if (stick[who].slide != 0)
                {
                    // A slide in the box by the defending side gives a penalty 90% of the time.
                    if (foulPlayed && Mathf.Abs(stick[hasBall].pos3d.x) > 30.5f
                         && Mathf.Abs(stick[hasBall].pos3d.z) < 14.5f)
                    {
                        if ((stick[hasBall].team == Team.Team1 && side == -1 && ball.x > 0)
                            || (stick[hasBall].team == Team.Team1 && side == +1 && ball.x < 0)
                            || (stick[hasBall].team == Team.Team2 && side == -1 && ball.x < 0)
                            || (stick[hasBall].team == Team.Team2 && side == +1 && ball.x > 0))
                        {
                            foul = (int)stick[who].team;
                            timer = 0.0f;
                        }
                    }
                }
                PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
            }
            // Go get the ball
            if ((ball.speed < 40f && stick[who].receive == 0) || stick[who].role == Role.Goal)
            {
                if (stick[who].slide == 0 && !isSkillgame)
                {
                    bool jumpUp = ball.y > GOALY && !(stick[who].role == Role.Goal);
                    stick[who].doReceive(jumpUp);
                }
                ball.accY = ball.accZ = ball.accX = 0.0f;
                // Correct out
                if (ball.x >= HALFX) ball.x = +(HALFX - 1.0f);
                if (ball.x <= -HALFX) ball.x = -(HALFX - 1.0f);
                // Catch ball
                if (stick[who].slide == 0)
                {
                    getBall = -1;
                    lastPass = -1;
                    hasBall = who;
                    hadBall = who;
                    SetCtrl(hasBall);
                    if (HasCtrl(who) && stick[who].role == Role.Goal)
                    {
                        joypad.ButtonReset(0, false);
                    }
                }
                // Slide miss
                else
                {
                    getBall = -1;
                    hasBall = -1;
                    hadBall = -1;
                    if (HasCtrl(who))
                    {
                        joypad.ButtonReset(0, false);
                    }
                }
                if (stick[who].slide == 0)
                {
                    PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
                }
            }
            // Kick the ball away
            else if (stick[who].slide == 0 && hadBall != -1 && stick[hadBall].team != stick[who].team)
            {
                if (activePlayers < 2)
                {
                    stick[who].doFaint();
                }
                else
                {
                    stick[who].doTrip(true);
                }
                float noise = CCRANDOM_MINUS1_1() / 10.0f;
                ball.accX *= -0.2f + noise;
                ball.accZ *= 0.2f;
                ball.accY *= 1.2f;
                lastTouch = who;
                getBall = -1;
                hasBall = -1;
                hadBall = -1;
                PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
            }
            // Both
            timeBall = 0;
            evalRun = 0;
            if (stick[who].defend != 0.0f)
            {
                joypad.ButtonReset(0, false);
                stick[who].defend = 0.0f;
            }
        }
        // Close to ball: AI slide tackle
        else if (hasBall != -1 && !HasCtrl(who) && stick[who].role != Role.Goal && CCRANDOM_0_1() < pref_defense[(int)stick[who].team] / 33.3f)
        {
            // Fewer tackles on low levels and near the own goal
            float rnd = CCRANDOM_0_1();
            // Empty branch: no tackle at level 0, 33% fewer at level 1, and fewer near the own
            // goal, dropping further after each penalty given.
            if (pp.level == 0 || (pp.level == 1 && rnd < 0.33f) || (Mathf.Abs(stick[who].pos3d.x) > BLOCKX * 6 && rnd < 0.8f + stat_penalty[(int)stick[who].team] * 0.1f))
            {}
            else
            {
                float dist = dist2Sticks(who, hasBall);
                // The slide is tried only at 2.5 to 3.2 units from the carrier.
                if (stick[who].canRun() && ball.y < GOALY - 0.3f && dist > BLOCKZ * 0.5f && dist < BLOCKZ * 0.64f)
                {
                    stick[who].runTo.Set(stick[hasBall].pos3d.x + stick[hasBall].runDir.x * BLOCKX * 0.3f,
                        0, stick[hasBall].pos3d.z + stick[hasBall].runDir.y * BLOCKX * 0.12f);
                    stick[who].doSlide();
                }
            }
        }
        else if (hasBall != -1 && HasCtrl(who) && joypad.ButtonPush(2, false, Team.NotSet) && stick[who].canRun())
        {
            stick[who].runTo.Set(stick[hasBall].pos3d.x + stick[hasBall].runDir.x * BLOCKX * 0.3f,
                0, stick[hasBall].pos3d.z + stick[hasBall].runDir.y * BLOCKX * 0.12f);
            stick[who].doSlide();
            joypad.ButtonReset(0, false);
        }
    }

    /// <summary>
    /// Sends each team's nearest runnable stick to the ball. Keepers go only if nearer than the
    /// other team's chaser.
    /// </summary>
    void GoForBall()
    {
        float mindist1 = 999f;
        int mindist1_ki = 0;
        int ball1 = 0;
        for (int ki = 0; ki < 11; ki++)
        {
            if (!stick[ki].canRun()) continue;
            float dist = distance(stick[ki].pos3d.x, stick[ki].pos3d.z, ball.preview[ball1].x, ball.preview[ball1].z);
            if (dist < mindist1)
            {
                mindist1 = dist;
                mindist1_ki = ki;
            }
        }
        float mindist2 = 999f;
        int mindist2_ki = 0;
        int ball2 = 0;
        for (int ki = 11; ki < 22; ki++)
        {
            if (!stick[ki].canRun()) continue;
            float dist = distance(stick[ki].pos3d.x, stick[ki].pos3d.z, ball.preview[ball2].x, ball.preview[ball2].z);
            if (dist < mindist2)
            {
                mindist2 = dist;
                mindist2_ki = ki;
            }
        }

        if (stick[mindist1_ki].role == Role.Goal && mindist1 > mindist2)
        {
            mindist1_ki = -1;
        }
        if (stick[mindist2_ki].role == Role.Goal && mindist2 > mindist1)
        {
            mindist2_ki = -1;
        }

        // A receiver slower than ball.speed/70 is left to its receive run.
        float factor = ball.speed / 70.0f;
        if (mindist1_ki != -1 && mindist1_ki == getBall)
        {
            if (stick[mindist1_ki].role != Role.Goal && factor > stick[mindist1_ki].curSpeed)
            {
                mindist1_ki = -1;
            }
        }
        if (mindist2_ki != -1 && mindist2_ki == getBall)
        {
            if (stick[mindist2_ki].role != Role.Goal && factor > stick[mindist2_ki].curSpeed)
            {
                mindist2_ki = -1;
            }
        }

        if (mindist1_ki != -1 && Mathf.Abs(ball.preview[ball1].x) < HALFX + 0.9f)
        {
            stick[mindist1_ki].runTo.Set(ball.preview[ball1].x, 0.0f, ball.preview[ball1].z);
            stick[mindist1_ki].dontWalk = true;
        }
        if (mindist2_ki != -1 && Mathf.Abs(ball.preview[ball2].x) < HALFX + 0.9f)
        {
            // At level 0 the Team2 chaser holds back while someone still has the ball.
            if (pp.level == 0 && hasBall != -1 && !HasCtrl(mindist2_ki))
            {
                return;
            }
            stick[mindist2_ki].runTo.Set(ball.preview[ball2].x, 0.0f, ball.preview[ball2].z);
            stick[mindist2_ki].dontWalk = true;
        }
    }

    void Defend()
    {
        stick[hasBall].defend = 0;
        // A keeper holding the ball deep gets up to 5 s unmarked.
        if (stick[hasBall].role == Role.Goal && Mathf.Abs(stick[hasBall].pos3d.x) > BLOCKX * 7 && timeBall < 5)
        {
            return;
        }
        float mindist = 999;
        int mindist_who = -1;
        int opp = 0;
        if (stick[hasBall].team == Team.Team1)
        {
            opp += 11;
        }
        int dir = -side;
        if (stick[hasBall].team == Team.Team2)
        {
            dir = -dir;
        }
        float x_ = stick[hasBall].pos3d.x * dir; // HasBall X
        float z_ = stick[hasBall].pos3d.z; // HasBall Z

        // Goal keeper defends too when the ball is in front of the goal
        int defenseOffset = 1;
        // The keeper helps only when the carrier is within 37.5 of goal and inside z ±5.75.
        if (Mathf.Abs(x_) > HALFX / 1.2f && Mathf.Abs(z_) < 5.75f && stick[hasBall].role != Role.Goal)
        {
            defenseOffset = 0;
        }

        for (int i = opp + defenseOffset; i < opp + 11; i++)
        {
            if (!stick[i].canRun()) continue;
            // Prefers defenders up to 3 blocks goalward of the carrier; otherwise the nearest.
            if (stick[i].pos3d.x * dir < x_ || stick[i].pos3d.x * dir > x_ + BLOCKX * 3) continue;
            float dist = dist2Sticks(hasBall, i);

            if (dist < mindist)
            {
                mindist = dist;
                mindist_who = i;
            }
        }
        if (mindist_who == -1)
        {
            mindist = 999;
            for (int i = opp + defenseOffset; i < opp + 11; i++)
            {
                if (!stick[i].canRun()) continue;
                float dist = dist2Sticks(hasBall, i);
                if (dist <= mindist)
                {
                    mindist = dist;
                    mindist_who = i;
                }
            }
        }

        // A human defender presses only while button 1 is held (or in touch mode).
        if (HasCtrl(mindist_who))
        {
            bool useDefendCode = joypad.ButtonPush(1, false, Team.NotSet) || pp.autoRun;
            if (!useDefendCode)
            {
                for (int i = opp; i < opp + 11; i++)
                {
                    stick[i].defend = 0;
                }
                return;
            }
        }
        else
        {
            if (mindist_who == -1) return; // No one can defend
            if (stick[mindist_who].defend == 0.0f)
            {
                for (int i = 0; i < 22; i++)
                {
                    stick[i].defend = 0;
                }
                if (stick[mindist_who].role != Role.Goal)
                {
                    if (pp.level == 0 && timeBall < 5 || (pp.level == 1 && CCRANDOM_0_1() < 0.5f))
                    {
                        return;
                    }
                    if (CCRANDOM_0_1() * 1.5f > pref_defense[(int)stick[mindist_who].team])
                    {
                        return;
                    }
                }
            }
        }

        // defend grows per second (faster on high levels); the marker closes in as it nears 2.5.
        stick[mindist_who].defend += (pp.level != 3 ? 1.0f : 2.0f) * deltaTime;
        if (pp.level == 3)
        {
            stick[mindist_who].dontWalk = true;
        }
        if (pp.level >= 2 && stick[mindist_who].role == Role.Mid)
        {
            stick[mindist_who].defend += deltaTime;
        }
        else if (pp.level >= 2 && stick[mindist_who].role == Role.Def)
        {
            stick[mindist_who].defend += deltaTime * 1.0f;
            stick[mindist_who].dontWalk = true;
        }
        // At defend 0 the marker stands 5 units goalward; it is capped near the carrier.
        float d = 1.0f - stick[mindist_who].defend / 2.5f;
        if (d < 0.01f)
        {
            d = 0.01f;
        }
        float x = Mathf.Clamp(stick[hasBall].pos3d.x + BLOCKX * dir * d, -(HALFX - 2.25f), +(HALFX - 2.25f));
        stick[mindist_who].runTo.Set(x, 0, stick[hasBall].pos3d.z * 0.98f);
    }

    // Intro animation stuff

    void nextStep(ref int state)
    {
        state++;
        timer = 0.0f;
    }

    void prepareStartup()
    {
        for (int ki = 0; ki < 11; ki++)
        {
            // Standard positions at the middle line
            if (!isSpace)
            {
                stick[ki].pos3d.Set((-3.2f + ki * 0.25f + CCRANDOM_MINUS1_1() * 0.02f) * BLOCKX, 0.0f, (-1.0f + CCRANDOM_MINUS1_1() * 0.03f) * BLOCKX);
                stick[ki + 11].pos3d.Set((+3.2f - ki * 0.25f + CCRANDOM_MINUS1_1() * 0.02f) * BLOCKX, 0.0f, (-1.0f + CCRANDOM_MINUS1_1() * 0.03f) * BLOCKX);
                stick[ki].runTo = stick[ki].pos3d;
                stick[ki + 11].runTo = stick[ki + 11].pos3d;
            }
        }
    }

    void doIntro()
    {
        // Introduction: teams line up at mid field with the team flags,
        // glitter guns fire on the left and then on the right side while players cheer,
        // then the kick-off starts. A button push skips the intro.

        int stepNo = 1;

        // Line up
        if (intro == stepNo++)
        {
            cameraMove.Follow(ball.gameObject, 0.0f, cameraMove.basePos.y, cameraMove.basePos.z);
            prepareStartup();
            foreach (var aStick in stick)
            {
                aStick.rot3d = aStick.rot3dnow = 90;
                aStick.rotationFixed = true;
            }
            // Set team logos
            var teamFlag = GameObject.Find("TeamFlagLeft");
            if (pp.selectedTeam1.logo != null)
            {
                GameEngineMisc.SpriteFromAtlasToMaterial(pp.selectedTeam1.logo, teamFlag.GetComponent<SkinnedMeshRenderer>().material);
            }
            teamFlag = GameObject.Find("TeamFlagRight");
            if (pp.selectedTeam2.logo != null)
            {
                GameEngineMisc.SpriteFromAtlasToMaterial(pp.selectedTeam2.logo, teamFlag.GetComponent<SkinnedMeshRenderer>().material);
            }
            nextStep(ref intro);
        }
        if (intro == stepNo++ && timer > 1.8f)
        {
            AudioSource.PlayClipAtPoint(audioClipCrowdExcite, Vector3.zero);
            nextStep(ref intro);
        }
        // Camera start position
        if (intro == stepNo++)
        {
            cameraMove.Follow(ball.gameObject, -BLOCKX * 2, cameraMove.basePos.y * 0.8f, cameraMove.basePos.z * 0.75f);
            nextStep(ref intro);
        }
        if (intro == stepNo++ && timer > 1.5f)
        {
            ParticleSystem glitter = GameObject.Find("Glitter").GetComponent<ParticleSystem>();
            glitter.Play();
            AudioSource.PlayClipAtPoint(audioClipGlittergun, Vector3.zero);
            nextStep(ref intro);
        }
        if (intro == stepNo++ && timer > 0.4f)
        {
            for (int ki = 0; ki < 3; ki++)
            {
                int who = rnd(0, 10);
                stick[who].doChearJump();
            }
            AudioSource.PlayClipAtPoint(audioClipCrowdGoal, Vector3.zero);
            nextStep(ref intro);
        }
        if (intro == stepNo++ && timer > 1.5f)
        {
            nextStep(ref intro);
        }
        if (intro == stepNo++)
        {
            cameraMove.Follow(ball.gameObject, +BLOCKX * 2, cameraMove.basePos.y * 0.8f, cameraMove.basePos.z * 0.75f);
            nextStep(ref intro);
        }
        if (intro == stepNo++ && timer > 1.5f)
        {
            ParticleSystem glitter = GameObject.Find("Glitter").GetComponent<ParticleSystem>();
            glitter.transform.position = new Vector3(-glitter.transform.position.x, glitter.transform.position.y, glitter.transform.position.z);
            glitter.transform.rotation = Quaternion.Euler(
                glitter.transform.rotation.eulerAngles.x,
                glitter.transform.rotation.eulerAngles.y - 10.0f,
                glitter.transform.rotation.eulerAngles.z);
            glitter.Play();
            AudioSource.PlayClipAtPoint(audioClipGlittergun, Vector3.zero);
            nextStep(ref intro);
        }
        if (intro == stepNo++ && timer > 0.4f)
        {
            for (int ki = 0; ki < 3; ki++)
            {
                int who = rnd(11, 22);
                stick[who].doChearJump();
            }
            AudioSource.PlayClipAtPoint(audioClipCrowdGoal, Vector3.zero);
            nextStep(ref intro);
        }
        if (intro == stepNo++ && timer > 1.7f)
        {
            nextStep(ref intro);
        }
        if (intro <= 2 && timer < 1.0f)
        {
            joypad.ButtonReset(0, true);
        }
        // A press after step 2 skips the rest and puts everyone at their base spots.
        if (intro >= 2 && intro < stepNo && joypad.ButtonPush(0, true, Team.NotSet))
        {
            userQuit = true;
            intro = stepNo;
            timer = 1.0f;
            foreach (var aStick in stick)
            {
                aStick.pos3d = aStick.runTo = aStick.basePos;
            }
        }
        if (intro == stepNo++)
        {
            cameraMove.Follow(ball.gameObject, 0.0f, cameraMove.basePos.y, cameraMove.basePos.z);
            var teamFlag = GameObject.Find("TeamFlagRight");
            StartCoroutine(FadeOut(0.0f, teamFlag, teamFlag.GetComponent<SkinnedMeshRenderer>().material));
            StartCoroutine(FadeOut(0.0f, teamFlag.GetComponentInChildren<SpriteRenderer>()));
            teamFlag = GameObject.Find("TeamFlagLeft");
            StartCoroutine(FadeOut(0.0f, teamFlag, teamFlag.GetComponent<SkinnedMeshRenderer>().material));
            StartCoroutine(FadeOut(0.0f, teamFlag.GetComponentInChildren<SpriteRenderer>()));
            // Enable players to leave
            foreach (var aStick in stick)
            {
                aStick.dontRun = false;
                aStick.rotationFixed = false;
            }
            nextStep(ref intro);
        }
        // Runs on userQuit even from the skip branch above, since && binds tighter than ||.
        if (intro == stepNo++ && timer > 0.1f || userQuit)
        {
            intro = 0;
            timer = 0.0f;
            // Kick-off
            prepareKickoff();
            if (userQuit)
            {
                foreach (var aStick in stick)
                {
                    aStick.pos3d = aStick.runTo;
                }
            }
        }
    }

    IEnumerator FadeOut(float waitTime, SpriteRenderer sprite)
    {
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f);
        sprite.enabled = true;
        yield return new WaitForSeconds(waitTime);
        while (sprite.color.a > 0.05f)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Clamp01(sprite.color.a - deltaTime * 2));
            yield return null;
        }
        sprite.enabled = false;
    }

    IEnumerator FadeOut(float waitTime, GameObject go, Material material)
    {
        material.color = new Color(material.color.r, material.color.g, material.color.b, 1.0f);
        yield return new WaitForSeconds(waitTime);
        while (material.color.a > 0.05f)
        {
            material.color = new Color(material.color.r, material.color.g, material.color.b, Mathf.Clamp01(material.color.a - deltaTime * 2));
            yield return null;
        }
        go.SetActive(false);
    }

    private void ShowTutor()
    {
        if (timer > 0.5f && tutorShown == 0)
        {
            tutorShown++;
            hud.ShowTutor(Hud.TutorInfo.welcome);
        }
        else if (timer > 0.5f && !IsPause() && tutorShown == 1)
        {
            tutorShown++;
            hud.ShowTutor(Hud.TutorInfo.info1);
        }
        else if (timer > 0.5f && !IsPause() && tutorShown == 2)
        {
            tutorShown++;
            hud.ShowTutor(Hud.TutorInfo.info2);
        }
        else if (hasBall != -1 && stick[hasBall].team == Team.Team2 && tutorShown == 3)
        {
            tutorShown++;
            hud.ShowTutor(Hud.TutorInfo.info3);
        }
    }

    void ShowEasyGameInfo()
    {
        if (timer > 0.5f && easyShown == 0)
        {
            easyShown++;
            hud.ShowTutor(Hud.TutorInfo.easyGame);
        }
    }

    static int PASS_ = 1;
    static int SHOT_ = 2;

    #region SkillGame

    bool userQuit;
    int tutorShown;
    int easyShown;
    int skillgameNext = 1;
    int skillgameLevel = 0;
    int skillgameBall;
    int skillgameStep = 0;
    bool[] skillgameGoal = new bool[3];
    Skillgame skillgame;
    Transform[] skillgameBallPositions;
    Ball[] skillBalls;
    Ball evaluateBall;
    bool skillgameStarted;

    #endregion //Skillgame

    void prepareSkillgame()
    {
        // Set player position
        stick[9].pos3d = new Vector3(10.0f, 0.0f, 0.0f);
        stick[9].runTo = stick[9].basePos = stick[9].pos3d;
        // Skillgame plays with a single stick, KI 9, at x 10.
        stick[9].SetBodyColliderActive(true);
        // inactive players
        for (int ki = 0; ki < sticks; ki++)
        {
            if (!stick[ki].active)
            {
                // Spectator mode
                stick[ki].pos3d.z = -100;
                stick[ki].runTo = stick[ki].pos3d;
                stick[ki].basePos = stick[ki].pos3d;
            }
        }
        // init stuff
        hasBall = -1;
        hadBall = hasBall;
        SetCtrl(9);
        skillgameStep = 0;
        goal = 0;

        GameObject skillgames = GameObject.Find("Skillgames");
        Skillgame[] skillgameArray = skillgames.transform.GetComponentsInChildren<Skillgame>(true);
        foreach (var aSkillgame in skillgameArray)
        {
            aSkillgame.gameObject.SetActive(aSkillgame.firstGame);
            if (aSkillgame.firstGame)
            {
                this.skillgame = aSkillgame;
            }
        }

        //make skill balls
        skillBalls = new Ball[3];
        skillBalls[0] = ball;
        for (int ki = 1; ki < 3; ki++)
        {
            skillBalls[ki] = Instantiate(ball);
            skillBalls[ki].shadow1 = Instantiate(ball.shadow1);
            skillBalls[ki].shadow2 = Instantiate(ball.shadow2);
        }

        setNextLevel(skillgame);

        ball.reset(skillgameBallPositions[skillgameBall].position.x, skillgameBallPositions[skillgameBall].position.y, skillgameBallPositions[skillgameBall].position.z);
    }

    void updateSkillgame()
    {
        if (skillBalls == null)
        {
            return;
        }
        if (skillgame == null)
        {
            if (skillgameLevel > 0)
            { // finished
                showSkillgameResult();
            }
            return;
        }

        // count time if needed
        if (skillgameStarted)
        {
            time += 1.0f * Game.deltaTimeFactor;
        }

        for (int ki = 0; ki < sticks; ki++)
        {
            if (!stick[ki].active)
            {
                // Spectator mode
                stick[ki].pos3d.z = -100;
                stick[ki].runTo = stick[ki].pos3d;
                stick[ki].doStand();
            }
            else
            {
                GameAI(ki);
                Intercept(ki);
            }
        }

        //1. wait for first touch
        if (skillgameStep == 0 && hasBall != -1)
        {
            skillgameStep = 1;
            skillgameStarted = true;
            timer = 0;
        }

        //2. ball was played, next ball
        if (skillgameStep == 1 && hasBall == -1 && timer > 0.25f)
        {
            hud.warningText.gameObject.SetActive(false);
            skillgameStep = 2;
            timer = 0;
            skillgameBall++;
            // Positions hold at most 9 and end at the first null, so past the last ball this is
            // null.
            if (skillgameBallPositions[skillgameBall] != null)
            {
                int i = skillgameBall;
                skillBalls[i].transform.position = ball.transform.position;
                skillBalls[i].transform.rotation = ball.transform.rotation;
                // The played ball's state moves to a spare ball, so the main ball can go to the
                // next spot.
                skillBalls[i].GetComponent<Rigidbody>().velocity = ball.GetComponent<Rigidbody>().velocity;

                ball.reset(skillgameBallPositions[skillgameBall].position.x, skillgameBallPositions[skillgameBall].position.y, skillgameBallPositions[skillgameBall].position.z);
            }
        }
        //check goals
        for (int i = 0; i < 3; i++)
        {
            // Only the +x goal counts; each ball scores once.
            if (skillBalls[i].x > HALFX + 0.375f && skillBalls[i].x <= HALFX + GOALX
                 && Mathf.Abs(skillBalls[i].z) <= GOALZ && skillBalls[i].y <= GOALY
                 && !skillgameGoal[i])
            {
                skillgameGoal[i] = true;
                stat_score[1]++;
            }
        }
        //make next skillgame
        float wait = skillgameBallPositions[skillgameBall] != null ? 0.5f : 2.0f;
        if (skillgameStep == 2 && timer > wait)
        {
            if (skillgameBallPositions[skillgameBall] == null)
            {
                int timePenalty = 0;
                // Each missed ball adds 5 seconds (time is in 1/60 s units: 60 per second).
                if (!skillgameGoal[0]) timePenalty += 5;
                if (!skillgameGoal[1]) timePenalty += 5;
                if (!skillgameGoal[2]) timePenalty += 5;
                if (timePenalty > 0)
                {
                    time += timePenalty * 60f;
                    hud.warningText.gameObject.SetActive(true);
                    hud.warningText.text = "+" + timePenalty + " Seconds Penalty";
                }

                skillgame.gameObject.SetActive(false);
                skillgame = skillgame.nextGame;
                //done?
                if (skillgame == null)
                {
                    return;
                }

                setNextLevel(skillgame);

                ball.reset(skillgameBallPositions[skillgameBall].position.x, skillgameBallPositions[skillgameBall].position.y, skillgameBallPositions[skillgameBall].position.z);
            }
            timer = 0;
            skillgameStep = 0;
        }
    }

    void setNextLevel(Skillgame skillgame)
    {
        skillgame.gameObject.SetActive(true);
        //get new ball positions
        skillgameBallPositions = new Transform[9];
        // Children named "BallPos (1)" and up; at most 9.
        for (int i = 0; i < 9; i++)
        {
            Transform bp = skillgame.transform.FindChild("BallPos (" + (i + 1) + ")");
            if (bp == null)
            {
                break;
            }
            skillgameBallPositions[i] = bp;
        }
        skillgameLevel++;
        skillgameBall = 0;
        //reset goals
        for (int i = 0; i < 3; i++)
        {
            skillgameGoal[i] = false;
            if (i != 0)
            {
                skillBalls[i].reset(-HALFX, 0.0f, 0);
            }
        }
    }

    void showSkillgameInfo()
    {
        if (skillgameLevel == 1 && timer > 0.5f && skillgameLevel == skillgameNext)
        {
            skillgameNext++;
            hud.ShowTutorDialog("SKILL GAME", "Complete the levels as fast as possible.\nGet the ball, shoot a goal, get the next ball, ...\nMissing the goal leads to a 5 second penalty!", false);
        }
    }

    void showSkillgameResult()
    {
        skillgameLevel = -1;
        //stop movement
        stick[9].runTo = stick[9].pos3d;
        hud.ShowSkillgameMenu();
    }

    public string getTimeAsString()
    {
        // time is stored in 1/60 s units; this gives seconds to two decimals.
        float t = time / 3600.0f * 60.0f;
        int i = (int)(t * 100.0f);
        t = i / 100.0f;
        // only two digits after dot
        string str = string.Format("{0:0.00}", t);
        return str;
    }

    public int getTimeAsInt()
    {
        float t = time / 3600.0f * 60.0f;
        // Hundredths of a second, for example 3600 units gives 6000.
        int i = (int)(t * 100.0f);
        return i;
    }

    /// <summary>
    /// Values 1, 2 match Team so goal kicks double as team ids; Throwin1/2 index pass logic.
    /// </summary>
    public enum Out
    {
        Goalkick1 = 1,
        Goalkick2 = 2,
        Corner1 = 10,
        Corner2 = 11,
        Throwin1 = 20,
        Throwin2 = 21,
        ThrowinDone = 24,
        PenaltyMiss = 30,
    }

    public enum Reason
    {
        Goal = 0,
        OutGoal = 1,
        OutCorner = 2,
        OutThrowin = 3,
        Foul = 4,
        HalfTime = 5,
        GameEnd = 6,
        Goalie = 7,
    }

    public enum Role
    {
        Goal = 1,
        Def = 2,
        Mid = 3,
        Off = 4,
    }

    public enum Team
    {
        NotSet = 0,
        Team1 = 1,
        Team2 = 2,
    }

    public enum Whistle
    {
        KickOff = 0,
        Intervention = 1,
        GameEnd = 2,
    }
}
