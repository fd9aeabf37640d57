namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    /// <summary>
    /// The stars a played match wins against its preset: one for the win and one for each of the
    /// preset's two requirements met; a loss wins none. A card knocked out counts as a goal for the
    /// other team.
    /// </summary>
    public static class MatchStarsExtensions
    {
        public static int CountStars(this MatchStarsPreset preset, bool won, int opponentLostCards, int playerLostCards)
        {
            if (!won)
            {
                return 0;
            }

            int stars = 1;
            if (preset != null)
            {
                if (IsMet(preset.Requrement1, opponentLostCards, playerLostCards)) stars++;
                if (IsMet(preset.Requrement2, opponentLostCards, playerLostCards)) stars++;
            }

            return stars;
        }

        /// <summary>
        /// Checked after a won match, so a Win requirement is met.
        /// </summary>
        private static bool IsMet(StarRequirement requirement, int opponentLostCards, int playerLostCards)
        {
            switch (requirement.RequirementType)
            {
                case StarRequirement.Requirement.MinScoredGoals:
                    return opponentLostCards >= requirement.RequirementValue;
                case StarRequirement.Requirement.MaxOpponentGoals:
                case StarRequirement.Requirement.MaxPlayersEliminated:
                    return playerLostCards <= requirement.RequirementValue;
                default:
                    return true;
            }
        }
    }
}
