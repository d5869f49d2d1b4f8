namespace com.syvefen.fra.config
{
    /// <summary>
    /// Price table of StoreConfiguration.prices; the names are the keys of "prices" in storeConfig.
    /// </summary>
    public enum EPriceCategory
    {
        Animal,
        Skin,
        MajorAccessory,
        MinorAccessory
    }
}
