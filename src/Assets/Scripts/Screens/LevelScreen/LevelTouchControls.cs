/*
 * Lays out the on-screen left, right, jump, kick and ability buttons from the preset that matches
 * the app's control type, applying it on enable and again whenever that type changes while
 * enabled.
 */
using Assets.Scripts.Core;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Screens.LevelScreen.Controls;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelTouchControls : MonoBehaviour
    {
        public PlayerController PlayerController;
        public PointerDownListener LeftButton;
        public PointerDownListener RightButton;
        public PointerDownListener JumpButton;
        public PointerDownListener KickButton;
        public PointerDownListener AbilityButton;

        public ControlsPreset[] Presets;

        private void OnEnable()
        {
            SetPreset(ApplicationData.ControlType);
            ApplicationData.SignalOnControlTypeChange.AddListener(SetPreset);
        }

        private void OnDisable()
        {
            // Unsubscribing here keeps a disabled object from being laid out again on later
            // control type changes.
            ApplicationData.SignalOnControlTypeChange.RemoveListener(SetPreset);
        }

        public void SetPreset(string chosenPreset)
        {
            foreach (var preset in Presets)
            {
                // The first preset with a matching ID wins; if none matches, the buttons keep
                // their current layout.
                if (preset.ID == chosenPreset)
                {
                    preset.LoadControls(LeftButton.GetComponent<RectTransform>(), RightButton.GetComponent<RectTransform>(),
                        JumpButton.GetComponent<RectTransform>(), KickButton.GetComponent<RectTransform>(), AbilityButton.GetComponent<RectTransform>());
                    break;
                }
            }
        }
    }
}
