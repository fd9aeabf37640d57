/*
 * Shows a card beside its evolution and lets the player trade card levels plus coins for copies of
 * the evolved card. PrepareToOpenWindow takes a CardID, loads the cached card and calls
 * UpdateVisual, which derives the evolved cards gained, the levels lost and the coin price from
 * the current level and rarity. OnEvolveClick applies the same rules: when coins are short it
 * opens the coin shop; otherwise it lowers the level, grants the cards, spends coins locally,
 * reports to PlayFab and starts EvolveCoroutine, which animates the level number and then redraws
 * through UpdateVisual.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using System.Collections.Generic;
using DorlaVia.Utils;

namespace Assets.Scripts.Windows
{
    using System.Collections;

    using ExternalAssets.DorlaVia.View.Window;

    using Scripts.Core.Dough;
    using Scripts.Core.Dough.View;
    using static Assets.Scripts.Core.Game;
    using Scripts.Graphic.Navigation;
    using Scripts.Objects.LeveledCards.Presets;
    using Scripts.Playfab;
    using Scripts.Utils.Analytics;

    using TMPro;

    using Tutorial;
    using UnityEngine;
    using UnityEngine.UI;

    using Scripts.Utils.Firebase;

    public class EvolvePlayerWindowController : DefaultWindowController
    {
        public TextMeshProUGUI LevelText;
        public CardController CardControllerOrigin;
        public CardController CardControllerEvolution;
        public Button CloseButton;

        public Button SkipButton;
        public Button ContinueButton;
        public Button EvolveButton;

        public float SkipSpeedMultiplier = 5;
        public UpgradingAnimEvents events;
        public TutorialAlbumController AlbumController;

        public TextMeshProUGUI CardsCount;
        public TextMeshProUGUI LevelOrigin;
        public TextMeshProUGUI LevelCost;

        public GameObject Controls;
        public GameObject Locked;

        public Image FrameCardCount;
        public Image IconCards;

        public CurrencyDisplay Price;

        public Animator EvolveAnim;

        private CardUpgradeConstants.FighterLevelStats _statsBefore;
        private CardUpgradeConstants.FighterLevelStats _statsNow;

        /// <summary>
        /// _cardCount, _levelCost and _price are computed in UpdateVisual; OnEvolveClick reads
        /// _price again for the coin check and the spend.
        /// </summary>
        private int _cardCount;
        private int _levelCost;

        Card _card;

        private long _price;


        #region Mono Methods
        void OnEnable()
        {
            if (CloseButton != null) CloseButton.onClick.AddListener(OnCloseClick);
            if (EvolveButton != null) EvolveButton.onClick.AddListener(OnEvolveClick);

            // The skip button is shown again on every enable; OnContinueButtonShown hides it.
            if (SkipButton != null)
                SkipButton.gameObject.SetActive(true);
        }

        void OnDisable()
        {
            if (CloseButton != null) CloseButton.onClick.RemoveListener(OnCloseClick);
            if (EvolveButton != null) EvolveButton.onClick.RemoveListener(OnEvolveClick);
        }
        #endregion

        /// <summary>
        /// Tutorial path: closes this window and the upgrade window, returns home, then records
        /// AlbumTutorial4Played as completed and saves the hints.
        /// </summary>
        public void TutorialAlbumBtnWindowCallback(WindowDetail wd, object context)
        {
            OnCloseClick();
            WindowManager.Instance.CloseWindow(WindowID.UpgradeWindow);
            FindObjectOfType<NavigationBarController>().TutorialOnHomeClicked();
            GlobalData.HintsData.TutorialCompleted(new List<string> { "AlbumTutorial4Played" });
            GlobalData.HintsData.Save();
        }

        private void OnCloseClick()
        {
            CloseWindow();
        }

        private void UpdateVisual()
        {         
            // The evolved card is loaded to get its rarity colour.
            Card evolution = Card.GetCachedCard(_card.Definition.Evolution);

            CardControllerOrigin.LinkCard(_card.CardID);
            CardControllerEvolution.SetAsOpponentCard(1);
            CardControllerEvolution.LinkCard(_card.Definition.Evolution);

            int level = _card.Data.Level;
            LevelOrigin.text = level.ToString();

            // Below level 5 the evolve controls are replaced by the locked view.
            if (level >= 5)
            {
                if (Locked) Locked.SetActive(false);
                if (Controls) Controls.SetActive(true);
                if (EvolveButton) EvolveButton.interactable = true;

                // Cards gained come from a table indexed by levels above BaseEvolveLevel, so a
                // card at exactly BaseEvolveLevel reads entry 0.
                _cardCount =
                    CardUpgradeConstants.CardsGetByEvolveOnLevel[_card.Data.Level -
                                                                 CardUpgradeConstants.BaseEvolveLevel];

                // Above the base level evolving costs one level; at the base level it costs
                // BaseEvolveLevel - 1, which leaves the card at level 1.
                if (_card.Data.Level > CardUpgradeConstants.BaseEvolveLevel)
                {
                    _levelCost = 1;
                }
                else
                {
                    _levelCost = CardUpgradeConstants.BaseEvolveLevel - 1;
                }


                // The count, its frame and its icon are tinted with the evolved card's rarity
                // colour.
                Color color = Singleton<LeveledCardPresets>.Instance.GetBackgroundColor(evolution.Definition.RarityTag);

                if (CardsCount)
                {
                    CardsCount.text = "+" + _cardCount;
                    CardsCount.color = color;
                }

                if (FrameCardCount)
                {
                    FrameCardCount.color = color;
                }


                if (IconCards)
                {
                    IconCards.color = color;
                }

                if (LevelCost)
                {
                    LevelCost.gameObject.SetActive(true);
                    LevelCost.text = "-" + _levelCost;
                }


                if (Price)
                {
                    // The price is the per-card price for the source card's rarity times the cards
                    // gained, e.g. 200 × 3 = 600 coins; unlisted rarities cost 0.
                    int price = GetEvolvePrice(_card.Definition.RarityTag);

                    _price = price * _cardCount;

                    Price.SetCurrency(CurrencyID.Coins, _price);
                }
            }
            else
            {
                if (Controls) Controls.SetActive(false);
                if (Locked) Locked.SetActive(true);
            }
        }

        private int GetEvolvePrice(PlayerRarityTag rarity)
        {
            switch (rarity)
            {
                case PlayerRarityTag.Common:
                    return CardUpgradeConstants.CommonEvolvePrice;
                    
                case PlayerRarityTag.Rare:
                    return CardUpgradeConstants.RareEvolvePrice;
                    
                case PlayerRarityTag.Epic:
                    return CardUpgradeConstants.EpicEvolvePrice;

                case PlayerRarityTag.Legendary:
                    return CardUpgradeConstants.LegendaryEvolvePrice;

                default:
                    return 0;
            }
        }

        protected internal override void PrepareToOpenWindow(object content)
        {
            // Only a CardID context is handled; any other context leaves the previously shown card
            // in place.
            if (content is CardID)
            {
                CardID id = (CardID)content;
                this._card = Card.GetCachedCard(id);

                UpdateVisual();
            }
        }

        private void OnEvolveClick()
        {
            // When coins are short, the shop view is logged and the coin tab opens instead of
            // evolving.
            if (Currency.Instance.Coins < _price)
            {
                WindowDetail wd = WindowManager.GetParentWindowDetail(gameObject);
                GAWrapper.Instance.LogShopScreenShow(NewShopWindowController.Tab.Coins.ToString(), wd.WindowId.ToString());
                WindowManager.GetParentWindowDetail(gameObject).ShowShop(NewShopWindowController.Tab.Coins);
                return;
            }

            int eCount = 0;
            int eLevel = 0;

            // Uses the same table and level rules as UpdateVisual, read from the level before it
            // changes.
            eCount =
                CardUpgradeConstants.CardsGetByEvolveOnLevel[_card.Data.Level - CardUpgradeConstants.BaseEvolveLevel];

            // The old level is kept as the starting value of the count-down animation.
            eLevel = _card.Data.Level;

            if (_card.Data.Level > CardUpgradeConstants.BaseEvolveLevel)
            {
                _card.Data.Level--;
            }
            else
            {
                _card.Data.Level -= CardUpgradeConstants.BaseEvolveLevel - 1;
            }

            // Grants the evolved cards, spends the coins locally, then reports the evolve to
            // PlayFab with the same count and price.
            CardUtils.UnlockAndAddCards(new List<CardAmount>() { new CardAmount(_card.Definition.Evolution, eCount) }, true);

            Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, _price);

            Singleton<PlayfabManager>.Instance.EvolveCard(_card.CardID, eCount, _price);

            if (EvolveAnim)
            {
                SoundManager.PlaySFX(SoundModel.Instance.Evolve);
                EvolveAnim.SetTrigger("Evolve");
            }
            // Off until UpdateVisual redraws the new level, so a tap during the animation cannot
            // evolve again at the old level and price.
            EvolveButton.interactable = false;
            StartCoroutine(EvolveCoroutine(eLevel, _card.Data.Level));
            FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.PlayerUpgrade,
              "evolve_" + _card.CardID, CurrencyID.Coins, _price);
        }

        private IEnumerator EvolveCoroutine(int startLevel, int endLevel)
        {
            if (LevelCost)
            {
                LevelCost.gameObject.SetActive(false);
            }

            // Counts the label from the old level to the new one over 0.3 s of scaled time, e.g.
            // from 6 to 5 at about the halfway point.
            float startTime = 0.3f;
            float time = startTime;
            while (time > 0)
            {
                int level = Mathf.RoundToInt(Mathf.Lerp(startLevel, endLevel, (startTime - time) / startTime));
                if (LevelOrigin)
                {
                    LevelOrigin.text = level.ToString();
                }
                yield return null;
                time -= Time.deltaTime;
                time = Mathf.Max(0, time);
            }

            if (LevelOrigin)
            {
                LevelOrigin.text = endLevel.ToString();
            }
            // After a pause the view is redrawn at the new level, which re-enables EvolveButton
            // only if the new level still allows evolving.
            yield return new WaitForSeconds(0.7f);
            UpdateVisual();
        }

        private void OnContinueButtonShown()
        {
            if (SkipButton != null)
                SkipButton.gameObject.SetActive(false);
        }
    }
}
