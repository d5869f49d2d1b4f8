namespace com.syvefen.fra.gamePlay
{
    /// <summary>
    /// The in-race state of a Player. The order counts: every state below Finished still sends
    /// position updates (Player.IsLocalPlayerNetworkActive).
    /// </summary>
    public enum PlayerState
    {
        Active,
        Dead,
        FinishRequested,
        Finished
    }
}
