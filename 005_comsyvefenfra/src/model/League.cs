namespace com.syvefen.fra.model
{
    /// <summary>
    /// Leagues in rising order; PlayerAccount.League holds the number. Each name starts with its
    /// tier's name (LeagueModel.GetLeagueName relies on it). Arena, the top, has no next league.
    /// </summary>
    public enum League
    {
        Wood,
        Bronze,
        Bronze2,
        Silver,
        Silver2,
        Silver3,
        Silver4,
        Gold,
        Gold2,
        Gold3,
        Gold4,
        Gold5,
        Diamond,
        Diamond2,
        Diamond3,
        Diamond4,
        Diamond5,
        Arena
    }

    /// <summary>
    /// The tier of a league; ClanUiUtils shows one label per tier in this order.
    /// </summary>
    public enum LeagueCategory
    {
        Wood,
        Bronze,
        Silver,
        Gold,
        Diamond,
        Elite
    }
}
