namespace Assets.Scripts.Localization.MatchBonusLocalization
{
    /// <summary>
    /// Localization of the bonus pop-ups of a match.
    /// </summary>
    public class MatchBonusLocalization
    {
        /// <summary>
        /// Which bonus a pop-up announces.
        /// </summary>
        public enum BonusTerm
        {
        }
    }
}
