/// <summary>
/// The kinds of match the game can start; a GameModeDefinition asset names one of them.
/// </summary>
public enum GameMode
{
    QuickGame,
    Tutorial,
    Space,
    Shootout,
    Season,
    Skillgame
}
