namespace DOMINO.SERVER.GAME_DOMINO.COMMANDS
{
    // ConnectionGameOffline names this namespace in a using line; nothing in it is used yet.
    public static class GameDominoCommandsNamespace
    {
    }
}
