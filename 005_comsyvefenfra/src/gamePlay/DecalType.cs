namespace com.syvefen.fra.gamePlay
{
    /// <summary>
    /// The decal DeathAnimationController leaves where a death hits the ground or a wall.
    /// </summary>
    public enum DecalType
    {
        WallBlood,
        Blood,
        Burnt
    }
}
