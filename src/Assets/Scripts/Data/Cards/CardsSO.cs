namespace Assets.Scripts.Data.Cards
{
    /// <summary>
    /// The player's card data for the current run (GlobalData.LeveledCardsData).
    /// </summary>
    public class CardsSO
    {
    }
}
