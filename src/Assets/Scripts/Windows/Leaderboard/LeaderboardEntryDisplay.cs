/*
 * Fills one leaderboard row, either from a PlayFab leaderboard entry or from raw values, showing
 * rank, name, stat, a country flag or code, an optional background colour and position sprite, a
 * rank-change badge and tournament crowns taken from profile tags. The entry overload works out
 * the country, name and tags and passes a 1-based position to the raw-value overload, which does
 * all the UI work. That overload also stores the ID, name and country that a click later sends to
 * the player information window. The click listener is added in OnEnable and removed in OnDisable.
 */
using Assets.Scripts.Playfab;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;
using UnityEngine.UI;
using Assets.ExternalAssets.DorlaVia.View.Window;

namespace Assets.Scripts.Windows.Leaderboard
{
    public class LeaderboardEntryDisplay : MonoBehaviour
    {
        public Image PositionBg;
        public TextMeshProUGUI PositionNumber;
        public TextMeshProUGUI NameText;
        public Image Background;
        public TextMeshProUGUI CrownsNumber;
        public Image CrownsImage;
        public Image Country;
        public TextMeshProUGUI CountryText;
        public Button ClickButton;
        public ValueDisplay UpdateUp;
        public ValueDisplay UpdateDown;

        public GameObject CrownsDaily;
        public GameObject CrownsWeekly;
        public GameObject CrownsMonthly;

        private string _playerName;
        private string _playfabID;
        private string _playerCountry;

        /// <summary>
        /// A null entry leaves the row as it was. The entry's Position is shifted by one, so a
        /// Position of 0 is shown as rank 1.
        /// </summary>
        public void Initialize(PlayerLeaderboardEntry entry, Color? backgroundColor = null, Sprite positionBg = null, int overridePosition = 0)
        {
            if (entry == null)
                return;

            string country = string.Empty;
            string playerName;

            // With no profile, the display name stands in for the country as well, and both
            // rank-change badges are hidden.
            if (entry.Profile == null)
            {
                if (UpdateUp)
                    UpdateUp.gameObject.SetActive(false);
                if (UpdateDown)
                    UpdateDown.gameObject.SetActive(false);

                // This removal lasts only until the row is enabled again, because OnEnable adds
                // the listener back.
                ClickButton.onClick.RemoveListener(OnClicked);
                country = entry.DisplayName;
                playerName = entry.DisplayName;
            }
            else
            {
                // The first location's country code, converted to a string, becomes the key for
                // the flag lookup.
                country = entry.Profile.Locations[0].CountryCode.Value.ToString();
                playerName = entry.DisplayName;
            }

            List<TagModel> tags = null;
            if (entry.Profile != null)
                tags = entry.Profile.Tags;

            Initialize(entry.Position + 1, playerName, entry.StatValue, entry.PlayFabId, country, backgroundColor, positionBg, overridePosition, tags);
        }

        public void Initialize(int position, string playerName, int statValue, string playfabID, string country,
            Color? backgroundColor = null, Sprite positionBg = null, int overridePosition = 0, List<TagModel> PlayerTags = null)
        {
            // A position of 0 or less, or a stat of -1, is shown as "---".
            PositionNumber.text = position > 0 ? position.ToString() : "---";
            NameText.text = playerName;
            CrownsNumber.text = statValue != -1 ? statValue.ToString() : "---";

            if (Country != null)
            {
                // For example, the country "US" loads the sprite "Flags/Flag_US". When no such
                // sprite exists, the country string is written as text instead.
                var countryImage = Resources.Load<Sprite>("Flags/Flag_" + country);
                if (countryImage != null)
                    Country.sprite = countryImage;
                else
                    CountryText.text = country;
            }

            _playfabID = playfabID;
            _playerName = playerName;
            _playerCountry = country;

            // Without a colour the background is left untouched, so a reused row keeps its earlier
            // colour.
            if (backgroundColor != null)
                Background.color = backgroundColor.Value;

            if (PositionBg)
            {
                if (positionBg != null)
                {
                    PositionBg.gameObject.SetActive(true);
                    PositionBg.sprite = positionBg;
                }
                else
                {
                    PositionBg.gameObject.SetActive(false);
                }
            }

            // Both badges are hidden first so that at most one is shown afterwards.
            if (UpdateUp != null)
                UpdateUp.gameObject.SetActive(false);
            if (UpdateDown != null)
                UpdateDown.gameObject.SetActive(false);

            // A positive value shows the down badge with that amount, and a negative value shows
            // the up badge with its absolute value. For example, -3 shows UpdateUp with 3, and 0
            // shows neither badge.
            if (overridePosition != 0)
            {
                if (overridePosition > 0)
                {
                    if (UpdateDown != null)
                    {
                        UpdateDown.UpdateAmountText(overridePosition);
                        UpdateDown.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (UpdateUp != null)
                    {
                        UpdateUp.UpdateAmountText(Mathf.Abs(overridePosition));
                        UpdateUp.gameObject.SetActive(true);
                    }
                }
            }

            // The crowns are hidden first too, so a reused row never keeps an earlier player's.
            if (CrownsDaily != null)
                CrownsDaily.SetActive(false);
            if (CrownsWeekly != null)
                CrownsWeekly.SetActive(false);
            if (CrownsMonthly != null)
                CrownsMonthly.SetActive(false);

            if (PlayerTags != null && PlayerTags.Count > 0)
            {
                // Each matching tag lights its own crown, so one player can show several crowns at
                // once.
                foreach(var tag in PlayerTags)
                {
                    // Only the last dot-separated part of the tag is compared, so
                    // "x.y.TournamentWinnerDaily" matches Daily.
                    var tagInfo = tag.TagValue.Split('.');
                    var tagName = tagInfo[tagInfo.Length - 1];
                    if(tagName == "TournamentWinnerDaily" && CrownsDaily != null)
                    {
                        CrownsDaily.SetActive(true);
                    }
                    else if (tagName == "TournamentWinnerWeekly" && CrownsWeekly != null)
                    {
                        CrownsWeekly.SetActive(true);
                    }
                    else if (tagName == "TournamentWinnerMonthly" && CrownsMonthly != null)
                    {
                        CrownsMonthly.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Pairing AddListener here with RemoveListener in OnDisable keeps a single listener on the
        /// button across repeated enable and disable cycles.
        /// </summary>
        private void OnEnable()
        {
            if (ClickButton != null)
                ClickButton.onClick.AddListener(OnClicked);
        }

        private void OnDisable()
        {
            if (ClickButton != null)
                ClickButton.onClick.RemoveListener(OnClicked);
        }

        private void OnClicked()
        {
            // The values come from the last Initialize call, so a click before any Initialize
            // sends nulls.
            var info = new Dictionary<string, string>()
            {
                {"ID", _playfabID},
                {"Name", _playerName },
                {"Country", _playerCountry }
            };

            // The dictionary is passed as the window's data under the keys "ID", "Name" and
            // "Country".
            Singleton<WindowManager>.Instance.OpenWindow(WindowID.PlayerInformation, null, info);
        }

        /// <summary>
        /// A null icon hides the crowns image, and any other icon shows it.
        /// </summary>
        public void SetIcon(Sprite icon)
        {
            if (CrownsImage == null)
                return;

            CrownsImage.gameObject.SetActive(icon != null);
            CrownsImage.sprite = icon;
        }
    }
}
