namespace com.syvefen.fra.gamePlay
{
    /// <summary>
    /// How an avatar dies or is hit: set per powerup and per killing level object, played by
    /// PlayerAbilityAnimation and DeathAnimationController. NONE plays no special animation.
    /// </summary>
    public enum DeathAnimation
    {
        NONE,
        SPLIT,
        ELECTRECUTE,
        EXPLODE,
        ANVIL,
        ELECTROCUTE_TRAP,
        LOSEHEAD,
        HEADSHOT,
        BEES,
        HEADSTUCKINROOF,
        BURNING,
        BEAM,
        SHRINK,
        HITWALL,
        FREEZE
    }
}
