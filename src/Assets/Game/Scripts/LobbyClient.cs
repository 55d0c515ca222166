/*
 * Declares an empty class, LobbyClient, which has no members or behavior.
 */
namespace Assets.Game.Scripts
{
    public class LobbyClient
    {

    }
}
