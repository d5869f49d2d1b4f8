namespace com.syvefen.fra.model
{
    /// <summary>
    /// Rank in a clan, ordered by seniority: promoting adds one, demoting subtracts one, and the
    /// checks compare with &lt; and &gt;. Sent as an integer (auth "fu", ChangeClanRank "b", members "cr").
    /// </summary>
    public enum ClanRank
    {
        Member = 0,
        Lieutenant = 1,
        Admin = 2,
        Leader = 3
    }
}
