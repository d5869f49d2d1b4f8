namespace com.syvefen.fra.config
{
    /// <summary>
    /// Where Config reads its files: the copy bundled with the app, or a newer downloaded copy.
    /// </summary>
    public enum ConfigFileLocation
    {
        Package,
        Downloaded
    }
}
