/*
 * Runs a coin savings bank that fills as the player spends coins. Currency's coin-change signal
 * reaches OnCoinsChanged; each spend becomes a deposit that IncomeMultiplier scales down as the
 * balance rises, and AddCoinsExact limits it by the tier's MaxAdd and Capacity. The balance is
 * kept in CampaignGlobalData.PiggyBankBalance, and limits come from the tier definition picked by
 * TierIDs[CurrentTier]. Reaching capacity dispatches the full signal and logs a fill event. A
 * purchase creates a PiggyBankClaimer, and Claim resets the balance. A spend also shows a
 * PiggyBankButton on the top window, and a suppression count can block both the deposit and the
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Objects
{
    public class PiggyBankManager : Singleton<PiggyBankManager>
    {
        /// <summary>
        /// CurrentTier indexes this list to get the key looked up in TierDefinitions; a tier
        /// definition is found only when both are set.
        /// </summary>
        public List<string> TierIDs;

        public Dictionary<string, PiggyBankTierDefinition> TierDefinitions;

        /// <summary>
        /// Compared with the claimer's DataVersion in ResetToInitialValue to decide whether a claim
        /// resets the balance.
        /// </summary>
        public uint DataVersion;

        /// <summary>
        /// The fill event is logged only when this has a value; it gives the hours elapsed since
        /// this time.
        /// </summary>
        public DateTime? CreationTime;
        private int _currentTier = 0;

        public int CurrentTier
        {
            get { return _currentTier; }
            set
            {
                // Compared before storing, so setting the same tier again dispatches nothing and
                // skips the capacity check.
                var tierChanged = value != _currentTier;
                _currentTier = value;
                if (tierChanged)
                {
                    // Runs after _currentTier is stored, so listeners read the new tier, but
                    // before the balance is cut below.
                    SignalOnPiggyBankTierChanged.Dispatch(value);
                    var def = CurrentTierDefinition;
                    // A move to a tier with a smaller capacity cuts the balance down. A larger
                    // capacity, or no definition for the tier, leaves it unchanged.
                    if (def != null && Balance > def.Capacity)
                    {
                        Balance = def.Capacity;
                    }
                }
            }
        }

        public PiggyBankTierDefinition CurrentTierDefinition
        {
            get
            {
                // Returns null when either collection is missing or the tier's ID has no
                // definition; the accessors below then use fixed fallbacks.
                if (TierDefinitions == null || TierIDs == null) return null;

                var currentTierID = CurrentTierID;
                return TierDefinitions.ContainsKey(currentTierID) ? TierDefinitions[currentTierID] : null;
            }
        }

        public string CurrentTierID
        {
            // CurrentTier must be a valid index into TierIDs; it is not range-checked here.
            get { return TierIDs == null ? null : TierIDs[CurrentTier]; }
        }

        public GameObject PiggyBankButtonPrefab;
        /// <summary>
        /// Windows listed here are passed over when DisplayPiggyBankButton picks the top window.
        /// </summary>
        [SerializeField] private WindowID[] _ignoreWindows;
        [SerializeField] private WindowID[] _doNotShowPiggyBankInWindows;
        [SerializeField] [Tooltip("Initial rate at which the piggy bank gets coins (percentage of coins received from matches, shop, ...)")]
        private float _maxIncomeMultiplier = 2;
        [SerializeField] [Tooltip("Eventual rate at which the piggy bank gets coins (percentage of coins received from matches, shop, ...)")]
        private float _minIncomeMultiplier = 1;
        /// <summary>
        /// Fraction of Capacity at which deposits reach _minIncomeMultiplier; with 0.8 and capacity
        /// 20000, any balance of 16000 or more earns at the minimum rate.
        /// </summary>
        [SerializeField][Range(0f, 1f)]
        private float _ratioLowestBalanceWithMinIncome = 0.8f;

        #region SimpleAccessors
        /// <summary>
        /// Without a tier definition the accessors fall back to 1000 initial deposit, 20000
        /// capacity and 2000 per deposit.
        /// </summary>
        public int InitialDeposit
        {
            get
            {
                var def = CurrentTierDefinition;
                return def == null ? 1000 : def.InitialDeposit;
            }
        }
        public int Capacity
        {
            get
            {
                var def = CurrentTierDefinition;
                return def == null ? 20000 : def.Capacity;
            }
        }
        public int MaxAdd
        {
            get
            {
                var def = CurrentTierDefinition;
                return def == null ? 2000 : def.MaxAdd;
            }
        }
        public bool IsFull { get { return Balance >= Capacity; } }

        /// <summary>
        /// Tier 0 gives one free use; every other tier gives none.
        /// </summary>
        public int FreeUsesRemaining { get { return CurrentTier == 0 ? 1 : 0; } }

        /// <summary>
        /// The setter writes to CampaignGlobalData only when the value actually differs.
        /// </summary>
        public int Balance { get { return CampaignGlobalData.PiggyBankBalance; }
            set { if (value != CampaignGlobalData.PiggyBankBalance)
                    CampaignGlobalData.PiggyBankBalance = value; }
        }
        #endregion

        private int _suppressed;
        /// <summary>
        /// Works as a nesting count: each true adds one and each false removes one. Deposits and
        /// the button stay blocked until every true has been matched by a false.
        /// </summary>
        public bool IsSuppressedSemaphore
        {
            get { return _suppressed>0; }
            set
            {
                if (value)
                {
                    _suppressed++;
                }
                else
                {
                    if(_suppressed<=0)
                        Debug.LogError("PiggyBank: Setting PiggyBank to not suppressed without first setting it to suppressed.");
                    _suppressed--;
                }
            }
        }

        private float IncomeMultiplier
        {
            get
            {
                
                // Mathf.Lerp clamps the ratio to 0..1. With defaults, capacity 20000 and balance
                // 8000, the ratio is 8000/16000 = 0.5 and the multiplier is 1.5; an empty bank
                // gets 2.
                var ratioOfCapacity = Balance / (_ratioLowestBalanceWithMinIncome*Capacity);
                return Mathf.Lerp(_maxIncomeMultiplier, _minIncomeMultiplier, ratioOfCapacity);
            }
        }
        /// <summary>
        /// The full signal carries IsFull, the balance signal carries the new and old balance, and
        /// the tier signal carries the new tier index.
        /// </summary>
        private readonly Signal<bool> _signalOnPiggyBankFull = new Signal<bool>();
        public Signal<bool> SignalOnPiggyBankFull { get { return _signalOnPiggyBankFull; } }
        private readonly Signal<int, int> _signalOnPiggyBankBalanceChanged = new Signal<int, int>();
        public Signal<int, int> SignalOnPiggyBankBalanceChanged { get { return _signalOnPiggyBankBalanceChanged; } }
        private readonly Signal<int> _signalOnPiggyBankTierChanged = new Signal<int>();
        public Signal<int> SignalOnPiggyBankTierChanged { get { return _signalOnPiggyBankTierChanged; } }

        private void OnEnable()
        {
            // Brings a stored balance back within the current tier's capacity before coin changes
            // start arriving.
            if (Balance > Capacity)
                Balance = Capacity;
            Currency.Instance.SignalOnCoinsChange.AddListener(OnCoinsChanged);
        }

        private void OnDisable()
        {
            if (Currency.Instance != null)
                Currency.Instance.SignalOnCoinsChange.RemoveListener(OnCoinsChanged);
        }

        public void AddCoinsLimited(int amount, bool shouldCommitImmediately = true)
        {
            // Example: 300 coins at multiplier 1.5 rounds to 450, which AddCoinsExact then limits
            // by MaxAdd and Capacity.
            AddCoinsExact(Mathf.RoundToInt(IncomeMultiplier * amount));
        }
        public void AddCoinsExact(int amount, bool shouldCommitImmediately = true)
        {
            // Negative amounts are dropped. A zero amount still goes on and dispatches a balance
            // change with equal values.
            if (amount < 0) return;
            amount = Mathf.Min(amount, MaxAdd);
            var filled = false;

            var oldBalance = Balance;
            // Example: capacity 20000, balance 19500, amount 1500 gives 21000, which is clamped to
            // 20000 and counts as filled.
            var balance = Balance + amount;
            // Only a deposit that reaches capacity from below counts as filling, so a bank that is
            // already full sends no full signal and logs no fill event again.
            if (balance >= Capacity)
            {
                balance = Capacity;
                filled = oldBalance < Capacity;
            }
            Balance = balance;
            // Dispatched for every accepted deposit, even when the balance was already at capacity
            // and does not move.
            _signalOnPiggyBankBalanceChanged.Dispatch(balance, oldBalance);
            if (filled)
            {
                _signalOnPiggyBankFull.Dispatch(IsFull);

                if (CreationTime.HasValue)
                {
                    var timeSinceCreation = (DateTime.UtcNow - CreationTime.Value).TotalHours;
                    // Rounds the hours to two decimals, so 1.234 becomes 1.23.
                    var timeSinceCreationRounded = Mathf.Round(Convert.ToSingle(timeSinceCreation*100))/100f;
                    FirebaseManager.LogPiggyBankFilled(CurrentTierID, timeSinceCreationRounded);
                }
            }
        }

        /// <summary>
        /// The video deposit bypasses IncomeMultiplier but is still limited by MaxAdd and Capacity.
        /// </summary>
        public void FeedWithVideo()
        {
            FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.PiggyFeed);
            AddCoinsExact(FeedAmount);
            Singleton<PlayfabManager>.Instance.PigVideoCompleted();
        }

        public int FeedAmount = 100;

        /// <summary>
        /// The open event and the claimer both take the balance as it stands before any reset;
        /// Claim performs the reset later.
        /// </summary>
        public void OnPurchaseComplete(Product product)
        {
            FirebaseManager.LogPiggyBankOpen(Instance.Balance, false, Instance.CurrentTierID);
            _claimer = new PiggyBankClaimer(product, Balance);
            _claimer.Validate();
        }
        private PiggyBankClaimer _claimer;

        public void Claim()
        {
            ResetToInitialValue();
        }

        private void ResetToInitialValue()
        {
            // Resets unless a claimer exists whose DataVersion is lower than the manager's; with
            // no purchase yet, Claim always resets.
            if (_claimer == null || DataVersion <= _claimer.DataVersion)
            {
                Balance = InitialDeposit;
            }
            // Sent on every Claim, whether or not the balance was reset.
            SignalOnPiggyBankFull.Dispatch(false);
        }


        /// <summary>
        /// Only spending, a negative difference, feeds the bank, and only while not suppressed. A
        /// change of -300 deposits AddCoinsLimited(300).
        /// </summary>
        private void OnCoinsChanged(long balance, long difference, Vector3 pos)
        {
            if (difference < 0 && !IsSuppressedSemaphore)
            {
                DisplayPiggyBankButton();
                AddCoinsLimited(Mathf.Abs(Convert.ToInt32(difference)));
            }
        }

        private void DisplayPiggyBankButton()
        {
            // Any missing piece (window manager, top window, Content or Foreground child) ends the
            // method without showing anything.
            if (Game.WindowMgr == null) return;
            var window = Game.WindowMgr.GetTopWindow(_ignoreWindows);
            if (window == null) return;
            if (_doNotShowPiggyBankInWindows.Contains(window.WindowId)) return; // the window is black-listed in the inspector

            Transform windowCanvasTransform = window.WindowController.transform.Find("Content");
            if (windowCanvasTransform == null)
            {
                Debug.LogError("PiggyBankManager: Window " + window.WindowId + " does not contain a child named 'Content'");
                return;
            }
            windowCanvasTransform = windowCanvasTransform.transform.Find("Foreground");
            if (windowCanvasTransform == null)
            {
                Debug.LogError("PiggyBankManager: Window " + window.WindowId + " does not contain a child named 'Foreground'");
                return;
            }
            // An existing button under Foreground is reused and only reactivated, so repeated
            // spends never stack buttons.
            PiggyBankButton piggyBankButton = windowCanvasTransform.GetComponentInChildren<PiggyBankButton>();
            if (piggyBankButton != null)
            {
                if (!piggyBankButton.gameObject.activeSelf)
                    piggyBankButton.gameObject.SetActive(true);
                return;
            }

            // worldPositionStays false keeps the prefab's local layout under the Foreground
            // transform.
            var buttonGO = Instantiate(PiggyBankButtonPrefab, windowCanvasTransform, false);
            piggyBankButton = buttonGO.GetComponentInChildren<PiggyBankButton>();
            if (piggyBankButton == null)
            {
                throw new Exception("PiggyBankManager: PiggyBankButtonPrefab does not contain a PiggyBankButton component!");
            }
            // Only a newly created button gets ParentWindow assigned; a reused one keeps its
            // earlier value.
            piggyBankButton.ParentWindow = window;
        }
    }
    /// <summary>
    /// Per-tier limits that the manager reads through CurrentTierDefinition.
    /// </summary>
    public class PiggyBankTierDefinition
    {
        public int Capacity;
        public int MaxAdd;
        public int InitialDeposit;
        public int daysUntilLowerTier;
        public string ProductID;
    }
}
