/*
 * Keeps one team slot of a level screen. The slot holds an attached card view. It can fill that
 * view from a card ID and level or from existing match stats, empty it, move its card to another
 * slot, or be locked to show a level instead. The ID overload builds a MatchStatsCard against the
 * opposing team controller and hands it to the stats overload, which does the linking. Passing
 * CardID.Undefined is the one path that empties a slot, and a locked slot ends up empty whenever
 * it is filled.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelTeamSlot : Graphic.Team.TeamSlot
    {
        public int SlotIndex;
        public bool Locked = false;
        public TextMeshProUGUI LevelText;
        public GameObject lockObject;
        public LevelTeamController controller;

        System.Action<int> _cardEvent;

        public GameObject DestroyAnim;

        public override void InitializeSlot()
        {
        }

        public void Lock(bool lockSlot)
        {
            if (lockObject)
                lockObject.SetActive(lockSlot);
            Locked = lockSlot;
        }

        /// <summary>
        /// Moves only from an occupied slot into an empty, unlocked one; in any other case nothing
        /// happens and no card is swapped.
        /// </summary>
        public void MoveCardTo(LevelTeamSlot slot)
        {
            if (AttachedCard.LinkedCardID != CardID.Undefined && slot.AttachedCard.LinkedCardID == CardID.Undefined && !slot.Locked)
            {
                slot.SetSlot(AttachedCard.MatchCard);
                // By now the target has pointed the stats' Controller at its own card, so emptying
                // this slot leaves that link in place and drops only this slot's reference.
                SetSlot(CardID.Undefined, 0);
            }
        }

        public void AnimDestroy()
        {
            if (DestroyAnim)
            {
                DestroyAnim.transform.position = AttachedCard.transform.position;
                DestroyAnim.SetActive(true);
                // The string must match DeactivateAnimDestroy; Invoke runs on scaled time, so the
                // 0.7 seconds stretch or shrink with Time.timeScale.
                Invoke("DeactivateAnimDestroy", 0.7f);
            }
        }

        void DeactivateAnimDestroy()
        {
            DestroyAnim.SetActive(false);
        }

        public void SetSlot(MatchStatsCard statsCard, System.Action<int> cardEvent = null)
        {
            // A locked slot refuses any card and is emptied instead.
            if (Locked)
            {
                SetSlot(CardID.Undefined, 0);
                return;
            }
            AttachedCard.gameObject.SetActive(true);
            AttachedCard.LinkCard(statsCard.card);
            AttachedCard.MatchCard = statsCard;
            // The cast yields null when the attached view is not a MatchCardController, leaving
            // the stats without a controller.
            statsCard.Controller = AttachedCard as MatchCardController;
            AttachedCard.DeSelectCard();
            var matchCardController = AttachedCard.GetComponent<MatchCardController>();
            if (matchCardController != null)
            {
                matchCardController.owner = this;

                // The callback is hooked only during a match: cards in the stack report being
                // selected, others report being killed.
                if (cardEvent != null && matchCardController.InMatch)
                {
                    if (matchCardController.InStack)
                        matchCardController.SignalOnCardSelected.AddListener(cardEvent);
                    else
                        matchCardController.SignalOnCardKilled.AddListener(cardEvent);
                }

                matchCardController.transform.localPosition = Vector3.zero;
            }
            Occupied = true;
            AttachedCard.UpdateView();
        }

        public void SetSlot(CardID cardID, int level, System.Action<int> cardEvent = null, bool ignoreAbility = false)
        {
            if (cardID == CardID.Undefined)
            {
                if (AttachedCard.MatchCard != null)
                {
                    // The back-link is cleared only while it still points at this slot's card, so
                    // a card already moved to another slot keeps its link.
                    if (AttachedCard == AttachedCard.MatchCard.Controller)
                        AttachedCard.MatchCard.Controller = null;
                    AttachedCard.MatchCard = null;
                }
                AttachedCard.UnlinkPlayer();
                AttachedCard.gameObject.SetActive(false);
                Occupied = false;
                AttachedCard.UpdateView();
                return;
            }
            // The opponent is whichever of the manager's two players is not this slot's
            // controller.
            LevelTeamController enemy = controller.Manager.player1 != controller ? controller.Manager.player1 : controller.Manager.player2;
            MatchStatsCard card = new MatchStatsCard(cardID, level, controller, enemy, ignoreAbility);

            SetSlot(card, cardEvent);
        }

        public void SetLocked(int level)
        {
            if (LevelText)
                LevelText.text = level.ToString();
            Lock(true);
        }
    }
}
