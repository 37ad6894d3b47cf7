using UnityEngine;

/// <summary>
/// One pitch variant under "Locations": Game keeps the one whose number matches the chosen scene
/// (0 Space, 1..5 stadiums, 10 Skillgame) and hides the others.
/// </summary>
public class Location : MonoBehaviour
{
    public int no;
}
