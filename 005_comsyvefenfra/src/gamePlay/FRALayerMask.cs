namespace com.syvefen.fra.gamePlay
{
    /// <summary>
    /// Physics layer numbers, compared with GameObject.layer. Ground is layer 11 as in
    /// Player.TERRAIN_MASK; the layer table itself lives in the Unity project, not in the scripts.
    /// </summary>
    public static class FRALayerMask
    {
        public const int LEVEL_GROUND = 11;
        public const int WALL = 12;
    }

    /// <summary>
    /// Layers of climbable walls (PlayerAbilityClimb).
    /// </summary>
    public enum gamelayer
    {
        STICKY = 13,
        ALLSTICKY = 15
    }
}
