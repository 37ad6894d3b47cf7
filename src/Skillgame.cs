using UnityEngine;

/// <summary>
/// One skill-game level under "Skillgames". Its ball spots are the children named "BallPos (1)",
/// "BallPos (2)", "BallPos (3)"; nextGame chains the levels, null ends the skill game.
/// </summary>
public class Skillgame : MonoBehaviour
{
    public bool firstGame;
    public Skillgame nextGame;
}
