namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    /// <summary>
    /// The origin a stack of album cards stands for (AlbumCardsStack.OriginTag). No origin is
    /// told apart by the code yet.
    /// </summary>
    public enum PlayerOriginTag
    {
    }
}
