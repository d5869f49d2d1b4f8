namespace com.syvefen.fra.network.message
{
    /// <summary>
    /// ReportPlayer reason, sent as its number; reasons run from 100 without gaps (ReportPlayer
    /// cycles through them by index + 100).
    /// </summary>
    public enum ReportReasons
    {
        OffensiveLanguage = 100
    }
}
