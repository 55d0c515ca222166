/// <summary>
/// Screen states; Scene gives each canvas group and button one of these.
/// </summary>
public enum GameStateID
{
    Menu,
    GameModes,
    Shop,
    Waiting,
    Playing,
    Pause,
    EndOfGame
}
