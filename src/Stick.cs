using UnityEngine;

/// <summary>
/// One player figure. Game drives it through its fields: it writes runTo, the pace flags and the
/// speed factor, and starts actions with the doX calls; the stick moves pos3d toward runTo, turns,
/// advances its timers and runs each action for its duration.
/// Facing angles are in degrees on the pitch plane: 0 looks along +x, 90 along -z, so the point in
/// front of the feet is (cos, -sin) of rot3dnow, as Game's dribbling expects.
/// </summary>
public class Stick : MonoBehaviour
{
    // Paces in pitch units per second at speed 1; curSpeed is the pace divided by RUN, so a
    // running stick reads about its speed factor, a walking one about 0.4.
    public const float WALK = 3.0f;
    public const float RUN = 7.0f;
    public const float SPRINT = 9.0f;
    public const float SLIDE = 11.0f;
    public const float DIVE = 8.0f;
    // Below this distance to runTo a stick that may choose walks instead of running.
    public const float WALK_DISTANCE = 2.5f;
    public const float TURN = 720.0f;

    // Action durations in seconds.
    public const float KICK_TIME = 0.5f;
    public const float JUMP_KICK_TIME = 0.8f;
    public const float PASS_TIME = 0.4f;
    public const float RECEIVE_TIME = 0.4f;
    public const float JUMP_RECEIVE_TIME = 0.7f;
    public const float SLIDE_TIME = 0.8f;
    public const float TRIP_TIME = 0.8f;
    public const float FAINT_TIME = 1.6f;
    public const float STANDUP_TIME = 0.6f;
    public const float GOALJUMP_TIME = 0.9f;
    public const float THROWIN_WINDUP_TIME = 0.6f;
    public const float THROWIN_RELEASE_TIME = 0.3f;
    public const float CHEAR_TIME = 1.5f;
    public const float CHEAR_JUMP_TIME = 1.0f;

    public int KI;
    public Game.Team team;
    public Game.Role role;
    public bool active;
    public float life;
    public float timerEvalRun;
    public float timer;
    public float speed = 1.0f;
    public float curSpeed;
    public float rot3d;
    public float rot3dnow;
    public bool rotationFixed;
    public bool dontRun;
    public bool dontWalk;
    public bool holdingBall;
    public float defend;
    public float interceptCnt;
    public Vector3 pos3d;
    public Vector3 runTo;
    public Vector3 basePos;
    public Vector2 runDir;

    // Action states: 0 = not in that action.
    public int run;
    public int kick;         // 1 kick, 2 jump kick (header)
    public int pass;
    public int receive;
    public int jump;         // 1 while the receive is a jump
    public int slide;
    public int trip;
    public int faint;
    public int standup;
    public int goaljump;
    public int throwin;      // 1 wind-up, 2 release
    public int chear;        // celebration style 1..3
    public int chearJump;

    public Transform visualParts;
    public Transform arrow;
    public Transform control;
    public GameEngineAnimatedCharacter animatedCharacter;

    float goalJumpPower;
    Vector3 slideDir;
    bool playback;
    bool playbackColliderWasEnabled;
    Vector3[] ragdollLocalPositions;
    Quaternion[] ragdollLocalRotations;

    void Update()
    {
        if (playback)
        {
            return;
        }
        float dt = Time.deltaTime;
        life += dt;
        timerEvalRun += dt;
        timer += dt;
        UpdateActions();
        Move(dt);
        UpdateTransform();
    }

    /// <summary>
    /// Ends each action when its time is up and moves the multi-phase ones on.
    /// </summary>
    void UpdateActions()
    {
        if (kick != 0 && timer >= (kick == 2 ? JUMP_KICK_TIME : KICK_TIME)) kick = 0;
        if (pass != 0 && timer >= PASS_TIME) pass = 0;
        if (receive != 0 && timer >= (jump != 0 ? JUMP_RECEIVE_TIME : RECEIVE_TIME))
        {
            receive = 0;
            jump = 0;
        }
        if (slide != 0 && timer >= SLIDE_TIME) slide = 0;
        if (chearJump != 0 && timer >= CHEAR_JUMP_TIME) chearJump = 0;
        if (chear != 0 && timer >= CHEAR_TIME) chear = 0;
        if (throwin == 1 && timer >= THROWIN_WINDUP_TIME) throwin = 2;
        else if (throwin == 2 && timer >= THROWIN_WINDUP_TIME + THROWIN_RELEASE_TIME) throwin = 0;
        // Falls and dives end lying down, so the stick gets up before it can run again.
        if (trip != 0 && timer >= TRIP_TIME)
        {
            trip = 0;
            StartStandup();
        }
        if (faint != 0 && timer >= FAINT_TIME)
        {
            faint = 0;
            SetRagdoll(false);
            StartStandup();
        }
        if (goaljump != 0 && timer >= GOALJUMP_TIME)
        {
            goaljump = 0;
            StartStandup();
        }
        if (standup != 0 && timer >= STANDUP_TIME) standup = 0;
    }

    void StartStandup()
    {
        standup = 1;
        timer = 0.0f;
    }

    /// <summary>
    /// True while an action holds the stick on its spot.
    /// </summary>
    bool isHeld()
    {
        return pass != 0 || kick == 1 || throwin != 0 || trip != 0 || faint != 0 || standup != 0 || chearJump != 0;
    }

    void Move(float dt)
    {
        Vector3 diff = runTo - pos3d;
        diff.y = 0.0f;
        float dist = diff.magnitude;
        float pace = 0.0f;
        if (slide != 0)
        {
            // The slide keeps the direction it started with and slows down to its end.
            diff = slideDir;
            dist = SLIDE * SLIDE_TIME;
            pace = SLIDE * (1.0f - timer / SLIDE_TIME);
        }
        else if (goaljump != 0)
        {
            pace = DIVE * (1.0f + goalJumpPower * 0.3f);
        }
        else if (!isHeld())
        {
            if (dontRun)
            {
                pace = WALK;
            }
            else if (dontWalk)
            {
                pace = SPRINT;
            }
            else
            {
                pace = dist > WALK_DISTANCE ? RUN : WALK;
            }
        }
        pace *= speed;
        float step = Mathf.Min(dist, pace * dt);
        if (step > 0.0001f && dist > 0.0001f)
        {
            Vector3 dir = diff / diff.magnitude;
            pos3d.x += dir.x * step;
            pos3d.z += dir.z * step;
            runDir = new Vector2(dir.x, dir.z);
            curSpeed = dt > 0.0f ? step / dt / RUN : 0.0f;
            run = slide == 0 && goaljump == 0 ? 1 : 0;
            if (!rotationFixed)
            {
                rot3d = Mathf.Atan2(-dir.z, dir.x) * Mathf.Rad2Deg;
            }
        }
        else if (dt > 0.0f)
        {
            runDir = Vector2.zero;
            curSpeed = 0.0f;
            run = 0;
        }
        rot3dnow = Mathf.MoveTowardsAngle(rot3dnow, rot3d, TURN * dt);
    }

    void UpdateTransform()
    {
        transform.position = pos3d;
        transform.rotation = Quaternion.Euler(0.0f, 90.0f + rot3dnow, 0.0f);
        if (animatedCharacter != null && animatedCharacter.transformLeftHand != null && animatedCharacter.transformRightHand != null)
        {
            // The hands are where Game pins the ball: overhead for a throw-in, forward in a dive.
            Vector3 hand = new Vector3(0.35f, 1.0f, 0.0f);
            if (holdingBall || throwin == 1)
            {
                hand = new Vector3(0.2f, 2.2f, -0.1f);
            }
            else if (throwin == 2)
            {
                hand = new Vector3(0.2f, 2.0f, 0.4f);
            }
            else if (goaljump != 0)
            {
                hand = new Vector3(0.2f, 0.8f, 0.6f);
            }
            animatedCharacter.transformLeftHand.localPosition = new Vector3(-hand.x, hand.y, hand.z);
            animatedCharacter.transformRightHand.localPosition = hand;
        }
    }

    void StopActions()
    {
        kick = pass = receive = jump = slide = trip = standup = goaljump = throwin = chear = chearJump = 0;
        if (faint != 0)
        {
            faint = 0;
            SetRagdoll(false);
        }
        timer = 0.0f;
    }

    public void doStand()
    {
        StopActions();
        holdingBall = false;
        run = 0;
        curSpeed = 0.0f;
        runDir = Vector2.zero;
    }

    public void doKick(bool high)
    {
        StopActions();
        kick = high ? 2 : 1;
    }

    public void doPass()
    {
        StopActions();
        pass = 1;
    }

    public void doReceive(bool jumpReceive)
    {
        StopActions();
        receive = 1;
        jump = jumpReceive ? 1 : 0;
    }

    public void doSlide()
    {
        StopActions();
        slide = 1;
        slideDir = runTo - pos3d;
        slideDir.y = 0.0f;
        slideDir = slideDir.sqrMagnitude > 0.0001f ? slideDir.normalized : new Vector3(Mathf.Cos(rot3dnow * Mathf.Deg2Rad), 0.0f, -Mathf.Sin(rot3dnow * Mathf.Deg2Rad));
    }

    public void doTrip(bool fall)
    {
        if (trip != 0 || faint != 0)
        {
            return;
        }
        StopActions();
        trip = 1;
    }

    public void doFaint()
    {
        if (faint != 0)
        {
            return;
        }
        StopActions();
        faint = 1;
        SetRagdoll(true);
    }

    public void doGoalJump(float power)
    {
        // The keeper is asked every frame while the ball comes; a dive is not restarted.
        if (goaljump != 0)
        {
            return;
        }
        StopActions();
        goaljump = 1;
        goalJumpPower = power;
    }

    public void doThrowin()
    {
        StopActions();
        throwin = 1;
    }

    public void doChear(int type)
    {
        if (chear != 0 || chearJump != 0)
        {
            return;
        }
        StopActions();
        chear = type != 0 ? type : Random.Range(1, 4);
    }

    public void doChearJump()
    {
        StopActions();
        chearJump = 1;
    }

    /// <summary>
    /// True when the stick is on the pitch and free to run: not down, getting up, diving,
    /// sliding, throwing, passing or kicking.
    /// </summary>
    public bool canRun()
    {
        return active && faint == 0 && trip == 0 && standup == 0 && goaljump == 0 && slide == 0 && throwin == 0 && pass == 0 && kick == 0;
    }

    public bool isPhysics()
    {
        return faint != 0;
    }

    public void SetBodyColliderActive(bool active)
    {
        Collider body = GetComponent<Collider>();
        if (body != null)
        {
            body.enabled = active;
        }
    }

    /// <summary>
    /// Hands the body parts to physics while fainting, and puts them back in their pose after.
    /// </summary>
    void SetRagdoll(bool on)
    {
        if (animatedCharacter == null || animatedCharacter.ragdollBodyParts == null)
        {
            return;
        }
        Rigidbody[] parts = animatedCharacter.ragdollBodyParts;
        if (on)
        {
            ragdollLocalPositions = new Vector3[parts.Length];
            ragdollLocalRotations = new Quaternion[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                ragdollLocalPositions[i] = parts[i].transform.localPosition;
                ragdollLocalRotations[i] = parts[i].transform.localRotation;
                parts[i].isKinematic = false;
                SetPartCollider(parts[i], true);
            }
        }
        else
        {
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].isKinematic = true;
                parts[i].velocity = Vector3.zero;
                SetPartCollider(parts[i], false);
                if (ragdollLocalPositions != null && i < ragdollLocalPositions.Length)
                {
                    parts[i].transform.localPosition = ragdollLocalPositions[i];
                    parts[i].transform.localRotation = ragdollLocalRotations[i];
                }
            }
        }
    }

    static void SetPartCollider(Rigidbody part, bool enabled)
    {
        Collider collider = part.GetComponent<Collider>();
        if (collider != null)
        {
            collider.enabled = enabled;
        }
    }

    /// <summary>
    /// While a replay plays, the recorder moves the transforms and the stick keeps still; after it
    /// the live state is shown again. Calls must come in pairs, like Ball.OnPlayback.
    /// </summary>
    public void OnPlayback(bool playbackMode)
    {
        Collider body = GetComponent<Collider>();
        if (playbackMode)
        {
            playback = true;
            if (body != null)
            {
                playbackColliderWasEnabled = body.enabled;
                body.enabled = false;
            }
        }
        else
        {
            playback = false;
            if (body != null)
            {
                body.enabled = playbackColliderWasEnabled;
            }
            UpdateTransform();
        }
    }
}
