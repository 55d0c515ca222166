/// <summary>
/// The two game modes; Scene builds Basic and Trouble forms differently.
/// </summary>
public enum GameLevel
{
    Basic,
    Trouble
}
