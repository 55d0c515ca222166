/// <summary>
/// Named game events, from start through pause and ground to game over.
/// </summary>
public enum GameEventParameter
{
    GameStarted,
    Waiting,
    Playing,
    GamePuased,
    Ground,
    GameOver
}
