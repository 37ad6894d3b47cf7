using UnityEngine;

/// <summary>
/// Builds the match scene in code with the objects the scripts look up or bind
/// and what a stadium carries: pitch variants (Locations), the stick template, the ball with its
/// shadows, goals with posts and nets, the pitch floor, cameras with the pitch limit markers, team
/// flags, glitter, ad boards, corner flags, the FPS limiter, the recorder, the Hud with its
/// Joypad, and the skill-game levels. Art is blank: renderers without textures, placeholder
/// audio clips, a plain white pitch sprite.
/// </summary>
public static class MatchScene
{
    // Pitch sprite: 106 x 62 pixels at 100 pixels a unit, scaled by 100 to cover 106 x 62 units
    // (2 * MAXX by 2 * MAXZ).
    const int pitchPixelsX = 106;
    const int pitchPixelsZ = 62;
    const float pitchScale = 100.0f;

    public static readonly int[] locationNumbers = { 0, 1, 2, 3, 4, 5, 10 };

    /// <summary>
    /// Skill-game levels, in order, with each level's ball spots (x, z): three, since Game adds a
    /// penalty for each of its three balls not scored, and no more fit.
    /// </summary>
    public static readonly Vector2[][] skillgameLevels =
    {
        new Vector2[] { new Vector2(22.0f, 0.0f), new Vector2(26.0f, -8.0f), new Vector2(24.0f, 8.0f) },
        new Vector2[] { new Vector2(20.0f, -12.0f), new Vector2(28.0f, 4.0f), new Vector2(18.0f, 12.0f) },
        new Vector2[] { new Vector2(15.0f, 16.0f), new Vector2(30.0f, 0.0f), new Vector2(21.0f, -16.0f) },
    };

    /// <summary>
    /// The project's gravity: Ball.passTo sends a 25-unit pass of power 1 at ground speed 31.25
    /// with lift 15, which lands at 25 units when g = 2 * 15 * 31.25 / 25 = 37.5.
    /// </summary>
    public static readonly Vector3 gravity = new Vector3(0.0f, -37.5f, 0.0f);
    /// <summary>
    /// Ball drag: a pass slows down and a loose ball rolls out instead of on for ever.
    /// </summary>
    public const float ballDrag = 0.5f;

    public static Game Build()
    {
        Physics.gravity = gravity;
        // Game first: Ball.Awake looks it up by name.
        GameObject gameObject = new GameObject("Game");
        gameObject.AddComponent<AudioListener>();
        Game game = gameObject.AddComponent<Game>();
        game.audioClipWhistle = new AudioClip[] { Clip("WhistleKickOff", 1.0f), Clip("WhistleShort1", 0.5f), Clip("WhistleShort2", 0.5f), Clip("WhistleShort3", 0.5f) };
        game.audioClipWhistleEnd = Clip("WhistleEnd", 2.0f);
        game.audioClipCrowdExcite = Clip("CrowdExcite", 3.0f);
        game.audioClipCrowdFew = Clip("CrowdFew", 3.0f);
        game.audioClipCrowdGoal = Clip("CrowdGoal", 4.0f);
        game.audioClipCrowdAuuu = Clip("CrowdAuuu", 2.0f);
        game.audioClipCrowdDrums = Clip("CrowdDrums", 6.0f);
        game.audioClipCrowdSing = Clip("CrowdSing", 6.0f);
        game.audioClipGlittergun = Clip("Glittergun", 1.0f);
        game.audioSourceDance = NewObject("Dance", gameObject.transform, Vector3.zero).AddComponent<AudioSource>();
        game.audioSourceDance.clip = Clip("Dance", 8.0f);
        game.defaultGameModeDefinition = Resources.Load<GameModeDefinition>("GameModes/QuickGame");

        NewObject("GrasParticle", null, Vector3.zero).AddComponent<ParticleSystem>();
        NewObject("Recorder", null, Vector3.zero).AddComponent<Recorder>();
        NewObject("FPSLimiter", null, Vector3.zero).AddComponent<FPSLimiter>();

        BuildCameras(game);
        BuildLocations();
        BuildStickman();
        BuildBall();
        BuildGoal("Goal1", -1);
        BuildGoal("Goal2", +1);
        GameObject lawn = NewObject("LawnPhysic", null, new Vector3(0.0f, -0.5f, 0.0f));
        lawn.transform.localScale = new Vector3(2 * Game.MAXX + 40.0f, 1.0f, 2 * Game.MAXZ + 40.0f);
        lawn.AddComponent<BoxCollider>();
        BuildTeamFlag("TeamFlagLeft", -8.0f);
        BuildTeamFlag("TeamFlagRight", +8.0f);
        GameObject glitter = NewObject("Glitter", null, new Vector3(-12.0f, 0.0f, 8.0f));
        glitter.transform.rotation = Quaternion.Euler(-60.0f, 20.0f, 0.0f);
        glitter.AddComponent<ParticleSystem>();
        BuildSkillgames();

        // The Hud object carries the Joypad before the Hud is added to it.
        GameObject hud = NewObject("Hud", null, Vector3.zero);
        hud.AddComponent<Joypad>();
        game.hud = HudScene.Build(hud);
        game.hud.game = game;
        return game;
    }

    static AudioClip Clip(string name, float length)
    {
        return AudioClip.Create(name, length);
    }

    static GameObject NewObject(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = SceneObjects.NewChild(name, parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    static Material NewMaterial(string name)
    {
        Material material = new Material(Shader.Find("Standard"));
        material.name = name;
        return material;
    }

    static MeshRenderer NewBox(string name, Transform parent, Vector3 localPosition, Vector3 scale)
    {
        GameObject go = NewObject(name, parent, localPosition);
        go.transform.localScale = scale;
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = NewMaterial(name);
        return renderer;
    }

    /// <summary>
    /// The main camera high behind the near touchline looking down at the centre, the two goal
    /// cameras, and the four pitch limit markers that stop the camera when they come into view.
    /// </summary>
    static void BuildCameras(Game game)
    {
        GameObject limits = NewObject("PitchLimits", null, Vector3.zero);
        float limitX = Game.MAXX + 8.0f;
        float limitZ = Game.MAXZ + 8.0f;
        GameObject maxLeft = NewBox("MaxLeft", limits.transform, new Vector3(-limitX, 0.0f, 0.0f), Vector3.one).gameObject;
        GameObject maxRight = NewBox("MaxRight", limits.transform, new Vector3(limitX, 0.0f, 0.0f), Vector3.one).gameObject;
        GameObject maxBottom = NewBox("MaxBottom", limits.transform, new Vector3(0.0f, 0.0f, -limitZ), Vector3.one).gameObject;
        GameObject maxTop = NewBox("MaxTop", limits.transform, new Vector3(0.0f, 0.0f, limitZ), Vector3.one).gameObject;

        Vector3 basePos = new Vector3(0.0f, 75.0f, -140.0f);
        GameObject cameraObject = NewObject("Main Camera", null, basePos);
        // Looks down at the centre spot; CameraMove keeps this rotation (Awake reads it).
        cameraObject.transform.rotation = Quaternion.Euler(Mathf.Atan2(basePos.y, -basePos.z) * Mathf.Rad2Deg, 0.0f, 0.0f);
        cameraObject.tag = "MainCamera";
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.fieldOfView = 10.0f;
        CameraMove cameraMove = cameraObject.AddComponent<CameraMove>();
        cameraMove.basePos = basePos;
        cameraMove.maxLeft = maxLeft;
        cameraMove.maxRight = maxRight;
        cameraMove.maxBottom = maxBottom;
        cameraMove.maxTop = maxTop;
        game.mainCamera = camera;

        // Goal cameras behind each goal, looking along the pitch.
        game.cameraGoal1 = NewObject("CameraGoal1", null, new Vector3(-Game.HALFX - 25.0f, 12.0f, 0.0f)).AddComponent<Camera>();
        game.cameraGoal1.transform.rotation = Quaternion.Euler(15.0f, 90.0f, 0.0f);
        game.cameraGoal2 = NewObject("CameraGoal2", null, new Vector3(Game.HALFX + 25.0f, 12.0f, 0.0f)).AddComponent<Camera>();
        game.cameraGoal2.transform.rotation = Quaternion.Euler(15.0f, -90.0f, 0.0f);
    }

    /// <summary>
    /// One Location per scene number. Stadiums 1..5 carry the pitch on their first child and the
    /// ad boards and corner flags beside it; Space (0) and the skill game (10) carry the pitch
    /// themselves. Game keeps the chosen one and cuts its pitch sprite into tiles.
    /// </summary>
    static void BuildLocations()
    {
        GameObject locations = NewObject("Locations", null, Vector3.zero);
        Texture2D texture = new Texture2D(pitchPixelsX, pitchPixelsZ);
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, pitchPixelsX, pitchPixelsZ), new Vector2(0.5f, 0.5f));
        Material pitchMaterial = NewMaterial("Pitch");
        foreach (int no in locationNumbers)
        {
            GameObject locationObject = NewObject("Location" + no, locations.transform, Vector3.zero);
            Location location = locationObject.AddComponent<Location>();
            location.no = no;
            Transform pitch = locationObject.transform;
            if (no >= 1 && no <= 5)
            {
                pitch = NewObject("Pitch", locationObject.transform, Vector3.zero).transform;
                BuildStadium(locationObject.transform, no);
            }
            pitch.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
            pitch.localScale = new Vector3(pitchScale, pitchScale, 1.0f);
            SpriteRenderer renderer = pitch.gameObject.AddComponent<SpriteRenderer>();
            renderer.sprite = sprite;
            renderer.sharedMaterial = pitchMaterial;
        }
    }

    /// <summary>
    /// Ad boards along both touchlines and behind the goals, and a flag at each corner.
    /// </summary>
    static void BuildStadium(Transform location, int no)
    {
        float boardZ = Game.HALFZ + 3.0f;
        for (int i = 0; i < 6; i++)
        {
            float x = -Game.HALFX + 7.5f + i * 15.0f;
            NewBande("Bande" + i, location, new Vector3(x, 0.5f, boardZ), Quaternion.identity);
        }
        NewBande("BandeLeft", location, new Vector3(-Game.HALFX - 6.0f, 0.5f, 0.0f), Quaternion.Euler(0.0f, 90.0f, 0.0f));
        NewBande("BandeRight", location, new Vector3(Game.HALFX + 6.0f, 0.5f, 0.0f), Quaternion.Euler(0.0f, -90.0f, 0.0f));
        int flag = 0;
        foreach (float x in new float[] { -Game.HALFX, Game.HALFX })
        {
            foreach (float z in new float[] { -Game.HALFZ, Game.HALFZ })
            {
                GameObject pole = NewObject("CornerFlag" + flag, location, new Vector3(x, 0.0f, z));
                MeshRenderer cloth = NewBox("Cloth", pole.transform, new Vector3(0.0f, 1.5f, 0.2f), new Vector3(0.05f, 0.4f, 0.4f));
                FlagWave wave = cloth.gameObject.AddComponent<FlagWave>();
                wave.startAngle = flag * 90;
                flag++;
            }
        }
    }

    static void NewBande(string name, Transform parent, Vector3 position, Quaternion rotation)
    {
        MeshRenderer renderer = NewBox(name, parent, position, new Vector3(14.0f, 1.0f, 0.1f));
        renderer.transform.localRotation = rotation;
        renderer.gameObject.AddComponent<Bande>();
    }

    /// <summary>
    /// The stick template that Game clones 21 times: the figure with its kit renderer (five
    /// material slots: skin, shirt, pants, socks and the keeper's extra slot), ragdoll parts,
    /// hands, the pass arrow and the control marker, and a body collider that only the skill game
    /// turns on.
    /// </summary>
    static void BuildStickman()
    {
        GameObject stickman = NewObject("Stickman", null, Vector3.zero);
        Transform visual = NewObject("VisualParts", stickman.transform, Vector3.zero).transform;
        GameObject model = NewObject("Model", visual, Vector3.zero);
        SkinnedMeshRenderer mesh = model.AddComponent<SkinnedMeshRenderer>();
        mesh.sharedMaterials = new Material[] { NewMaterial("Skin"), NewMaterial("Shirt"), NewMaterial("Pants"), NewMaterial("Socks"), NewMaterial("Gloves") };
        // Ragdoll parts: kinematic, their colliders off until the stick faints.
        Transform hips = NewObject("Hips", visual, new Vector3(0.0f, 1.0f, 0.0f)).transform;
        Transform head = NewObject("Head", visual, new Vector3(0.0f, 1.8f, 0.0f)).transform;
        Rigidbody[] parts = { hips.gameObject.AddComponent<Rigidbody>(), head.gameObject.AddComponent<Rigidbody>() };
        foreach (Rigidbody part in parts)
        {
            part.isKinematic = true;
            part.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            part.gameObject.AddComponent<BoxCollider>().enabled = false;
        }
        GameEngineAnimatedCharacter character = model.AddComponent<GameEngineAnimatedCharacter>();
        character.meshRenderer = mesh;
        character.ragdollBodyParts = parts;
        character.transformLeftHand = NewObject("LeftHand", stickman.transform, new Vector3(-0.35f, 1.0f, 0.0f)).transform;
        character.transformRightHand = NewObject("RightHand", stickman.transform, new Vector3(0.35f, 1.0f, 0.0f)).transform;

        Stick stick = stickman.AddComponent<Stick>();
        stick.visualParts = visual;
        stick.animatedCharacter = character;
        stick.arrow = NewBox("Arrow", stickman.transform, new Vector3(0.0f, 0.05f, 0.0f), new Vector3(0.6f, 0.01f, 0.6f)).transform;
        stick.control = NewBox("Control", stickman.transform, new Vector3(0.0f, 2.5f, 0.0f), new Vector3(0.3f, 0.3f, 0.3f)).transform;
        BoxCollider body = stickman.AddComponent<BoxCollider>();
        body.center = new Vector3(0.0f, 1.0f, 0.0f);
        body.size = new Vector3(0.8f, 2.0f, 0.8f);
        body.enabled = false;
    }

    /// <summary>
    /// The ball, built inactive so that its references are set before its Awake runs.
    /// </summary>
    static void BuildBall()
    {
        GameObject ballObject = new GameObject("Ball");
        ballObject.SetActive(false);
        ballObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        ballObject.AddComponent<Rigidbody>().drag = ballDrag;
        ballObject.AddComponent<BoxCollider>();
        TrailRenderer trail = ballObject.AddComponent<TrailRenderer>();
        trail.sharedMaterial = NewMaterial("Trail");
        NewBox("BallMesh", ballObject.transform, Vector3.zero, Vector3.one);
        Ball ball = ballObject.AddComponent<Ball>();
        ball.shadow1 = NewBox("BallShadow1", null, new Vector3(0.0f, 0.05f, 0.0f), new Vector3(0.5f, 0.01f, 0.5f)).transform;
        ball.shadow2 = NewBox("BallShadow2", null, new Vector3(0.0f, 0.05f, 0.0f), new Vector3(0.7f, 0.01f, 0.7f)).transform;
        ball.landspot = NewBox("BallLandspot", null, new Vector3(0.0f, 0.02f, 0.0f), new Vector3(0.8f, 0.01f, 0.8f)).transform;
        ball.audioClipBallKick = Clip("BallKick", 0.3f);
        ball.audioClipBallBounce = Clip("BallBounce", 0.3f);
        ball.audioClipBallPole = Clip("BallPole", 0.5f);
        ball.audioClipBallNet = Clip("BallNet", 0.5f);
        ball.audioClipBallStop = Clip("BallStop", 0.3f);
        ballObject.SetActive(true);
    }

    /// <summary>
    /// A goal on the line x = side * HALFX, its local x pointing away from the pitch: two posts
    /// and the bar ("Pole..."), side and roof nets ("Net"), and the back net ("NetBack") that the
    /// Goal component moves.
    /// </summary>
    static void BuildGoal(string name, int side)
    {
        GameObject goal = NewObject(name, null, new Vector3(side * Game.HALFX, 0.0f, 0.0f));
        goal.transform.rotation = Quaternion.Euler(0.0f, side > 0 ? 0.0f : 180.0f, 0.0f);
        float pole = 0.2f;
        float depth = Game.GOALX;
        Collide(NewBox("PoleLeft", goal.transform, new Vector3(0.0f, Game.GOALY * 0.5f, -Game.GOALZ - pole * 0.5f), new Vector3(pole, Game.GOALY, pole)));
        Collide(NewBox("PoleRight", goal.transform, new Vector3(0.0f, Game.GOALY * 0.5f, Game.GOALZ + pole * 0.5f), new Vector3(pole, Game.GOALY, pole)));
        Collide(NewBox("PoleBar", goal.transform, new Vector3(0.0f, Game.GOALY + pole * 0.5f, 0.0f), new Vector3(pole, pole, 2 * Game.GOALZ + 2 * pole)));
        Collide(NewBox("Net", goal.transform, new Vector3(depth * 0.5f + pole, Game.GOALY * 0.5f, -Game.GOALZ - pole), new Vector3(depth, Game.GOALY, 0.05f)));
        Collide(NewBox("Net", goal.transform, new Vector3(depth * 0.5f + pole, Game.GOALY * 0.5f, Game.GOALZ + pole), new Vector3(depth, Game.GOALY, 0.05f)));
        Collide(NewBox("Net", goal.transform, new Vector3(depth * 0.5f + pole, Game.GOALY + pole, 0.0f), new Vector3(depth, 0.05f, 2 * Game.GOALZ)));
        Collide(NewBox("NetBack", goal.transform, new Vector3(depth + pole, Game.GOALY * 0.5f, 0.0f), new Vector3(0.05f, Game.GOALY, 2 * Game.GOALZ)));
        // Added last: its Awake finds the back net among the children.
        goal.AddComponent<Goal>();
    }

    static void Collide(MeshRenderer renderer)
    {
        renderer.gameObject.AddComponent<BoxCollider>();
    }

    /// <summary>
    /// A team flag of the intro: a cloth with the team logo material and a sprite beside it.
    /// </summary>
    static void BuildTeamFlag(string name, float x)
    {
        GameObject flag = NewObject(name, null, new Vector3(x, 0.0f, 6.0f));
        SkinnedMeshRenderer cloth = flag.AddComponent<SkinnedMeshRenderer>();
        cloth.sharedMaterial = NewMaterial(name);
        NewObject("Sprite", flag.transform, new Vector3(0.0f, 0.1f, 0.0f)).AddComponent<SpriteRenderer>();
    }

    /// <summary>
    /// The skill-game levels under "Skillgames", chained by nextGame, the first marked firstGame,
    /// each with its "BallPos (n)" spots.
    /// </summary>
    static void BuildSkillgames()
    {
        GameObject skillgames = NewObject("Skillgames", null, Vector3.zero);
        Skillgame previous = null;
        for (int level = 0; level < skillgameLevels.Length; level++)
        {
            GameObject levelObject = NewObject("Skillgame" + (level + 1), skillgames.transform, Vector3.zero);
            for (int i = 0; i < skillgameLevels[level].Length; i++)
            {
                Vector2 spot = skillgameLevels[level][i];
                NewObject("BallPos (" + (i + 1) + ")", levelObject.transform, new Vector3(spot.x, 0.0f, spot.y));
            }
            Skillgame skillgame = levelObject.AddComponent<Skillgame>();
            skillgame.firstGame = level == 0;
            if (previous != null)
            {
                previous.nextGame = skillgame;
            }
            previous = skillgame;
            levelObject.SetActive(false);
        }
    }
}
