namespace com.syvefen.fra.gamePlay.objects
{
    /// <summary>
    /// The kind of a KillingLevelObject, set on the level prefabs. Its name is shown as the killer
    /// in the kill text and its number is sent as the hit's powerup type (below
    /// KillingLevelObject.LEVELKILLOBJECTHIGHESTID). The scripts name no value.
    /// </summary>
    public enum KillingObjectType
    {
    }
}
