namespace com.syvefen.fra.model
{
    /// <summary>
    /// ClanMessage "m": a chat line from a member, or an event whose kind is in "e".
    /// </summary>
    public enum ClanMessageType
    {
        Chat = 0,
        Event = 1
    }

    /// <summary>
    /// ClanMessage "e": what happened in the clan; the arguments depend on it.
    /// </summary>
    public enum ClanEvent
    {
        Create = 0,
        ChangeState = 1,
        Prize = 2,
        Join = 3,
        Leave = 4,
        Kick = 5,
        Promote = 6,
        Demote = 7,
        Levelup = 8,
        Motd = 9,
        Challenge = 10,
        SupporterChange = 11
    }
}
