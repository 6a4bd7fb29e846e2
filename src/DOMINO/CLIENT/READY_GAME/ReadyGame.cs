namespace DOMINO.CLIENT.READY_GAME
{
    // PlayerInfoClient names this namespace in a using line; nothing in it is used yet.
    public static class ReadyGameNamespace
    {
    }
}
