namespace com.syvefen.fra.model
{
    /// <summary>
    /// Graphics quality kept in Settings; a fresh install starts at Medium.
    /// </summary>
    public enum GraphicsSetting
    {
        Medium
    }
}
