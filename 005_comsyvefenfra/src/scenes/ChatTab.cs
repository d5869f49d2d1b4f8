namespace com.syvefen.fra.scenes
{
    /// <summary>
    /// The two tabs of the chat screen: the party's chat and the clan's chat.
    /// </summary>
    public enum ChatTab
    {
        Party,
        Clan
    }
}
