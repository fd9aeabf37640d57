/*
 * Shows the result of a finished tournament, passed as a TournamentHistory context. It displays
 * the rank and a diamond reward, and takes the title, token icon and ribbon colour from the
 * TournamentData for that tournament type. Each type has its own serialized TournamentData set in
 * the inspector. The continue button only closes the window, and its listener is attached only
 * while the window is enabled.
 */
using System;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using DorlaVia.I2Utils;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class TournamentResultWindow : Extensions.PuppetBaseWindowController
    {
        [Header("Setup")]
        public Button ContinueButton;
        public TextMeshProUGUI PositionText;
        public CurrencyDisplay RewardDisplay;
        public Localize TournamentText;
        public Image[] Tokens;
        public Image[] Ribbons;

        [Header("Tournaments")]
        [SerializeField] private TournamentData DailyTournament = new TournamentData();
        [SerializeField] private TournamentData WeeklyTournament = new TournamentData();
        [SerializeField] private TournamentData MonthlyTournament = new TournamentData();

        /// <summary>
        /// Look of the window for one tournament type; Serializable so the three private fields can
        /// be edited in the inspector.
        /// </summary>
        [Serializable]
        private class TournamentData
        {
            public I2TermSelector Term;
            public Sprite TokenIcon;
            public Color Color;
        }

        protected internal override void PrepareToOpenWindow(object context)
        {
            // With a null context nothing is updated, and the window keeps whatever an earlier
            // open set.
            if (context != null)
            {
                var data = (PlayfabManager.TournamentHistory) context;

                // An unknown type is logged and falls back to the daily look, so the window still
                // fills in.
                TournamentData tournamentData = null;
                switch (data.type)
                {
                    case PlayfabManager.TournamentHistory.TournamentType.daily:
                        tournamentData = DailyTournament;
                        break;
                    case PlayfabManager.TournamentHistory.TournamentType.weekly:
                        tournamentData = WeeklyTournament;
                        break;
                    case PlayfabManager.TournamentHistory.TournamentType.monthly:
                        tournamentData = MonthlyTournament;
                        break;
                    default:
                        Debug.LogError("Invalid tournament type!");
                        tournamentData = DailyTournament;
                        break;
                }

                if(TournamentText != null)
                    TournamentText.Term = tournamentData.Term.Term;

                if (Tokens != null)
                {
                    // Every token image gets the same icon, and every ribbon below gets the same
                    // colour.
                    foreach (var token in Tokens)
                    {
                        token.sprite = tournamentData.TokenIcon;
                    }
                }

                if (Ribbons != null)
                {
                    foreach (var ribbon in Ribbons)
                    {
                        ribbon.color = tournamentData.Color;
                    }
                }

                if (RewardDisplay != null)
                {
                    // The reward is always shown as a diamond amount.
                    RewardDisplay.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, data.reward));
                }

                if (PositionText != null)
                {
                    // Example: a rank of 3 is shown as "#3".
                    PositionText.text = "#" + data.rank;
                }
            }
        }

        private void OnEnable()
        {
            if (ContinueButton != null)
            {
                ContinueButton.onClick.AddListener(OnContinueClick);
            }
        }

        private void OnDisable()
        {
            if (ContinueButton != null)
            {
                ContinueButton.onClick.RemoveListener(OnContinueClick);
            }
        }

        private void OnContinueClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow();
        }
    }
}
