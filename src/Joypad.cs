using UnityEngine;
using Rewired;

/// <summary>
/// Input state of the human pads. Pads 0..3 read the Rewired players 0..3 each frame (axes
/// "Horizontal"/"Vertical", buttons "Button1" = pass and "Button2" = shot); pad 4 is a neutral pad
/// that never has input. Game selects a pad by writing currentJoypad and then reads joy, the
/// button tests, buttonPressTime and lastButton* of that pad.
/// Button ids in the tests: 0 = any button, 1 = pass ("Button1"), 2 = shot ("Button2").
/// </summary>
public class Joypad : MonoBehaviour
{
    const int PADS = 5;
    const int NEUTRAL = 4;
    const int BUTTONS = 2;
    static readonly string[] buttonNames = { "Button1", "Button2" };

    class Pad
    {
        public Vector2 joy;
        public bool[] held = new bool[BUTTONS];
        public bool[] pushStart = new bool[BUTTONS];
        public bool[] pushEnd = new bool[BUTTONS];
        // A press that was reset reports neither its hold nor its release any more.
        public bool[] ignored = new bool[BUTTONS];
        public float buttonPressTime;
        public int lastButtonPushed;
        public float lastButtonPressTime;
        public float timeSinceLastButtonPushed;
    }

    public int currentJoypad;
    /// <summary>
    /// -1 forces a release of button 1 (pass) on every pad, so the pending set piece is taken:
    /// ButtonPushEnd(0) and ButtonPushEnd(1) report true until the next ButtonReset or Reset.
    /// </summary>
    public int button1;
    /// <summary>
    /// -1 forces a release of button 2 (shot) in the same way: ButtonPushEnd(0) and
    /// ButtonPushEnd(2) report true until the next ButtonReset or Reset.
    /// </summary>
    public int button2;
    /// <summary>
    /// Whether the on-screen controls are shown; off in the touch (auto-run) mode.
    /// </summary>
    public bool showControls = true;

    Pad[] pads = NewPads();

    Pad current
    {
        get
        {
            return pads[currentJoypad >= 0 && currentJoypad < PADS ? currentJoypad : NEUTRAL];
        }
    }

    public Vector2 joy { get { return current.joy; } set { current.joy = value; } }
    public float buttonPressTime { get { return current.buttonPressTime; } set { current.buttonPressTime = value; } }
    public int lastButtonPushed { get { return current.lastButtonPushed; } }
    public float lastButtonPressTime { get { return current.lastButtonPressTime; } }
    public float timeSinceLastButtonPushed { get { return current.timeSinceLastButtonPushed; } }

    void Update()
    {
        float dt = Time.unscaledDeltaTime;
        for (int i = 0; i < NEUTRAL; i++)
        {
            Player player = ReInput.players.GetPlayer(i);
            Pad pad = pads[i];
            pad.joy = Vector2.ClampMagnitude(new Vector2(player.GetAxis("Horizontal"), player.GetAxis("Vertical")), 1.0f);
            pad.timeSinceLastButtonPushed += dt;
            bool anyHeld = false;
            for (int b = 0; b < BUTTONS; b++)
            {
                bool down = player.GetButton(buttonNames[b]);
                bool was = pad.held[b];
                pad.held[b] = down;
                pad.pushStart[b] = down && !was;
                pad.pushEnd[b] = !down && was && !pad.ignored[b];
                if (pad.pushStart[b])
                {
                    pad.ignored[b] = false;
                    pad.buttonPressTime = 0.0f;
                }
                if (down && !pad.ignored[b])
                {
                    anyHeld = true;
                }
                if (pad.pushEnd[b])
                {
                    pad.lastButtonPushed = b + 1;
                    pad.lastButtonPressTime = pad.buttonPressTime;
                    pad.timeSinceLastButtonPushed = 0.0f;
                }
                if (!down)
                {
                    pad.ignored[b] = false;
                }
            }
            if (anyHeld)
            {
                pad.buttonPressTime += dt;
            }
        }
    }

    /// <summary>
    /// Which buttons of the 1..2 range a test id covers: 0 = both.
    /// </summary>
    static bool Covers(int button, int b)
    {
        return button == 0 || button == b + 1;
    }

    /// <summary>
    /// Does the test hold for one of the buttons (index 0..1) that the test id covers.
    /// </summary>
    static bool AnyCovered(int button, System.Func<int, bool> test)
    {
        for (int b = 0; b < BUTTONS; b++)
        {
            if (Covers(button, b) && test(b)) return true;
        }
        return false;
    }

    /// <summary>
    /// Is the button held. With allPads every human pad whose player plays for team counts
    /// (Team.NotSet: any human pad); otherwise only the current pad.
    /// </summary>
    public bool ButtonPush(int button, bool allPads, Game.Team team)
    {
        if (!allPads)
        {
            return Held(current, button);
        }
        PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
        for (int i = 0; i < NEUTRAL && i < pp.players; i++)
        {
            if (pp.playersTeam[i] == Game.Team.NotSet) continue;
            if (team != Game.Team.NotSet && pp.playersTeam[i] != team) continue;
            if (Held(pads[i], button))
            {
                return true;
            }
        }
        return false;
    }

    static bool Held(Pad pad, int button)
    {
        return AnyCovered(button, b => pad.held[b] && !pad.ignored[b]);
    }

    /// <summary>
    /// Was the button pressed in this frame (current pad).
    /// </summary>
    public bool ButtonPushStart(int button)
    {
        Pad pad = current;
        return AnyCovered(button, b => pad.pushStart[b] && !pad.ignored[b]);
    }

    /// <summary>
    /// Is the button held after the frame it was pressed in (current pad).
    /// </summary>
    public bool ButtonPushAfterStart(int button)
    {
        Pad pad = current;
        return AnyCovered(button, b => pad.held[b] && !pad.pushStart[b] && !pad.ignored[b]);
    }

    /// <summary>
    /// Was the button released in this frame (current pad), or is its release forced by
    /// button1/button2 = -1.
    /// </summary>
    public bool ButtonPushEnd(int button)
    {
        if (button1 == -1 && Covers(button, 0)) return true;
        if (button2 == -1 && Covers(button, 1)) return true;
        Pad pad = current;
        return AnyCovered(button, b => pad.pushEnd[b]);
    }

    /// <summary>
    /// Forgets the button's edges, a press in progress and the last button pushed, on the current
    /// pad or on all pads; a forced release ends too.
    /// </summary>
    public void ButtonReset(int button, bool allPads)
    {
        if (Covers(button, 0)) button1 = 0;
        if (Covers(button, 1)) button2 = 0;
        for (int i = 0; i < PADS; i++)
        {
            if (!allPads && pads[i] != current) continue;
            Pad pad = pads[i];
            for (int b = 0; b < BUTTONS; b++)
            {
                if (!Covers(button, b)) continue;
                pad.pushStart[b] = false;
                pad.pushEnd[b] = false;
                if (pad.held[b]) pad.ignored[b] = true;
            }
            pad.lastButtonPushed = 0;
        }
    }

    /// <summary>
    /// Clears every pad; buttons still held count again only from their next press.
    /// </summary>
    public void Reset()
    {
        Pad[] old = pads;
        pads = NewPads();
        for (int i = 0; i < PADS; i++)
        {
            for (int b = 0; b < BUTTONS; b++)
            {
                pads[i].held[b] = old[i].held[b];
                pads[i].ignored[b] = old[i].held[b];
            }
        }
        button1 = 0;
        button2 = 0;
    }

    static Pad[] NewPads()
    {
        Pad[] newPads = new Pad[PADS];
        for (int i = 0; i < PADS; i++)
        {
            newPads[i] = new Pad();
        }
        return newPads;
    }
}
