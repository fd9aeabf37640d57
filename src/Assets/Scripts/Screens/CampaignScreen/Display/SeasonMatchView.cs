/*
 * Displays one match on a season page: its level number, star toggles from the base toggle array,
 * and a stadium background whose state it forwards. It also relays clicks on its button to a
 * single assignable callback.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Graphic;
using TMPro;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public class SeasonMatchView : ToggleImageArray, ICampaignMatchDisplay
    {
        public MatchBackgrounDisplay StadiumBkg;

        public TextMeshProUGUI LevelNumberText;
        public Button Button;

        /// <summary>
        /// Assigning OnClickEvent replaces any earlier handler instead of adding to it. The button
        /// only forwards clicks while this view is enabled.
        /// </summary>
        event System.Action ClickEvent;
        public System.Action OnClickEvent
        {
            get
            {
                return ClickEvent;
            }
            set
            {
                ClickEvent = value;
            }
        }

        public void DispatchClickEvent()
        {
            if (ClickEvent != null) ClickEvent();
        }

        private void OnEnable()
        {
            if (Button != null)
                Button.onClick.AddListener(DispatchClickEvent);
        }

        private void OnDisable()
        {
            if (Button != null)
                Button.onClick.RemoveListener(DispatchClickEvent);
        }

        /// <summary>
        /// Per-star form: toggle i takes stars[i]. Toggles past the end of the list keep their
        /// current state, extra entries are ignored, and the background is left unchanged.
        /// </summary>
        public void SetStars(List<bool> stars)
        {
            if (ToggleDisplays != null && stars != null)
            {
                var numStars = stars.Count;
                for (int i = 0; i < ToggleDisplays.Length; i++)
                {
                    ToggleImage toggle = ToggleDisplays[i];
                    if (i < numStars) toggle.SetState(stars[i]);
                }
            }
        }

        /// <summary>
        /// Count form: the first toggles up to the count turn on and the rest turn off, so 2 of 3
        /// gives on, on, off. The count also selects the background sprite.
        /// </summary>
        public void SetStars(int stars)
        {
            if (ToggleDisplays != null)
            {
                for (int i = 0; i < ToggleDisplays.Length; i++)
                {
                    ToggleDisplays[i].SetState(i < stars);
                }
            }
            if(StadiumBkg != null)
                StadiumBkg.Stars = stars;
        }

        public void SetButtonEnabled(bool state)
        {
            if (Button != null)
                Button.enabled = state;
        }

        /// <summary>
        /// The level number is hidden while locked. It is only touched when StadiumBkg is set, and
        /// in that case LevelNumberText must be assigned too.
        /// </summary>
        public void SetLockedState(bool locked)
        {
            if (StadiumBkg != null)
            {
                StadiumBkg.IsLocked = locked;
                LevelNumberText.gameObject.SetActive(!locked);
            }
        }

        public void SetLatestState(bool latest)
        {
            if (StadiumBkg != null)
                StadiumBkg.IsLatest = latest;
        }

        public void SetLevelNumber(int levelNumber)
        {
            if (LevelNumberText != null)
                LevelNumberText.text = levelNumber.ToString();
        }
    }
}
