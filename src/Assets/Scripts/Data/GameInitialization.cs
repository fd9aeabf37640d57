/*
 * On start, logs in to PlayFab, then increments the app-open counter and saves it. It also makes
 * sure the player has a current leveled card. With no owned cards, one Barnetta card is added and
 * set as both the current and the attacker card. An Undefined current card also falls back to
 * Barnetta.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using DorlaVia.Utils;
using UnityEngine;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem.MultiplayerLeaguesSystem.Data;

namespace Assets.Scripts.Data
{
    public class GameInitialization : MonoBehaviour
    {
        private void Start()
        {
            PlayfabManager.Instance.Login();
            GlobalData.ApplicationData.AppOpenCount++;
            GlobalData.ApplicationDS.Save();

            // first start of the game
            if (LeveledCardPresets.Instance.GetNumOfOwnedCards() == 0)
            {
                // The array holds the starter cards. With one entry, exactly one Barnetta copy is
                // added.
                CardID[] card = { CardID.Barnetta };
                foreach (CardID id in card)
                {
                    CardUtils.AddCards(id, 1, true);
                }

                GlobalData.CampaignGlobalData.CurrentLeveledCardID = CardID.Barnetta;
                GlobalData.CampaignGlobalData.AttackerEnumID = CardID.Barnetta;
            }

            // this is edge case, in case that player didn't get Barnetta card or so
            if(GlobalData.CampaignGlobalData.CurrentLeveledCardID == CardID.Undefined)
            {
                // Only the current card is reset here; AttackerEnumID keeps whatever value it has.
                GlobalData.CampaignGlobalData.CurrentLeveledCardID = CardID.Barnetta;
            }
        }
    }
}
