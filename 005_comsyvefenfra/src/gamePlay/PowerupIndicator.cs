namespace com.syvefen.fra.gamePlay
{
    /// <summary>
    /// The indicator shown over a player: the roulette ability sets Bullseye while the player is
    /// the target.
    /// </summary>
    public enum PowerupIndicator
    {
        None,
        Bullseye
    }
}
