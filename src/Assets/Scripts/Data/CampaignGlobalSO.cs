using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// The campaign's state for the current run (GlobalData.CampaignGlobalData): the team's cards
    /// by position (main and alternate; Undefined is an empty position), the player's current card
    /// and the last match started.
    /// </summary>
    public class CampaignGlobalSO
    {
        public CardID AttackerEnumID;
        public CardID MidfielderEnumID;
        public CardID DefenderEnumID;
        public CardID GoalKeeperEnumID;
        public CardID AltAttackerEnumID;
        public CardID AltMidfielderEnumID;
        public CardID AltDefenderEnumID;
        public CardID AltGoalKeeperEnumID;

        public CardID CurrentLeveledCardID;

        /// <summary>
        /// Season and match IDs of the last match started.
        /// </summary>
        public string LastCampID;
        public string LastCampMatchID;

        /// <summary>
        /// The coins saved in the piggy bank (PiggyBankManager.Balance).
        /// </summary>
        public int PiggyBankBalance;

        /// <summary>
        /// String IDs of the main team's cards (CardIDUtils).
        /// </summary>
        public string AttackerID
        {
            get { return CardIDUtils.ToStringID(AttackerEnumID); }
        }

        public string MidfielderID
        {
            get { return CardIDUtils.ToStringID(MidfielderEnumID); }
        }

        public string DefenderID
        {
            get { return CardIDUtils.ToStringID(DefenderEnumID); }
        }

        public string GoalKeeperID
        {
            get { return CardIDUtils.ToStringID(GoalKeeperEnumID); }
        }
    }
}
