/*
 * Offer condition that passes when the multiplayer match count is a multiple of LevelMultiply.
 * With the default of 5 it passes at 0, 5, 10 and so on.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Offers
{
    [CreateAssetMenu(fileName = "OC_IsOnLevelMultiply", menuName = "DorlaVia/OfferConditions/Is on the level multiply")]
    public class OC_IsOnLevelMultiply : OfferCondition
    {
        public int LevelMultiply = 5;
        
        public override bool CheckCondition()
        {
            if (GlobalData.StatsData.MatchesPlayedMultiplayer % LevelMultiply == 0)
                return true;

            return false;
        }
    }
}
