namespace com.syvefen.fra.utils
{
    /// <summary>
    /// Index into DeathAnimationController's shared gib and decal sprites. 5 is a second gut sprite
    /// and 13 and 14 are the rocket sprites, picked by number only.
    /// </summary>
    public enum SharedTextures
    {
        Invalid = -1,
        DecalBloodSmall = 0,
        DecalBlood1 = 1,
        DecalBlood2 = 2,
        GibBone = 3,
        GibBrain1 = 4,
        GibEye = 6,
        DecalBurnt = 7,
        GibBurnt1 = 8,
        GibBurnt2 = 9,
        GibBurnt3 = 10
    }
}
