namespace com.syvefen.fra.model
{
    /// <summary>
    /// Slot of a power-up in Outfit.PowerUpsList; callers pass the slot number cast to this type.
    /// </summary>
    public enum PowerUpIndecies
    {
    }
}
