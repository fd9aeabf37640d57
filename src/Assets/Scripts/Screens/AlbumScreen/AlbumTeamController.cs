/*
 * Keeps four team slots in step with the team stored in GlobalData.CampaignGlobalData. Awake must
 * run first: it builds _slots, gives each slot its class and this controller, and initializes it.
 * UpdateSlots copies one CardID per class from the campaign data into the slots. ChangeTeamCard
 * and RemoveCard go the other way: they write the campaign data and then update the slot view.
 * Every change ends in UpdateTeamStats, which sums the level stats of the cached cards in occupied
 * slots. During a swap, EnableForChange marks one slot, that slot's button calls OnSlotChosen, and
 * listeners of SignalOnTeamChanged receive the class and the card being replaced.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Screens.AlbumScreen
{
    /// <summary>
    /// The team on the album screen: one slot per class, filled from the campaign's team. A card
    /// waiting to be placed enables the slot of its class; choosing that slot dispatches
    /// SignalOnTeamChanged with the class and the card that was in the slot.
    /// </summary>
    public class AlbumTeamController : MonoBehaviour
    {
        public AlbumTeamSlot AttackerSlot;
        public AlbumTeamSlot DefenderSlot;
        public AlbumTeamSlot MidfielderSlot;
        public AlbumTeamSlot GoalkeeperSlot;

        public TextMeshProUGUI TeamAttack;
        public TextMeshProUGUI TeamHealth;

        /// <summary>
        /// Created once and exposed read-only through SignalOnTeamChanged; its arguments are the
        /// slot's class and the CardID that was in it, or CardID.Undefined when the slot was empty.
        /// </summary>
        private readonly Signal<PlayerClassTag, CardID> _signalOnTeamChanged = new Signal<PlayerClassTag, CardID>();
        private AlbumTeamSlot[] _slots;

        public Signal<PlayerClassTag, CardID> SignalOnTeamChanged
        {
            get { return _signalOnTeamChanged; }
        }

        private void Awake()
        {
            // The array order (attacker, defender, midfielder, goalkeeper) is the order every loop
            // below visits the slots; the class tags are set here, before anything reads ClassTag.
            _slots = new[] { AttackerSlot, DefenderSlot, MidfielderSlot, GoalkeeperSlot };
            AttackerSlot.ClassTag = PlayerClassTag.Attacker;
            DefenderSlot.ClassTag = PlayerClassTag.Defender;
            MidfielderSlot.ClassTag = PlayerClassTag.Midfielder;
            GoalkeeperSlot.ClassTag = PlayerClassTag.Goalkeeper;
            foreach (var slot in _slots)
            {
                slot.Controller = this;
                slot.InitializeSlot();
            }
        }

        /// <summary>
        /// Fills every slot from the team saved in the campaign data.
        /// </summary>
        public void UpdateSlots()
        {
            foreach (var slot in _slots)
            {
                // A campaign value of CardID.Undefined or CardID.NONE leaves the slot empty and
                // hides its card (see SetSlot).
                SetSlot(slot, GetTeamCardID(slot.ClassTag));
            }
            UpdateTeamStats();
        }

        /// <summary>
        /// Refreshes only the view of the team card linked to cardID and does nothing when that
        /// card isn't in the team; team totals are not recomputed here.
        /// </summary>
        public void UpdateSlot(CardID cardID)
        {
            var card = GetCardFromTeam(cardID);
            if (card != null)
            {
                card.UpdateView();
            }
        }

        /// <summary>
        /// Shows the summed attack and health of the cards in the team.
        /// </summary>
        public void UpdateTeamStats()
        {
            int attack = 0;
            int health = 0;
            foreach (var slot in _slots)
            {
                // A card counts only when its slot is occupied and Card.GetCachedCard finds it,
                // otherwise it adds nothing. Example: an attacker with 10 damage and 50 health
                // plus a goalkeeper with 4 and 80, with the other slots empty, shows 14 and 130.
                var card = slot.Occupied ? Card.GetCachedCard(slot.AttachedCard.LinkedCardID) : null;
                if (card != null)
                {
                    var stats = CardUpgradeConstants.GetLevelStats(card);
                    attack += stats.Damage;
                    health += stats.Health;
                }
            }
            // Either text may be left unassigned in the scene; the null checks skip only the
            // missing one.
            if (TeamAttack != null)
            {
                TeamAttack.text = attack.ToString();
            }
            if (TeamHealth != null)
            {
                TeamHealth.text = health.ToString();
            }
        }

        public CardController GetCardFromTeam(CardID cardID)
        {
            // Returns the first occupied slot's card linked to cardID, or null when no slot holds
            // it.
            foreach (var slot in _slots)
            {
                if (slot.Occupied && slot.AttachedCard.LinkedCardID == cardID)
                {
                    return slot.AttachedCard;
                }
            }
            return null;
        }

        /// <summary>
        /// The card in the slot of the class, or null when the slot is empty.
        /// </summary>
        public CardController GetCardFromTeam(PlayerClassTag classTag)
        {
            // A tag that GetSlot doesn't match falls through to the goalkeeper slot.
            var slot = GetSlot(classTag);
            return slot.Occupied ? slot.AttachedCard : null;
        }

        /// <summary>
        /// Offers the slot of the card's class and shows what the card would change there.
        /// </summary>
        public void EnableForChange(CardUpgradeConstants.LevelStats cardStats, PlayerClassTag classTag)
        {
            // Only the slot whose ClassTag matches is enabled; every other slot is switched off,
            // so an earlier offer for another class is cleared.
            foreach (var slot in _slots)
            {
                slot.SetForChange(slot.ClassTag == classTag);
            }

            var target = GetSlot(classTag);
            // The figures shown are differences from the card now in the slot. Example: a new card
            // with 12 damage and 40 health over one with 10 and 50 shows 2 and -10; over an empty
            // slot, or one whose card isn't cached, it shows 12 and 40.
            int attack = cardStats.Damage;
            int health = cardStats.Health;
            var current = target.Occupied ? Card.GetCachedCard(target.AttachedCard.LinkedCardID) : null;
            if (current != null)
            {
                var currentStats = CardUpgradeConstants.GetLevelStats(current);
                attack -= currentStats.Damage;
                health -= currentStats.Health;
            }
            target.ShowAdditions(true, attack, health);
        }

        public void DisableForChange()
        {
            foreach (var slot in _slots)
            {
                slot.SetForChange(false);
            }
        }

        public void HideAdditions()
        {
            // Hides the difference figures on every slot; whether each slot is enabled for change
            // is left as it was.
            foreach (var slot in _slots)
            {
                slot.ShowAdditions(false);
            }
        }

        /// <summary>
        /// Takes the card out of the team. The caller unlinks the slot's card afterwards.
        /// </summary>
        public void RemoveCard(CardID cardID)
        {
            // Every slot is checked, so each slot linked to cardID is cleared. The campaign entry
            // becomes CardID.Undefined and the card object is hidden, and the totals are then
            // summed again without it.
            foreach (var slot in _slots)
            {
                if (slot.Occupied && slot.AttachedCard.LinkedCardID == cardID)
                {
                    SetTeamCardID(slot.ClassTag, CardID.Undefined);
                    slot.Occupied = false;
                    slot.AttachedCard.gameObject.SetActive(false);
                }
            }
            UpdateTeamStats();
        }

        public void ChangeTeamCard(PlayerClassTag classTag, CardID cardID)
        {
            // Order matters: change mode is switched off on all slots first, then the campaign
            // data is written, then the slot view is rebuilt from the same cardID and the totals
            // are summed. Passing CardID.Undefined or CardID.NONE empties the slot.
            DisableForChange();
            SetTeamCardID(classTag, cardID);
            SetSlot(GetSlot(classTag), cardID);
            UpdateTeamStats();
        }

        /// <summary>
        /// Called by a slot's change button.
        /// </summary>
        public void OnSlotChosen(AlbumTeamSlot slot)
        {
            // Only reports the choice; the team itself changes when ChangeTeamCard is called.
            var previousCard = slot.Occupied ? slot.AttachedCard.LinkedCardID : CardID.Undefined;
            _signalOnTeamChanged.Dispatch(slot.ClassTag, previousCard);
        }

        private void SetSlot(AlbumTeamSlot slot, CardID cardID)
        {
            // Both CardID.Undefined and CardID.NONE count as empty. An empty slot hides its card
            // object and unlinks it; an occupied one shows it and links the new card.
            slot.Occupied = cardID != CardID.Undefined && cardID != CardID.NONE;
            slot.AttachedCard.gameObject.SetActive(slot.Occupied);
            if (slot.Occupied)
            {
                slot.AttachedCard.LinkCard(cardID);
            }
            else
            {
                slot.AttachedCard.UnlinkPlayer();
            }
        }

        private AlbumTeamSlot GetSlot(PlayerClassTag classTag)
        {
            // Any tag other than the first three maps to GoalkeeperSlot.
            switch (classTag)
            {
                case PlayerClassTag.Attacker:
                    return AttackerSlot;
                case PlayerClassTag.Defender:
                    return DefenderSlot;
                case PlayerClassTag.Midfielder:
                    return MidfielderSlot;
                default:
                    return GoalkeeperSlot;
            }
        }

        /// <summary>
        /// Uses the same mapping as GetSlot and SetTeamCardID, so any tag not matched above reads
        /// GoalKeeperEnumID.
        /// </summary>
        private static CardID GetTeamCardID(PlayerClassTag classTag)
        {
            var team = GlobalData.CampaignGlobalData;
            switch (classTag)
            {
                case PlayerClassTag.Attacker:
                    return team.AttackerEnumID;
                case PlayerClassTag.Defender:
                    return team.DefenderEnumID;
                case PlayerClassTag.Midfielder:
                    return team.MidfielderEnumID;
                default:
                    return team.GoalKeeperEnumID;
            }
        }

        /// <summary>
        /// Writes directly into the shared campaign data, so the next UpdateSlots reads the new
        /// team.
        /// </summary>
        private static void SetTeamCardID(PlayerClassTag classTag, CardID cardID)
        {
            var team = GlobalData.CampaignGlobalData;
            switch (classTag)
            {
                case PlayerClassTag.Attacker:
                    team.AttackerEnumID = cardID;
                    break;
                case PlayerClassTag.Defender:
                    team.DefenderEnumID = cardID;
                    break;
                case PlayerClassTag.Midfielder:
                    team.MidfielderEnumID = cardID;
                    break;
                default:
                    team.GoalKeeperEnumID = cardID;
                    break;
            }
        }
    }
}
