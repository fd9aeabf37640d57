using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// A number of copies of one card, as a reward gives them.
    /// </summary>
    [System.Serializable]
    public class CardAmount
    {
        public CardID CardID;
        public int Amount;

        public CardAmount(CardID cardID, int amount)
        {
            CardID = cardID;
            Amount = amount;
        }
    }
}
