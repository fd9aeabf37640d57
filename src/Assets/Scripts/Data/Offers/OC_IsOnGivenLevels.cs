/*
 * Offer condition that passes only when the multiplayer match count equals one of the listed
 * numbers. For example, with Levels {3, 10} it passes at exactly 3 or 10 matches, and with an
 * empty array it never passes.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Offers
{
    [CreateAssetMenu(fileName = "OC_IsOnGivenLevels", menuName = "DorlaVia/OfferConditions/Is on the given levels")]
    public class OC_IsOnGivenLevels : OfferCondition
    {
        public int[] Levels;

        private void Start()
            {
            }

        private void Update()
        {
        }
        
        public override bool CheckCondition()
        {
            for (int i = 0; i < Levels.Length; i++)
            {
                if (Levels[i] == GlobalData.StatsData.MatchesPlayedMultiplayer)
                    return true;
            }

            return false;
        }
    }
}
