namespace com.syvefen.fra.network.message
{
    /// <summary>
    /// SetRatedAppState "a": the player rated the game, or asked never to be asked again.
    /// </summary>
    public enum RateAppState
    {
        Rated = 1,
        Never = 2
    }
}
