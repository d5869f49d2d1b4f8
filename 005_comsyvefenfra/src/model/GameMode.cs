namespace com.syvefen.fra.model
{
    /// <summary>
    /// The kind of match asked for. Sent as an integer in the social JSON (RequestGame "a", its
    /// reply "c", ReportPlayer "a"); the numbers equal the party server's SetGameType.GameType, so
    /// PartyModule casts between the two.
    /// </summary>
    public enum GameMode
    {
        QuickPlay = 0,
        Arena = 1,
        TwoVersusTwo = 2,
        Custom = 3,
        Onboarding = 4
    }
}
