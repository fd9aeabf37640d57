namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    /// <summary>
    /// The cards. Member names are the cards' string IDs (CardIDUtils).
    /// </summary>
    public enum CardID
    {
        Undefined,
        None = Undefined,
        NONE = Undefined,
        Barnetta,
        Horvath,
        Kowalski,
        Moreau,
        Lindqvist,
        Okafor,
        Santos,
        Ferreira,
        Haas,
        Weber,
        Novak,
        Keller,
        Duarte,
        Costa,
        Silva,
        Nakamura,
        Park,
        Dubois,
        Muller,
        Berg,
        Jansen,
        Rossi
    }
}
