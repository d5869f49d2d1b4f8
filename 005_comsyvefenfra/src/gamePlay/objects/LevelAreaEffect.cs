namespace com.syvefen.fra.gamePlay.objects
{
    /// <summary>
    /// The level area a player is in, as tracked by LevelMechanicControlObject. Normal is outside
    /// every area.
    /// </summary>
    public enum LevelAreaEffect
    {
        Normal,
        Water,
        VolcanoAirflow,
        Ice
    }
}
