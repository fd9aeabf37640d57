/*
 * Connects the game to an external web host for purchases and achievement stats, as one shared
 * instance parented under the game object. PurchaseItem remembers the requested id, and the host's
 * JSON reply in OnItemBoughtJS is reported through OnItemPurchaseResult. Achievement progress
 * signals gather the latest integer per web id, and each achievement check flushes that batch with
 * SubmitStat. Purchases, stat submission and syncing act only after OnInternalStatus has received
 * 1.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Core;
using DorlaVia.Unlockables.Achievements;
using DorlaVia.Unlockables.Requirements;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
namespace Assets.Scripts.WebGL
{
    [System.Serializable]
    class PurchaseResponse
    {
        public Purchase[] Purchases;

        /// <summary>
        /// Wraps the incoming array text as the value of a "Purchases" field, because JsonUtility
        /// only parses an object at the top level, so [{"uid":"a","qty":1,"stock":0}] becomes
        /// {"Purchases":[...]}. Input that is null, empty or shorter than four characters, such as
        /// "[]", returns null without parsing.
        /// </summary>
        public static PurchaseResponse CreateFromJSON(string jsonString)
        {
            StringBuilder sb = new StringBuilder(200);
            sb.Append("{\"Purchases\":");
            sb.Append(jsonString);
            sb.Append('}');
            
            if (string.IsNullOrEmpty(jsonString))
                return null;
            if (jsonString.Length < 4)
                return null;
            return JsonUtility.FromJson<PurchaseResponse>(sb.ToString());
        }
    }

    [System.Serializable]
    class Purchase
    {
        public string uid;
        public int qty;
        public int stock;
    }

    public class MiniPlayManager : MonoBehaviour
    {
        private static MiniPlayManager _instance;

        private Signal<bool, string> _onItemPurchaseResult = new Signal<bool, string>();
        private bool _isInternal;
        /// <summary>
        /// Id of the latest request from PurchaseItem, compared with the uids the host sends back.
        /// </summary>
        private string _currentPurchase;

        /// <summary>
        /// Pending stat values keyed by achievement WebID, filled by progress signals and emptied
        /// on every achievement check.
        /// </summary>
        private Dictionary<string, int> _achievements = new Dictionary<string, int>();

        public Signal<bool, string> OnItemPurchaseResult {
            get {
                return _onItemPurchaseResult;
            }
        }

        public static MiniPlayManager Instance
        {
            get { return _instance; }
        }

        public bool IsInternal
        {
            get { return _isInternal; }
        }

        void Awake()
        {
            // A second instance removes only this component, not its GameObject, and the first one
            // stays the shared instance.
            if (Instance != null)
            {
                Destroy(this);
                return;
            }

            _instance = this;
            transform.SetParent(Game.Instance.transform);
        }

        void Start()
        {
            CheckIsInternal();
        }

        void OnEnable()
        {
            Game.AchievementsMgr.OnAchievementUnlockedSignal.AddListener(OnAchievementUnlocked);
            Game.AchievementsMgr.OnAchievementProgressCheckSignal.AddListener(OnAchievementProgress);
            Game.AchievementsMgr.OnAchievementCheckedSignal.AddListener(OnAchievementChecked);
        }

        void OnDisable()
        {
            if (Game.AchievementsMgr != null)
            {
                Game.AchievementsMgr.OnAchievementUnlockedSignal.RemoveListener(OnAchievementUnlocked);
                Game.AchievementsMgr.OnAchievementProgressCheckSignal.RemoveListener(OnAchievementProgress);
                Game.AchievementsMgr.OnAchievementCheckedSignal.RemoveListener(OnAchievementChecked);
            }
        }

        void OnDestroy()
        {
            // The shared reference is cleared only when it points to this object, so a rejected
            // duplicate does not erase the live instance.
            if (_instance == this)
                _instance = null;

            _onItemPurchaseResult.RemoveListenerAll();
        }

        private static void Hello()
        {
        }

        private static void SubmitStat(string statName, int val)
        {
        }

        private static void BuyItem(string itemId)
        {
        }

        private static void GetStore()
        {
        }

        private static void CheckIsInternal()
        {
        }

        public void MessageReceive(string message)
        {
        }

        /// <summary>
        /// Returns on the first purchase whose uid equals the pending id. A list without that id,
        /// or input that CreateFromJSON rejects, yields (false, null).
        /// </summary>
        public void OnItemBoughtJS(string items)
        {
            PurchaseResponse purchaseResponse = PurchaseResponse.CreateFromJSON(items);
            if (purchaseResponse != null && purchaseResponse.Purchases != null)
            {
                for (int i = 0; i < purchaseResponse.Purchases.Length; i++)
                {
                    Purchase purchase = purchaseResponse.Purchases[i];
                    if (purchase.uid == _currentPurchase)
                    {
                        OnItemPurchaseResult.Dispatch(true, purchase.uid);
                        return;
                    }
                }

                OnItemPurchaseResult.Dispatch(false, null);
            }
            else
            {
                OnItemPurchaseResult.Dispatch(false, null);
            }
        }

        public void OnInternalStatus(int state)
        {
            // Only 1 switches the flag on. Any other value leaves it unchanged, so it is never
            // reset to false here.
            if (state == 1)
            {
                _isInternal = true;   
            }
        }

        public void PurchaseItem(string itemId)
        {
            if (!_isInternal)
                return;

            // Stored before the request so OnItemBoughtJS can recognise the reply for this item.
            _currentPurchase = itemId;
            BuyItem(itemId);
        }

        public void OnGetStore(string result)
        {
        }

        public void SyncAllAchievements()
        {
            if (!_isInternal)
                return;

            List<IAchievement> unlockedAchievements = Game.AchievementsMgr.UnlockedAchievements;
            for (int i = 0; i < unlockedAchievements.Count; i++)
            {
                OnAchievementUnlocked(unlockedAchievements[i]);
            }
        }

        private void OnAchievementUnlocked(IAchievement achievement)
        {
        }

        private void OnAchievementProgress(IAchievement achievement)
        {
            // Only the first requirement is read, and -1 means it holds no integer value, so
            // nothing is recorded.
            int intValue = GetIntValueFromRequirement(achievement.Requirements[0]);
            if (intValue == -1)
                return;

            // Overwriting keeps only the newest value per WebID, so several progress signals
            // before one check submit a single stat.
            if (_achievements.ContainsKey(achievement.WebID))
            {
                _achievements[achievement.WebID] = intValue;
            }
            else
            {
                _achievements.Add(achievement.WebID, intValue);
            }
        }

        private void OnAchievementChecked(AchievementGroup group)
        {
            if (!_isInternal)
            {
                // Outside internal mode the batch is thrown away, so values do not pile up for a
                // later submit.
                _achievements.Clear();
                return;
            }

            foreach (var achievement in _achievements)
            {
                SubmitStat(achievement.Key, achievement.Value);
            }

            _achievements.Clear();
        }

        /// <summary>
        /// A requirement whose SourceValue really is -1 is skipped the same way as one that is not
        /// an integer requirement.
        /// </summary>
        private int GetIntValueFromRequirement(ARequirement requirement)
        {
            if (requirement is AIntRequirement)
                return ((AIntRequirement) requirement).SourceValue;

            return -1;
        }
    }
}
