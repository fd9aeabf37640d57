using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;

namespace Assets.Scripts.SoccerMatchManager
{
    /// <summary>
    /// The two sides of a league match: the opponent that the server gave for the next match, the
    /// player's team, and both teams cut to the same size (EqualTeams).
    /// </summary>
    public static class MultiplayerData
    {
        /// <summary>
        /// Tuning of the AI's difficulty: it goes from AIBaseDiff to AIMax as the player's crowns
        /// reach AICrownThreshold.
        /// </summary>
        public const int AICrownThreshold = 3000;
        public const float AIBaseDiff = 0.5f;
        public const float AIMax = 1f;

        private static LevelCardSetup[] _playerTeam = new LevelCardSetup[0];
        private static LevelCardSetup[] _opponentTeam = new LevelCardSetup[0];

        /// <summary>
        /// The opponent of the match being played; null until UseNextOpponent finds one.
        /// </summary>
        public static OpponentData CurrentOpponent { get; private set; }

        /// <summary>
        /// The opponent from the server's last answer, waiting for the next match.
        /// </summary>
        public static OpponentData NextOpponent { get; set; }

        /// <summary>
        /// The player's country, as the flags show it.
        /// </summary>
        public static string PlayerCountry { get; set; }

        /// <summary>
        /// The waiting opponent becomes the current one. With none waiting, the current opponent is
        /// played again.
        /// </summary>
        public static void UseNextOpponent()
        {
            if (NextOpponent != null)
            {
                CurrentOpponent = NextOpponent;
                NextOpponent = null;
            }
        }

        /// <summary>
        /// The cards in the player's team slots, the four positions first and then their
        /// alternates; empty slots are left out.
        /// </summary>
        public static List<CardID> GetPlayerTeamForMatch()
        {
            CampaignGlobalSO team = GlobalData.CampaignGlobalData;
            var slots = new[]
            {
                team.AttackerEnumID, team.DefenderEnumID, team.MidfielderEnumID, team.GoalKeeperEnumID,
                team.AltAttackerEnumID, team.AltDefenderEnumID, team.AltMidfielderEnumID, team.AltGoalKeeperEnumID
            };
            return slots.Where(id => id != CardID.Undefined && id != CardID.None && id != CardID.NONE).ToList();
        }

        /// <summary>
        /// The player's team at the levels of the player's cards.
        /// </summary>
        internal static List<LevelCardSetup> GetPlayerTeamSetups()
        {
            List<LevelCardSetup> team = new List<LevelCardSetup>();
            foreach (CardID cardID in GetPlayerTeamForMatch())
            {
                LevelCardSetup setup = new LevelCardSetup { CardID = cardID };
                CardData card = CardData.GetCachedCardData(cardID);
                if (card != null)
                {
                    setup.Level = card.Level;
                }

                team.Add(setup);
            }

            return team;
        }

        /// <summary>
        /// Takes the player's team and the current opponent's cards, and cuts the larger one to the
        /// size of the smaller, keeping the first cards.
        /// </summary>
        public static void EqualTeams()
        {
            List<LevelCardSetup> player = GetPlayerTeamSetups();
            List<LevelCardSetup> opponent = CurrentOpponent.Cards
                .Select(c => new LevelCardSetup { CardID = c.CardID, Level = c.Level, IgnoreAbility = c.IgnoreAbility })
                .ToList();

            int size = Math.Min(player.Count, opponent.Count);
            _playerTeam = player.Take(size).ToArray();
            _opponentTeam = opponent.Take(size).ToArray();
        }

        /// <summary>
        /// The player's team as the last EqualTeams left it.
        /// </summary>
        public static LevelCardSetup[] GetPlayerCardSetupsForMatch()
        {
            return _playerTeam;
        }

        /// <summary>
        /// The opponent's team as the last EqualTeams left it.
        /// </summary>
        public static LevelCardSetup[] GetOpponentCardSetupsForMatch()
        {
            return _opponentTeam;
        }
    }
}
