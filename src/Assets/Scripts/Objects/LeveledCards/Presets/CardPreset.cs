/*
 * Component holding a card ID, a level and a stats snapshot. Assigning the ID, through the
 * property or SetCardID, replaces the stats with the card's current base stats and then raises
 * OnStatChange. The level is stored without either step. Start reapplies the serialized ID so
 * stats and listeners are refreshed once the object starts.
 */
using Assets.Scripts.Objects.LeveledCards.Stats;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    [System.Serializable]
    public class CardPreset : MonoBehaviour, IPlayerStatsHolder
    {
        public delegate void OnStatChangeAction();

        [SerializeField]
        private CardID _ID;

        [SerializeField]
        private int _level;

        [SerializeField]
        private PlayerStats _playerStats;

        public CardID ID
        {
            get
            {
                return _ID;
            }
            set
            {
                SetCardID(value);
            }
        }

        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                SetLevel(value);
            }
        }

        public PlayerStats PlayerStats
        {
            get { return _playerStats; }
        }

        public event OnStatChangeAction OnStatChange;

        public void SetCardID(CardID newCardID)
        {
            _ID = newCardID;

            _playerStats = PlayerStats.GetWithCurrentBaseStats(newCardID);

            if (OnStatChange != null)
            {
                OnStatChange();
            }
        }

        /// <summary>
        /// Only stores the value; stats are not recomputed and OnStatChange is not raised.
        /// </summary>
        public void SetLevel(int level)
        {
            _level = level;
        }


        // Use this for initialization
        private void Start()
        {
            // Rebuilds the serialized stats snapshot from current base stats and notifies
            // subscribers that registered before Start.
            SetCardID(ID);
        }
    }
}
