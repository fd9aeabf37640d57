using System.Collections.Generic;

namespace Assets.Scripts.Playfab
{
    public partial class PlayfabManager
    {
        /// <summary>
        /// Asks the server for the reward of a tournament of the player's that has ended (cloud
        /// script "SetTournamentReward"); the answer opens its result window.
        /// </summary>
        public void GetTournamentReward()
        {
            ExecuteCloudScript("SetTournamentReward", new Dictionary<string, object>());
        }
    }
}
