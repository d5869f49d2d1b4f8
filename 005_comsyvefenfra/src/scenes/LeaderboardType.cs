namespace com.syvefen.fra.scenes
{
    /// <summary>
    /// The two boards of the Leaderboard screen.
    /// </summary>
    public enum LeaderboardType
    {
        TopPlayers,
        TopClans
    }

    /// <summary>
    /// Tabs of the players board, in the order of its radio buttons.
    /// </summary>
    public enum LeaderboardTopPlayersType
    {
        Global,
        Local,
        Friends
    }

    /// <summary>
    /// Tabs of the clans board, in the order of its radio buttons.
    /// </summary>
    public enum LeaderboardTopClansType
    {
        Global,
        Local
    }
}
