/*
 * Static helpers that turn cached card quality into gameplay values: whether the selected campaign
 * card is the best owned one, a shield count, and a pair of heights from two force values.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    public class CardQualityUtils
    {
        public static int GetPlayerQuality(CardID cardID)
        {
	        Card card = Card.GetCachedCard(cardID);
            return card.GetQuality();
        }

        /// <summary>
        /// Returns true if best quality card is selected. 
        /// If there is more than one card with same quality, returns true if one of them is selected.
        /// </summary>
        public static bool IsBestQualityOwnedCardSelected()
        {
            CardID bestQualityCard = LeveledCardPresets.Instance.GetBestQualityOwnedCardID();
            CardID selected = GlobalData.CampaignGlobalData.CurrentLeveledCardID;
            // Identical IDs need no quality lookup.
            if (bestQualityCard == selected)
            {
                return true;
            }
            Card bestQCard = Card.GetCachedCard(bestQualityCard);
            Card selectedCard = Card.GetCachedCard(selected);

            // Equal quality counts as the best being selected, which is the tie rule in the
            // summary.
            if (bestQCard.GetQuality() == selectedCard.GetQuality())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Integer division adds one shield per full 100 quality: quality 99 gives 1, and 250 gives
        /// 3.
        /// </summary>
        public static int GetPlayerMaxShields(CardID cardID)
        {
            return 1 + GetPlayerQuality(cardID) / 100;
        }

        /// <summary>
        /// Splits the range from minHeight to maxHeight around its midpoint by the force
        /// difference, clipped to forceClippingLimit, which must be positive because it divides the
        /// clipped difference. The two results always sum to minHeight plus maxHeight. Example:
        /// forces 150 and 100, limit 100, heights 0 to 2 give difference 50, factor 0.5 and
        /// midpoint 1, so x is 0.5 and y is 1.5.
        /// </summary>
        public static Vector2 QualityToBrankaHeights(int force1, int force2, int forceClippingLimit, float minHeight, float maxHeight)
        {
            Vector2 result = new Vector2();
            int realForceDif = force1 - force2;
            // Equal forces pick direction -1, but the factor is then 0, so both heights sit at the
            // midpoint.
            int direction = realForceDif > 0 ? 1 : -1;
            int realForceL1 = Mathf.Abs(realForceDif);
            if (realForceL1 > forceClippingLimit) realForceL1 = forceClippingLimit;
            float clampedForceFactor = (float)realForceL1 / forceClippingLimit;

            float outPotentialBarHalf = (maxHeight - minHeight) / 2;
            float outHeight1StartValue = minHeight + outPotentialBarHalf;

            // A larger first force lowers x and raises y; reversed forces do the opposite.
            result.x = outHeight1StartValue - outPotentialBarHalf * clampedForceFactor * direction;
            result.y = outHeight1StartValue + outPotentialBarHalf * clampedForceFactor * direction;

            return result;
        }
    }
}
