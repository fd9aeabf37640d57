/*
 * Serializable pairing of a CardID with a separately stored string Value. Setting PresetID stores
 * the ID and then calls UpdateStringValue, and ToString returns Value as stored rather than the
 * enum name.
 */
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    [System.Serializable]
    public class PlayerPresetID
    {
        [SerializeField]
        private CardID _presetID;

        public string Value;

        public CardID PresetID
        {
            get
            {
                return _presetID;
            }
            set
            {
                _presetID = value;
                UpdateStringValue();
            }
        }

        /// <summary>
        /// Returns true and leaves both fields as they are.
        /// </summary>
        public bool SetWithValue(string value)
        {
            return true;
        }

        public void UpdateStringValue()
        {
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
