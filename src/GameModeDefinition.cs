using UnityEngine;

/// <summary>
/// One game mode as an asset: the rules it plays by, whether it is the party variant, whether
/// replays are recorded, and the season it plays (season mode).
/// </summary>
public class GameModeDefinition : ScriptableObject
{
    public GameMode gameMode;
    public bool partyMode;
    public bool recordingSupported;
    public SeasonDefinition seasonDefinition;
}
