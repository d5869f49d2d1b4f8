namespace com.syvefen.fra.model
{
    /// <summary>
    /// Slot of an accessory in Outfit.AvatarComponentList; the item id ranges follow the same order
    /// (avatars 1xxx, skins 2xxx, hats 3xxx ... handhelds 9xxx). Invalid stays last, outside the list.
    /// </summary>
    public enum AccessoriesIndecies
    {
        Avatar,
        Skin,
        Hat,
        Glasses,
        Neck,
        Trail,
        Feet,
        Chest,
        Handheld,
        Invalid
    }
}
