namespace DorlaVia.Purchasing
{
    /// <summary>
    /// When a purchase reward is given: as soon as the store reports the purchase, or only once the
    /// server has validated its receipt.
    /// </summary>
    public enum RewardingMethod
    {
        OnUnvalidated,
        OnValidated
    }
}
