namespace com.syvefen.fra.gamePlay
{
    /// <summary>
    /// Which collider of a gib DeathAnimationController switches on. None leaves all off.
    /// </summary>
    public enum ColliderType
    {
        None,
        Box,
        Cicle,
        Polygon
    }
}
