namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// Names of the fixed prices that Currency.GetPrice gives.
    /// </summary>
    public enum PriceNames
    {
        SwitchCardPrice
    }
}
