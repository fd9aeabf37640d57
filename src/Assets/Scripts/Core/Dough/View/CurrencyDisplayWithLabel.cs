namespace Assets.Scripts.Core.Dough.View
{
    /// <summary>
    /// A currency amount shown with its icon under a label, as the reward lines of a window show it.
    /// </summary>
    public class CurrencyDisplayWithLabel : CurrencyDisplay
    {
    }
}
