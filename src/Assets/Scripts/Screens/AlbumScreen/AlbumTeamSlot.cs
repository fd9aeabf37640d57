using Assets.Scripts.Objects.LeveledCards.Presets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{
    /// <summary>
    /// One position of the team on the album screen. While a card waits to be placed, the slot of
    /// its class shows its change button and how the card's stats differ from the slot's card.
    /// </summary>
    public class AlbumTeamSlot : Graphic.Team.TeamSlot
    {
        public Button ChangeButton;
        public GameObject AdditionsRoot;
        public TextMeshProUGUI AttackAddition;
        public TextMeshProUGUI HealthAddition;

        [HideInInspector]
        public PlayerClassTag ClassTag;
        [HideInInspector]
        public AlbumTeamController Controller;

        /// <summary>
        /// Team cards are shown as team cards, not album cards, so they stay visible while in
        /// the team.
        /// </summary>
        public override void InitializeSlot()
        {
            AttachedCard.InTeam = true;
            AttachedCard.InAlbum = false;
            if (ChangeButton != null)
            {
                ChangeButton.onClick.AddListener(OnChangeClicked);
            }
            SetForChange(false);
        }

        public void SetForChange(bool enabled)
        {
            if (ChangeButton != null)
            {
                ChangeButton.gameObject.SetActive(enabled);
            }
            if (!enabled)
            {
                ShowAdditions(false);
            }
        }

        public void ShowAdditions(bool show, int attack = 0, int health = 0)
        {
            if (AdditionsRoot != null)
            {
                AdditionsRoot.SetActive(show);
            }
            if (show)
            {
                SetAddition(AttackAddition, attack);
                SetAddition(HealthAddition, health);
            }
        }

        private static void SetAddition(TextMeshProUGUI text, int value)
        {
            if (text != null)
            {
                text.text = value > 0 ? "+" + value : value.ToString();
            }
        }

        private void OnChangeClicked()
        {
            Controller.OnSlotChosen(this);
        }
    }
}
