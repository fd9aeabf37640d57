using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Saving;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// The campaign's state (GlobalData.CampaignGlobalData): the team's cards by position (main
    /// and alternate; Undefined is an empty position), the player's current card and the last match
    /// started. It is kept in its store on the device and written on every change.
    /// </summary>
    public class CampaignGlobalSO
    {
        private readonly JSDataStorage<Saved> _storage = new JSDataStorage<Saved>("_cgd", "campaign");

        private Saved Data
        {
            get { return _storage.Data; }
        }

        public CardID AttackerEnumID { get { return Data.AttackerEnumID; } set { Data.AttackerEnumID = value; Data.Save(); } }
        public CardID MidfielderEnumID { get { return Data.MidfielderEnumID; } set { Data.MidfielderEnumID = value; Data.Save(); } }
        public CardID DefenderEnumID { get { return Data.DefenderEnumID; } set { Data.DefenderEnumID = value; Data.Save(); } }
        public CardID GoalKeeperEnumID { get { return Data.GoalKeeperEnumID; } set { Data.GoalKeeperEnumID = value; Data.Save(); } }
        public CardID AltAttackerEnumID { get { return Data.AltAttackerEnumID; } set { Data.AltAttackerEnumID = value; Data.Save(); } }
        public CardID AltMidfielderEnumID { get { return Data.AltMidfielderEnumID; } set { Data.AltMidfielderEnumID = value; Data.Save(); } }
        public CardID AltDefenderEnumID { get { return Data.AltDefenderEnumID; } set { Data.AltDefenderEnumID = value; Data.Save(); } }
        public CardID AltGoalKeeperEnumID { get { return Data.AltGoalKeeperEnumID; } set { Data.AltGoalKeeperEnumID = value; Data.Save(); } }
        public CardID CurrentLeveledCardID { get { return Data.CurrentLeveledCardID; } set { Data.CurrentLeveledCardID = value; Data.Save(); } }

        /// <summary>
        /// Season and match IDs of the last match started.
        /// </summary>
        public string LastCampID { get { return Data.LastCampID; } set { Data.LastCampID = value; Data.Save(); } }
        public string LastCampMatchID { get { return Data.LastCampMatchID; } set { Data.LastCampMatchID = value; Data.Save(); } }

        /// <summary>
        /// The coins saved in the piggy bank (PiggyBankManager.Balance).
        /// </summary>
        public int PiggyBankBalance;

        /// <summary>
        /// Tournament matches played today, as the server counts them.
        /// </summary>
        public int DailyTournamentMatchesPlayed;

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

        public class Saved : ASaveObject
        {
            public CardID AttackerEnumID, MidfielderEnumID, DefenderEnumID, GoalKeeperEnumID;
            public CardID AltAttackerEnumID, AltMidfielderEnumID, AltDefenderEnumID, AltGoalKeeperEnumID;
            public CardID CurrentLeveledCardID;
            public string LastCampID, LastCampMatchID;

            public override void WriteDefaults()
            {
            }
        }
    }
}
