/*
 * Level settings for a multiplayer match, with season and match IDs and a level lookup for a
 * player-team member.
 */
using Assets.Scripts.Graphic.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    using Assets.ExternalAssets.DorlaVia.CampaignSystem;

    public class MultiplayerLevelSettings : LevelSettings, ICampaignLevelSettings
    {
        public string SeasonID { get; set; }
        public string MatchID { get; set; }

        public int GetSelectedPlayerLevel(int playerIndex)
        {
            // Logs an error and returns -1 when the team is null or the index is at or past its
            // end.
            if (PlayerTeam == null || playerIndex >= PlayerTeam.Length)
            {
                Debug.LogError("Invalid player team");
                return -1;
            }

            return PlayerTeam[playerIndex].Level;
        }
    }
}
