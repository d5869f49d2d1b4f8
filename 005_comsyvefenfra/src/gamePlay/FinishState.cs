namespace com.syvefen.fra.gamePlay
{
    /// <summary>
    /// How a player left the race, set by Player.FinishGame. None is a player still racing.
    /// </summary>
    public enum FinishState
    {
        None,
        Finished,
        Eliminated,
        Disconnected
    }
}
