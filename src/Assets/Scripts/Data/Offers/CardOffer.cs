namespace Assets.Scripts.Data.Offers
{
    /// <summary>
    /// A card the server offers in the shop for the current period.
    /// </summary>
    public class CardOffer
    {
    }
}
