namespace com.syvefen.fra.model
{
    /// <summary>
    /// A player's presence as friends see it. Sent as an integer (SetPlayerState "s", Friend "State",
    /// FriendStateChange "s").
    /// </summary>
    public enum PlayerState
    {
        Offline = 0,
        Online = 1,
        Playing = 2,
        InFriendParty = 3,
        Shop = 4,
        WatchingAd = 5,
        Arena = 6
    }
}
