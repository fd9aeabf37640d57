using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Season
{
    /// <summary>
    /// The saved state of a season: the states of its matches, kept under the season's ID. A
    /// change is announced on OnChangeEvent.
    /// </summary>
    public abstract class ASeasonSO : ISeasonSO
    {
        public string ID;

        /// <summary>
        /// Assigning OnChangeEvent replaces every subscriber; += still works through get and set.
        /// </summary>
        private event Action<CampaignSOChangeType> ChangeEvent;

        public Action<CampaignSOChangeType> OnChangeEvent
        {
            get { return ChangeEvent; }
            set { ChangeEvent = value; }
        }

        public virtual void WriteDefaults()
        {
        }

        public abstract ASeasonMatchSO AddMatch();

        public abstract ASeasonMatchSO GetMatch(int index);

        public abstract ASeasonMatchSO GetMatch(string matchID);

        public abstract int GetMatchCount();

        public int NumOfUnlockedStars()
        {
            int stars = 0;
            for (int i = 0; i < GetMatchCount(); i++)
            {
                stars += GetMatch(i).UnlockedStars;
            }

            return stars;
        }

        /// <summary>
        /// Announces that the season is back at its start (a Reset change); its matches stay listed
        /// and the caller resets each of them.
        /// </summary>
        public void Reset(string seasonName)
        {
            if (ChangeEvent != null)
            {
                ChangeEvent(CampaignSOChangeType.Reset);
            }
        }
    }
}
