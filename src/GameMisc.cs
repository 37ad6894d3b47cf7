using UnityEngine;
using System.Collections.Generic;
using System;

public partial class Game : Photon.MonoBehaviour
{
    //***  Debug Methodes  **
    public static void Log(string txt)
    {
        logText += txt + "\n";
        int lines = 0;
        int pos = 0;
        // Keeps only the last 20 lines.
        while (pos != -1)
        {
            pos = logText.IndexOf('\n', pos + 1);
            if (pos != -1)
            {
                lines++;
            }
        }
        if (lines > 20)
        {
            logText = logText.Substring(logText.IndexOf('\n') + 1);
        }
    }

    //*** End Debug Methodes  **

    // Game control: which player controls which stick

    private void SetCtrl(int who, bool resetJoy = true)
    {
        if (resetJoy)
        {
            joypad.buttonPressTime = 0.0f;
        }
        // Demo games give no human control.
        if (who == -1 || pp.demo)
        {
            return;
        }
        if (CtrlUsed(who))
        {
            return;
        }
        // Find the player of this team
        int player = -1;
        // The first human playing that team takes the stick.
        for (int i = 0; i < 4; i++)
        {
            if (pp.playersTeam[i] == stick[who].team)
            {
                player = i;
                break;
            }
        }
        if (player == -1) // Not active team
        {
            return;
        }
        SetCtrl(who, player, resetJoy);
    }

    private void SetCtrl(int who, int player, bool resetJoy = true)
    {
        if (resetJoy)
        {
            joyRunTo[player].Set(0, 0);
            joypad.buttonPressTime = 0;
        }
        if (who == -1 || pp.demo)
        {
            return;
        }
        evalCtrl = 0;
        if (CtrlUsed(who))
        {
            return;
        }
        hasCtrl[player] = who;
    }

    /// <summary>
    /// Gives each human on a team the first unused stick of the list.
    /// </summary>
    private void SetCtrls(int[] list)
    {
        var playersTeamClone = new Team[pp.playersTeam.Length];
        pp.playersTeam.CopyTo(playersTeamClone, 0);
        foreach (int who in list)
        {
            if (!CtrlUsed(who))
            {
                for (int ki = 0; ki < playersTeamClone.Length; ki++)
                {
                    if (stick[who].team == playersTeamClone[ki])
                    {
                        hasCtrl[ki] = who;
                        playersTeamClone[ki] = Team.NotSet;
                        // One human a stick: the next human of this team takes the next stick.
                        break;
                    }
                }
            }
        }
    }

    private bool CtrlUsed(int who)
    {
        for (int i = 0; i < 4; i++)
        {
            if (hasCtrl[i] == who)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasCtrl(int check, bool setCurrentJoypad = true)
    {
        if (setCurrentJoypad)
        {
            // Sets index 4 (no human) first, so input reads fall to a neutral pad when none
            // matches.
            joypad.currentJoypad = 4;
        }
        if (check == -1)
        {
            return false;
        }
        for (int i = 0; i < 4; i++)
        {
            if (pp.playersTeam[i] == Team.NotSet) continue;
            if (hasCtrl[i] == check)
            {
                if (setCurrentJoypad)
                {
                    joypad.currentJoypad = i;
                }
                return true;
            }
        }
        return false;
    }

    public bool HasPlayers(Team team)
    {
        for (int i = 0; i < 4; i++)
        {
            if (pp.playersTeam[i] == team)
            {
                return true;
            }
        }
        return false;
    }

    public Stick HasBall()
    {
        if (hasBall == -1)
        {
            return null;
        }
        return stick[hasBall];
    }

    // Methodes

    public static void Swap<T>(ref T lhs, ref T rhs)
    {
        T temp = lhs;
        lhs = rhs;
        rhs = temp;
    }

    public static float angleDiff(Stick stick, float point1x, float point1y, float point2x, float point2y)
    {
        return Vector2.Angle(new Vector2(point1x - stick.pos3d.x, point1y - stick.pos3d.z),
            new Vector2(point2x - stick.pos3d.x, point2y - stick.pos3d.z));
    }

    public void startCam()
    {
    }

    public void endCam(Reason reason)
    {
    }
}
