namespace DominoNetwork
{
    // The tournament tabs name this namespace in a using line; nothing in it is used yet.
    public static class DominoNetworkNamespace
    {
    }
}
