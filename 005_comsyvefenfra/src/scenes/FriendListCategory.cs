namespace com.syvefen.fra.scenes
{
    /// <summary>
    /// The sections of the friends screen. Friends lists them in this order; the names are shown as
    /// header titles and used as PlayerPrefs keys for the last seen count.
    /// </summary>
    public enum FriendListCategory
    {
        Invalid,
        Friends,
        FriendRequests,
        GameInvites,
        ClanMembers,
        Gifts,
        ClanInvites
    }
}
