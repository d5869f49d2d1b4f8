/// <summary>
/// Exposes one compile-time string constant; referencing code embeds its value when compiled.
/// </summary>
public static class GPGSIDs {
    public const string achievement_kills = "ACHIEVEMENT_ID_PLACEHOLDER";
}
