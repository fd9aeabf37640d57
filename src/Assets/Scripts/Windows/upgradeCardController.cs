/*
 * Shows one card's details with controls to upgrade, evolve, use or remove it. The opener passes
 * an UpgradeCardInfoWrapper as context, and PrepareToOpenWindow copies its card ID, level and
 * controller and records whether the album screen is current. UpdateScreen then runs UpdateWindow,
 * which fills the cached flags _owned, _enoughCards, _maxLevel and _cardsForNextUpgrade, and then
 * UpdateButton, which reads them. An upgrade spends coins locally, opens the upgrade popup,
 * notifies the server, changes the local card data and broadcasts an event. Closing the upgrade or
 * evolve popup resyncs the level and refreshes the view.
 */
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.Utils.Analytics;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;


using I2.Loc;
using System.Collections;
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;

namespace Assets.Scripts.Windows {
    public class UpgradeCardController : PuppetBaseWindowController {
        /// <summary>
        /// Context object for PrepareToOpenWindow. Level is the level to display and is copied into
        /// _level. Controller may be null, which disables the use and remove actions.
        /// </summary>
        public class UpgradeCardInfoWrapper {
            public CardID LinkedCardID;
            public int Level;
            public int NumOfUpgrades;
            public bool IsLegendary;
            public CardController Controller;
            public bool IsOpponentCard;

            public UpgradeCardInfoWrapper(CardID linkedCard, bool legendary, int level,
                CardController controller = null, int numOfUpgrades = 0)
            {
                LinkedCardID = linkedCard;
                IsLegendary = legendary;
                NumOfUpgrades = numOfUpgrades;
                Controller = controller;
                Level = level;
            }


        }

        [Space(10)]
        public CardDetailController CardDetail;
        public CardID CardID;
	    public TextMeshProUGUI Name;
        public CurrencyDisplay UpdatePrice;

        public Button Upgradebutton;
        public Button CloseButton;
        public Button UseButton;
        public Button RemoveButton;

        public CardDetailInfoDisplaySwitchObject EvolveDisplay;
        public GameObject HintEvolve;
        public GameObject HintUpgrade;
        public Button EvolveButton;

        
        public Image LockImage;
        public Image DisablingImage;

        public AbilityDisplay PasiveAbility;
        public AbilityDisplay ActiveAbility;
        public Localize Description;

        public TutorialArrowController Arrow;
        public CardController cardController;
        public ProfileDisplay Profile;
        public TextMeshProUGUI EvolveText;

        public TutorialAlbumController albumController;

        public Color DisbleEvolve;
        /// <summary>
        /// Name of the event broadcast after each upgrade, with the upgraded card's ID as
        /// parameter.
        /// </summary>
        public static string PropagationEventName = "CardUpgraded";

        bool _owned;

        /// <summary>
        /// Level being displayed. It starts at 1, is replaced by the context level on opening, and
        /// is replaced by the card's stored level when a popup closes.
        /// </summary>
        private int _level = 1;
        Card _currentCard;
        bool _enoughCards;
        /// <summary>
        /// Set only in UpdateButton, when the upgrade button is shown in the album. Until then it
        /// stays 0, so the coin check in OnUpgradeButtonClick passes.
        /// </summary>
        long _coinPrice;
        bool _maxLevel;
        int _cardsForNextUpgrade;
        bool _inAlbum;

        UpgradeCardInfoWrapper _cardInfo;

        /// <summary>
        /// Color.clear marks "not captured yet". The evolve text's original color is saved here the
        /// first time it is styled, so it can be restored after being greyed out.
        /// </summary>
        Color _activeEvolve = Color.clear;

        /// <summary>
        /// Each listener is attached only if its button is assigned. OnDisable removes the same
        /// set, so re-enabling never doubles the handlers.
        /// </summary>
        private void OnEnable()
        {
            if (Upgradebutton != null)
            {
                Upgradebutton.onClick.AddListener(OnUpgradeButtonClick);
            }
            if (UseButton != null)
            {
                UseButton.onClick.AddListener(UseCard);

            }
            if (RemoveButton != null)
            {
                RemoveButton.onClick.AddListener(RemoveCard);

            }
            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(CloseWindow);
            }

            if (EvolveButton != null)
            {
                EvolveButton.onClick.AddListener(OpenEvolve);
            }
        }

        void OnDisable()
        {
            if (Upgradebutton != null)
            {
                Upgradebutton.onClick.RemoveListener(OnUpgradeButtonClick);
            }

            if (UseButton != null)
            {
                UseButton.onClick.RemoveListener(UseCard);
            }

            if (RemoveButton != null)
            {
                RemoveButton.onClick.RemoveListener(RemoveCard);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(CloseWindow);
            }

            if (EvolveButton != null)
            {
                EvolveButton.onClick.RemoveListener(OpenEvolve);
            }
        }

        /// <summary>
        /// Marks all three album tutorial steps complete and saves them before running the same
        /// upgrade as a normal click.
        /// </summary>
        public void TutorialAlbumBtnWindowCallback(WindowDetail wd, object context)
        {
            OnboardingAnalytics.OnUpgradeClicked();
            GlobalData.HintsData.TutorialCompleted(new List<string>() { "AlbumTutorial1Played", "AlbumTutorial2Played", "AlbumTutorial3Played" });
            GlobalData.HintsData.Save();

            OnUpgradeButtonClick();
        }

        protected override internal void InitializeWindow()
        {
           
        }

        protected override internal void PrepareToOpenWindow(object context)
        {
            // A null context skips the refresh and leaves the previous card's state in place.
            if (context == null)
            {
                return;
            }
                
            _cardInfo = (UpgradeCardInfoWrapper)context;
            CardID = _cardInfo.LinkedCardID;

           cardController = _cardInfo.Controller;

            _level = _cardInfo.Level;

            // Captured once per opening. It decides whether prices, next-level costs and evolve
            // controls appear, and whether an out-of-team card's controls are shown.
            _inAlbum = (ScreenMgr.CurrentScreenID == ScreenIDs.ALBUM_SCREEN);

            UpdateScreen();
        }

        protected override internal void OnWindowOpened()
        {
            base.OnWindowOpened();

            albumController.InitializeTutorial(this);

            FirebaseManager.LogNewScreen(WindowID.PlayerUpgradeWindow.ToString());
        }

        public override void OnGameEvent(string eventID, out bool stopPropagation, object param = null )
        {
            // The upgrade tutorial triggers an upgrade by sending its ID with param 1. A non-null
            // param must be a boxed int, or the cast throws. Any other event lets propagation
            // continue.
            if(eventID == UpgradePlayerTutorial.UpgradePlayerTutID && param != null && (int)param == 1)
            {
                OnUpgradeButtonClick();
                stopPropagation = true;
                return;
            }

            stopPropagation = false;
        }

        void UpdateScreen()
        {
            // UpdateWindow must run first because it computes the flags that UpdateButton reads.
            UpdateWindow();
            UpdateButton();
        }

        private void UseCard()
        {
            // Without a card controller the button does nothing and the window stays open.
            if (cardController != null)
            {
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                cardController.UseCard();
                CloseWindow();
            }
        }

        private void RemoveCard()
        {
            if (cardController != null)
            {
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                cardController.RemoveCard();
                CloseWindow();
            }
        }

        void UpdateWindow()
        {
            // When not in play mode, the card cache is not queried and nothing is refreshed.
            if (!Application.isPlaying)
            {
                return;
            }
            // Can be null. Every block below then skips its setup, and the detail view is not
            // redrawn.
            _currentCard = Card.GetCachedCard(CardID);
            bool showCostsOfNextUpgrade = false;

            if (CardDetail)
            {
                if (_currentCard != null)
                {
                    CardUpgradeConstants.LevelStats currentLevelStats = CardUpgradeConstants.GetLevelStats(CardID, _level);
                    CardUpgradeConstants.LevelStats nextLevelStats = null;

                    _owned = _currentCard.Data.Owned;
                    // Uses the requirement for the level after the shown one. For example, at
                    // level 3 it asks for level 4's card count, and owning 5 against a need of 4
                    // sets _enoughCards.
                    _cardsForNextUpgrade = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(_level + 1);
                    _enoughCards = _currentCard.Data.NumOfCardsOwned >= _cardsForNextUpgrade;
                    // Max level means the card cannot be upgraded at all. The flag is also pushed
                    // to the detail view.
                    CardDetail.MaxLevel = _maxLevel = !CardUpgradeConstants.IsUpgradable(CardID);

                    if (Name)
                    {
                        Name.text = _currentCard.Definition.GetLocalizedName();
                    }

                    // Next-level stats and ability costs are shown only when all four hold.
                    // Otherwise nextLevelStats stays null and the abilities show current values
                    // only.
                    if (_owned &&
                        _enoughCards &&
                        !_maxLevel &&
                        _inAlbum)
                    {
                        nextLevelStats = CardUpgradeConstants.GetLevelStats(_currentCard, _level + 1);
                        showCostsOfNextUpgrade = true;
                    }

                    CardDetail.DisplayCard(CardID, currentLevelStats, nextLevelStats, _level, _cardInfo);
                }
            }

            if (PasiveAbility && _currentCard != null)
            {
                PasiveAbility.SetUp(_currentCard, this, _level, showCostsOfNextUpgrade);
            }

            if (ActiveAbility && _currentCard != null)
            {
                ActiveAbility.SetUp(_currentCard, this, _level, showCostsOfNextUpgrade);
            }

            if (Description && _currentCard != null)
            {
                // The localization term is built from the card ID. For a card ID X the term is
                // "DeathmatchPlayerDesc/XDescription".
                Description.Term = "DeathmatchPlayerDesc/" + _currentCard.CardID.ToString() + "Description";
            }
        }

        void UpdateButton()
        {
            // Outside the album, a card not in the team (or with no controller) gets no upgrade,
            // use or lock display.
            if (!_inAlbum && (cardController == null || !cardController.InTeam))
            {
                if(Upgradebutton != null)
                {
                    Upgradebutton.gameObject.SetActive(false);
                }

                if (UseButton != null)
                {
                    UseButton.gameObject.SetActive(false);
                }

                if (LockImage != null)
                {
                    LockImage.gameObject.SetActive(false);
                }

            }
            else
            {
                // An unowned card shows the lock image and no upgrade or use button.
                if (!_owned)
                {
                    if (Upgradebutton != null)
                    {
                        Upgradebutton.gameObject.SetActive(false);
                    }

                    if (UseButton != null)
                    {
                        UseButton.gameObject.SetActive(false);
                    }

                    if (LockImage != null)
                    {
                        LockImage.gameObject.SetActive(true);
                    }
                }
                else
                {
                    // At max level only the upgrade button and lock are hidden. The use button is
                    // decided at the end of this method.
                    if (_maxLevel)
                    {
                        if (Upgradebutton != null)
                        {
                            Upgradebutton.gameObject.SetActive(false);
                        }

                        if (LockImage != null)
                        {
                            LockImage.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        if (LockImage != null)
                        {
                            LockImage.gameObject.SetActive(false);
                        }

                        if (Upgradebutton != null)
                        {
                            if (_inAlbum)
                            {
                                // The price is for reaching the next level. It is stored in
                                // _coinPrice for the click handler.
                                _coinPrice = CardUpgradeConstants.GetUpgradeCoinPrice(_currentCard, _level + 1);
                                if (UpdatePrice != null)
                                {
                                    UpdatePrice.SetCurrency(_coinPrice);
                                }

                                // With too few cards the button is both hidden and made
                                // non-interactable, and the disabling image is shown.
                                if (!_enoughCards)
                                {
                                    Upgradebutton.gameObject.SetActive(false);
                                    Upgradebutton.interactable = false;
                                    if (DisablingImage != null)
                                    {
                                        DisablingImage.gameObject.SetActive(true);
                                    }
                                }
                                else
                                {
                                    Upgradebutton.gameObject.SetActive(true);
                                    Upgradebutton.interactable = true;

                                    if (HintUpgrade)
                                    {
                                        HintUpgrade.SetActive(true);
                                    }

                                    if (DisablingImage != null)
                                    {
                                        DisablingImage.gameObject.SetActive(false);
                                    }
                                }
                            }
                            else
                            {
                                // Owned cards viewed outside the album, which reach here only when
                                // in the team, never offer an upgrade.
                                Upgradebutton.gameObject.SetActive(false);
                                Upgradebutton.interactable = false;
                            }
                        }
                    }
                }
            }


            // Evolve is offered only for owned cards that evolve, viewed from the album.
            if (_owned && _inAlbum && _currentCard.Definition.Evolution != CardID.Undefined)
            {
                if (EvolveButton != null)
                {
                    EvolveButton.gameObject.SetActive(true);
                    int lockState;
                    // The gate compares against the player's account level, not the card level.
                    // lockState is 0 when unlocked and 1 when locked.
                    if (CardUpgradeConstants.AviableEvolveOnLevel <= Singleton<PlayfabManager>.Instance.Player.Level)
                    {
                        // The evolve text and hints are styled only when the text object is
                        // assigned. The button state below is set either way.
                        if (EvolveText) {
                            if (_activeEvolve == Color.clear)
                            {
                                _activeEvolve = EvolveText.color;
                            }

                            // Below the base evolve level the text is greyed and the evolve hint
                            // hidden, but the button stays interactable.
                            if (CardUpgradeConstants.BaseEvolveLevel > _level)
                            {
                                EvolveText.color = DisbleEvolve;
                                if (HintEvolve)
                                {
                                    HintEvolve.SetActive(false);
                                }
                            }
                            else
                            {
                                // Once the card can evolve, the original color is restored and the
                                // evolve hint replaces the upgrade hint.
                                EvolveText.color = _activeEvolve;
                                if (HintUpgrade)
                                {
                                    HintUpgrade.SetActive(false); 
                                }
                                if (HintEvolve)
                                {
                                    HintEvolve.SetActive(true);
                                }
                            }
                        }
                        
                        EvolveButton.interactable = true;
                        lockState = 0;
                    }
                    else
                    {
                        EvolveButton.interactable = false;
                        lockState = 1;
                    }

                    if (EvolveDisplay)
                    {
                        // The display gets the required account level and the lock state.
                        EvolveDisplay.Set(CardUpgradeConstants.AviableEvolveOnLevel, lockState);
                    }
                }
            }
            else
            {
                if (EvolveButton != null)
                {
                    EvolveButton.gameObject.SetActive(false);
                }
            }

            // This final assignment overrides the earlier use-button calls. The button is visible
            // only for an owned card opened from the album that is not in the team.
            if (UseButton)
            {
                UseButton.gameObject.SetActive(cardController != null && cardController.InAlbum && !cardController.InTeam && _owned);
            }
        }

        void OnUpgradePopUpClose(WindowDetail detail, object context)
        {
            // XP is computed from rarity and the card's stored level, which the click handler has
            // already incremented. It is awarded from the upgrade button's position, and then
            // _level catches up with the stored level.
            Profile.AddXP(CardUpgradeConstants.GetXPFromUpgrade(_currentCard.Definition.RarityTag, _currentCard.Data.Level), Upgradebutton.transform.position);
            _level = _currentCard.Data.Level;

            UpdateScreen();
        }

        /// <summary>
        /// Besides resyncing the level, the album screen is refreshed when it is the active screen,
        /// since evolving changes more than this window shows.
        /// </summary>
        void OnEvolvePopUpClose(WindowDetail detail, object context)
        {
            _level = _currentCard.Data.Level;

            UpdateScreen();

            AlbumScreenController current = ScreenMgr.ActiveSceneController as AlbumScreenController;

            if (current != null)
            {
                current.RefreshScreen();
            }

        }

        void OnUpgradeButtonClick()
        {
            // With too few coins, the shop is logged and opened on the coins tab from this
            // window's parent detail, and no upgrade happens.
            if (Currency.Instance.Coins < _coinPrice)
            {
               

                WindowDetail w = WindowManager.GetParentWindowDetail(gameObject);
               
                Singleton<GAWrapper>.Instance.LogShopScreenShow(
                    NewShopWindowController.Tab.Coins.ToString(),
                    w.WindowId.ToString());

                w.ShowShop(NewShopWindowController.Tab.Coins);
                
            } else {

                // A null current card makes the click a no-op. Otherwise analytics are logged
                // first, using the pre-upgrade level plus one.
                if (_currentCard != null)
                {
                    FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.PlayerUpgrade, "upgrade_" + _currentCard.CardID, CurrencyID.Coins, _coinPrice);
                    FirebaseManager.LogCardUpgrade(_currentCard.CardID.ToString(), _currentCard.Data.Level + 1);

                    // Coins are deducted locally before the popup opens and the server request is
                    // sent. The server call receives the same price.
                    Currency.Instance.SpendCurrencyLocal(CurrencyID.Coins, _coinPrice);
                    WindowManager.Instance.OpenWindow(WindowID.PlayerUpgradeWindow, GetOpenedWindowDetail(), CardID, OnUpgradePopUpClose);
                    Singleton<PlayfabManager>.Instance.UpgradeCardOnServer(_currentCard, _coinPrice);

                    GlobalData.StatsData.CardUpgraded += 1;
                    GlobalData.StatsDS.Save();

                    // The card data changes here, but _level does not; it is resynced when the
                    // upgrade popup closes. This refresh therefore still uses the previous level,
                    // with the reduced count: for example, owning 10 cards with 4 needed leaves 6.
                    _currentCard.Data.Level++;
                    _currentCard.Data.NumOfCardsOwned -= _cardsForNextUpgrade;

                    UpdateScreen();

                    // The button is locked for the length of the upgrade animation. The coroutine
                    // re-enables it only if the refreshed _enoughCards still holds.
                    float animationTime = CardDetail.PlayUpgradeEndAnimation();

                    Upgradebutton.interactable = false;
                    StartCoroutine(ActivateButtonAfterTime(animationTime));

                    PropagateGameEvent(PropagationEventName, true, _currentCard.CardID);
                    SoundManager.PlaySFX(SoundModel.Instance.PlayerUpgradeComplete);
                }
            }
        }

        IEnumerator ActivateButtonAfterTime(float time)
        {
            // Real time is used, so the delay is not stretched or frozen by the game's time scale.
            yield return new WaitForSecondsRealtime(time);
            if (_enoughCards)
            {
                Upgradebutton.interactable = true;
            }

        }

        /// <summary>
        /// Exposed in the inspector's context menu so the evolve window can be opened by hand. It
        /// uses the same close callback as a button click.
        /// </summary>
        [ContextMenu("OpenEvolve")]
        public void OpenEvolve()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            WindowManager.Instance.OpenWindow(WindowID.EvolveWindow, GetOpenedWindowDetail(), CardID, OnEvolvePopUpClose);
        }
    }
}
