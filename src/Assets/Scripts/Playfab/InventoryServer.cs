using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards.Presets;
using PlayFab;
using PlayFab.ClientModels;

namespace Assets.Scripts.Playfab
{
    /// <summary>
    /// Keeps the player's card inventory on the server in step with the game.
    /// </summary>
    public class InventoryServer
    {
        private static InventoryServer _instance;

        public static InventoryServer Instance
        {
            get { return _instance ?? (_instance = new InventoryServer()); }
        }

        /// <summary>
        /// Stores the team's positions (card string IDs) in the player's data on the server.
        /// </summary>
        public void SavePositions()
        {
            var team = GlobalData.CampaignGlobalData;
            var data = new Dictionary<string, string>
            {
                { "Attacker", CardIDUtils.ToStringID(team.AttackerEnumID) },
                { "Defender", CardIDUtils.ToStringID(team.DefenderEnumID) },
                { "Midfielder", CardIDUtils.ToStringID(team.MidfielderEnumID) },
                { "GoalKeeper", CardIDUtils.ToStringID(team.GoalKeeperEnumID) },
                { "AltAttacker", CardIDUtils.ToStringID(team.AltAttackerEnumID) },
                { "AltDefender", CardIDUtils.ToStringID(team.AltDefenderEnumID) },
                { "AltMidfielder", CardIDUtils.ToStringID(team.AltMidfielderEnumID) },
                { "AltGoalKeeper", CardIDUtils.ToStringID(team.AltGoalKeeperEnumID) }
            };
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, null, PlayfabManager.Instance.OnApiError);
        }
    }
}
