/*
 * Holds one side of a card match as two rows of slots: active slots whose cards fight and stack
 * slots holding reserves. InitializeTeam fills both rows from card setups, locks the player's
 * slots by the level unlock table and subscribes to the manager's turn-control signal. The
 * remaining methods serve the match logic: target queries over the active row (neighbours, all,
 * random, weakest, nearest under taunt and stealth rules), moving reserves into play, compacting
 * rows, and the turn cycle. EndTurn compacts the active row and either refills it from the stack
 * or reports the team eliminated. UpdateActiveTeam is dispatched whenever the team's composition
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AI;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;


namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelTeamController : MonoBehaviour
    {
        /// <summary>
        /// Each active slot's SlotIndex equals its position here; stack slots follow the active
        /// ones in both the card setups and the unlock table.
        /// </summary>
        public LevelTeamSlot[] ActiveCardsSlots;
        public LevelTeamSlot[] StackCardsSlots;
        /// <summary>
        /// Copied from the player's profile in InitializeTeam and compared with the unlock table.
        /// </summary>
        public int Level;

        /// <summary>
        /// A null brain marks a human-controlled team; CardSelected and AITurn branch on it.
        /// </summary>
        public BaseCardsAI AIBrain;
        private bool _ready;


        public LevelTeamController()
        {
            
        }

        /// <summary>
        /// Setting true notifies Manager.NextTurnReady on every assignment, even if already true;
        /// Manager must be set first.
        /// </summary>
        public bool ReadyForNextTurn
        {
            get { return _ready; }
            set
            {
                _ready = value;
                if (value)
                {
                    Manager.NextTurnReady();
                }
            }
        }


        public MatchManager Manager;
        private int _activeNumActiveSlots;

        /// <summary>
        /// Manager is null for a team that was never initialized, hence the check.
        /// </summary>
        private void OnDisable()
        {
            if (Manager)
                Manager.OnShowTurnControl.RemoveListener(ShowChooseNewCard);
        }

        private bool _showedSelected = true;


        /// <summary>
        /// Dispatched after initialization, after moving cards into play and after each kill, so
        /// listeners can refresh the team display.
        /// </summary>
        private Signal _updateActiveTeam = new Signal();
        /// <summary>
        /// Occupied slots at setup time; NumLostCards subtracts the current count from it.
        /// </summary>
        public int numOfTeamCards;

        public Signal UpdateActiveTeam
        {
            get { return _updateActiveTeam; }
        }

        public void InitializeTeam(LevelCardSetup[] cards, MatchManager manager)
        {
            Manager = manager;
            // Selectors start hidden and are then driven by the manager's turn-control signal.
            Manager.OnShowTurnControl.AddListener(ShowChooseNewCard);
            ShowChooseNewCard(false);

            // Slot locking only applies to the human side (player1) and never during the tutorial.
            bool isPlayerTeam = manager.player1 == this;
            
            Level = PlayfabManager.Instance.Player.Level;
            // Active slot i reads cardUnlock[i] and stack slot i reads
            // cardUnlock[ActiveCardsSlots.Length + i], so the table needs an entry for every slot.
            int[] cardUnlock = CardUpgradeConstants.ActiveCardLevelUnlock;
            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                ActiveCardsSlots[i].controller = this;
                ActiveCardsSlots[i].SlotIndex = i;

                // A slot locks when its unlock level exceeds the player's: unlock 5 at Level 3
                // locks and shows 5, while Level 5 unlocks it.
                if (isPlayerTeam && !manager.Settings.IsTutorial &&  cardUnlock[i] > Level)
                {
                    ActiveCardsSlots[i].SetLocked(cardUnlock[i]);
                }
                else
                {
                    ActiveCardsSlots[i].Lock(false);
                }

                // Extra setups beyond the slot count are ignored and missing ones leave the slot
                // empty as Undefined. Active slots report kills to CardKilled, while stack slots
                // report clicks to CardSelected.
                if (cards.Length > i)
                {
                    ActiveCardsSlots[i].SetSlot(cards[i].CardID, cards[i].Level, CardKilled, cards[i].IgnoreAbility);
                }
                else
                {
                    ActiveCardsSlots[i].SetSlot(CardID.Undefined, 0, CardKilled, false);
                }
            }
            for (int i = 0; i < StackCardsSlots.Length; i++)
            {
                int cardIndex = ActiveCardsSlots.Length + i;
                StackCardsSlots[i].controller = this;

                if (isPlayerTeam && !manager.Settings.IsTutorial && cardUnlock[cardIndex] > Level)
                {
                    StackCardsSlots[i].SetLocked(cardUnlock[cardIndex]);
                }
                else
                {
                    StackCardsSlots[i].Lock(false);
                }
                if (cardIndex < cards.Length)
                {
                    StackCardsSlots[i].SetSlot(cards[cardIndex].CardID, cards[cardIndex].Level, CardSelected, cards[cardIndex].IgnoreAbility);
                }
                else
                {
                    StackCardsSlots[i].SetSlot(CardID.Undefined, 0, CardSelected, false);
                }
            }

            numOfTeamCards = NumActiveCards() + NumStackCards();
            
            UpdateActiveTeam.Dispatch();
        }


        /// <summary>
        /// moves stack cards left to fill empty stack slots
        /// </summary>
        public void SortStackTeam()
        {
            // moves cards left
            for (int i = 0; i < StackCardsSlots.Length; i++)
            {
                // if is slot empty
                if (StackCardsSlots[i].AttachedCard.LinkedCardID == CardID.Undefined && !StackCardsSlots[i].Locked)
                {
                    // Locked slots neither receive nor give cards. For [empty, A, empty, B], slot
                    // 0 takes A from slot 1, then slot 1 takes B from slot 3; when nothing lies to
                    // the right of an empty slot, no later slot can be filled either, so the loop
                    // ends.
                    LevelTeamSlot notEmptySlot = null;
                    // find first not empty slot
                    for (int j = i + 1; j < StackCardsSlots.Length; j++)
                    {
                        if (StackCardsSlots[j].AttachedCard.LinkedCardID != CardID.Undefined && !StackCardsSlots[j].Locked)
                        {
                            notEmptySlot = StackCardsSlots[j];
                            break;
                        }
                    }

                    // no another card to sort
                    if (notEmptySlot == null)
                        break;

                    // move card
                    notEmptySlot.MoveCardTo(StackCardsSlots[i]);
                }
            }
        }


        /// <summary>
        /// moves active cards left to fill empty active slots
        /// </summary>
        public void SortActiveTeam()
        {
            // moves cards left
            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                // if is slot empty
                if (ActiveCardsSlots[i].AttachedCard.LinkedCardID == CardID.Undefined && !ActiveCardsSlots[i].Locked)
                {
                    // Same compaction as SortStackTeam, applied to the fighting row; EndTurn runs
                    // it to close the gaps left by killed cards.
                    LevelTeamSlot notEmptySlot = null;
                    // find first not empty slot
                    for (int j = i + 1; j < ActiveCardsSlots.Length; j++)
                    {
                        if (ActiveCardsSlots[j].AttachedCard.LinkedCardID != CardID.Undefined && !ActiveCardsSlots[j].Locked)
                        {
                            notEmptySlot = ActiveCardsSlots[j];
                            break;
                        }
                    }

                    // no another card to sort
                    if (notEmptySlot == null)
                        break;

                    // move card
                    notEmptySlot.MoveCardTo(ActiveCardsSlots[i]);
                }
            }
        }

        /// <summary>
        /// Both indices must be in range and hold a card, otherwise nothing happens. The match
        /// cards are exchanged through SetSlot; the optional coroutine only animates the move.
        /// </summary>
        public void SwitchActiveCards(int indexA, int indexB, bool animated = false)
        {
            if (ActiveCardsSlots.Length > indexA && ActiveCardsSlots.Length > indexB 
                                                 && indexA > -1 && indexB > -1 && ActiveCardsSlots[indexA].AttachedCard.LinkedCardID != CardID.Undefined && ActiveCardsSlots[indexB].AttachedCard.LinkedCardID != CardID.Undefined)
            {
                MatchStatsCard statsCardA = ActiveCardsSlots[indexA].AttachedCard.MatchCard;
                MatchStatsCard statsCardB = ActiveCardsSlots[indexB].AttachedCard.MatchCard;

                ActiveCardsSlots[indexA].SetSlot(statsCardB);
                ActiveCardsSlots[indexB].SetSlot(statsCardA);

                if (animated)
                {
                    StartCoroutine(SwitchCardAnimated(ActiveCardsSlots[indexA], ActiveCardsSlots[indexB]));
                }
            }
        }

        /// <summary>
        /// Each card starts at the other slot's old position and slides back to its own position;
        /// time grows by five times the frame delta, so the slide lasts about 0.2 seconds. Turn
        /// control is hidden during the slide, which also hides the potion button and stack
        /// selectors listening to that signal.
        /// </summary>
        private IEnumerator SwitchCardAnimated(LevelTeamSlot levelTeamSlot1, LevelTeamSlot levelTeamSlot2)
        {
            Manager.OnShowTurnControl.Dispatch(false);
            CardController card1 = levelTeamSlot1.AttachedCard;
            CardController card2 = levelTeamSlot2.AttachedCard;

            Vector3 posCard1 = card1.transform.position;
            Vector3 posCard2 = card2.transform.position;

            card1.transform.position = posCard2;
            card2.transform.position = posCard1;
            
            float time = 0;
            while (time < 1)
            {
                card1.transform.position = Vector3.Lerp(posCard2, posCard1, time);
                card2.transform.position = Vector3.Lerp(posCard1, posCard2, time);
                time += Time.deltaTime * 5;

                yield return null;
            }
            card1.transform.position = posCard1;
            card2.transform.position = posCard2;
            
            Manager.OnShowTurnControl.Dispatch(true);
        }

        /// <summary>
        /// return MatchCardController of specific card
        /// used to attack specific target and when 'Ultra' is used
        /// </summary>
        /// <param name="index">index of card</param>
        /// <returns>MatchCardController of this card</returns>
        public MatchCardController GetActiveCardController(int index)
        {
            // Only the upper bound is checked, so the caller must pass a non-negative index.
            if (ActiveCardsSlots.Length > index && ActiveCardsSlots[index].Occupied)
            {
                return ActiveCardsSlots[index].AttachedCard.GetComponent<MatchCardController>();
            }

            return null;
        }

        /// <summary>
        /// return all MatchCardController affected by Splash weapon
        /// </summary>
        /// <param name="middle">card standing in middle</param>
        /// <returns>MatchCardController affected by Splash</returns>
        public MatchCardController[] GetSplashAffected(MatchCardController middle)
        {
            // Splash reaches only the slots right next to the middle card, with the right
            // neighbour listed first; a middle card in slot 0 affects just slot 1.
            int middleIndex = middle.owner.SlotIndex;
            List<MatchCardController> affected = new List<MatchCardController>();

            if (middleIndex + 1 < ActiveCardsSlots.Length)
            {
                if (ActiveCardsSlots[middleIndex + 1].Occupied)
                {
                    affected.Add(ActiveCardsSlots[middleIndex + 1].AttachedCard.GetComponent<MatchCardController>());
                }
            }
            if (middleIndex - 1 > -1)
            {
                if (ActiveCardsSlots[middleIndex - 1].Occupied)
                {
                    affected.Add(ActiveCardsSlots[middleIndex - 1].AttachedCard.GetComponent<MatchCardController>());
                }
            }

            return affected.ToArray();
        }

        /// <summary>
        /// return all MatchCardController
        /// used to affect all cards
        /// </summary>
        /// <param name="middle"> card standing in middle </param>
        /// <returns>all MatchCardController except second parametr</returns>
        public MatchCardController[] GetAllAffected(MatchCardController middle)
        {
            // A null middle returns every occupied active card.
            List<MatchCardController> affected = new List<MatchCardController>();

            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                if (ActiveCardsSlots[i].Occupied)
                {
                    MatchCardController card = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
                    if (middle == null || card != middle)
                    {
                        affected.Add(card);
                    }
                }
            }

            return affected.ToArray();
        }

        /// <summary>
        /// return one random MatchCardController in active team
        /// </summary>
        /// <param name="excepted"> MatchStatsCard to be excepted</param>
        /// <returns>MatchCardController</returns>
        public MatchCardController GetRandomMatchStatsCard(MatchStatsCard excepted = null)
        {
            // Random.Range with int arguments excludes the maximum, so each candidate is equally
            // likely; null is returned when none qualify.
            List<MatchCardController> affected = new List<MatchCardController>();

            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                if (ActiveCardsSlots[i].Occupied)
                {
                    MatchCardController card = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
                    if (card != null)
                    {
                        if (excepted == null || excepted != card.MatchCard)
                        {
                            affected.Add(card);
                        }
                    }
                }
            }

            if (affected.Count > 0)
            {
                int chosen = UnityEngine.Random.Range(0, affected.Count);
                return affected[chosen];
            }

            return null;
        }

        /// <summary>
        /// return the MatchCardController with the lowest health in active team
        /// </summary>
        /// <param name="excepted"> MatchStatsCard to be excepted</param>
        /// <returns>MatchCardController</returns>
        public MatchCardController GetWeaknessCard(MatchStatsCard excepted = null)
        {
            // Ties keep the card in the lower slot, since only a strictly lower health replaces
            // it. Expects at least one occupied active slot besides the excepted card, because the
            // result is read from the chosen card.
            CardController cardWithSmallestHealth = null;
            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                if (ActiveCardsSlots[i].Occupied && (excepted == null || excepted != ActiveCardsSlots[i].AttachedCard.MatchCard))
                {
                    if (cardWithSmallestHealth == null)
                    {
                        cardWithSmallestHealth = ActiveCardsSlots[i].AttachedCard;
                    }
                    else
                    {
                        CardController card = ActiveCardsSlots[i].AttachedCard;
                        if (card != null)
                        {
                            cardWithSmallestHealth = cardWithSmallestHealth.MatchCard.Health > card.MatchCard.Health
                                ? card
                                : cardWithSmallestHealth;
                        }
                    }
                }

                
            }
            return cardWithSmallestHealth.GetComponent<MatchCardController>();
        }

        /// <summary>
        /// return MatchCardController references to specific MatchStatsCard
        /// tampering updates MatchStatsCard
        /// </summary>
        /// <param name="matchCard"></param>
        /// <returns></returns>
        public MatchCardController GetMatchCardControllerByMatchStatsCard(MatchStatsCard matchCard)
        {
            // Returns the first active card holding the given MatchStatsCard, or null when no
            // active slot holds it.
            MatchCardController result = null;
            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                if (ActiveCardsSlots[i].Occupied && ActiveCardsSlots[i].AttachedCard != null && ActiveCardsSlots[i].AttachedCard.MatchCard == matchCard)
                {
                    result = ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Target pair from GetCardNearOccupiedController; the two differ only when a taunter
        /// intercepts, where desiredTarget is the nearest neutral card (or the taunter) and
        /// actualTarget the taunter.
        /// </summary>
        public class GetCardNearOccupiedControllerResult{
            public MatchCardController desiredTarget;
            public MatchCardController actualTarget;
        }

        /// <summary>
        /// calculate closest occupied card to this(with index)
        /// </summary>
        /// <param name="index"> index od attacker</param>
        /// <param name="attacker"> attacker</param>
        /// <returns>return closest occupied card to given card</returns>
        public LevelTeamController.GetCardNearOccupiedControllerResult GetCardNearOccupiedController(int index, MatchStatsCard attacker)
        {
            MatchCardController tauntingNear = null;
            MatchCardController neutralNear = null;
            MatchCardController stealthedNear = null;

            // Out-of-range or dead attackers log an error and yield null instead of a result.
            if (ActiveCardsSlots.Length <= index)
            {
                Debug.LogError("card index is out of acctive slots");
                return null;
            }

            if (attacker == null)
            {
                Debug.LogError("card die before attack");
                return null;
            }


            bool ignoreTaunt = attacker.IgnoreTaunt;
            bool stealthHunter = attacker.StealthHunter;
            int offset = 0;
            bool foundNeutral = false;
            // Ignoring taunt marks the taunter as found from the start, so
            // none is searched for.
            bool foundTaunting = ignoreTaunt;
            bool foundStealthed = false;
            bool allFound = foundTaunting && foundNeutral && foundStealthed;

            // Scans outward from the attacker's index with offsets 0, 1, -1, 2, -2 and so on,
            // skipping indices outside the row, until a taunter, a neutral and a stealthed card
            // have all been settled. For index 2 that means slot 2, then 3, then 1.
            while ((index - Mathf.Abs(offset) >= 0 || ActiveCardsSlots.Length >= index + Mathf.Abs(offset)) && !allFound)
            {
                int currentIndex = index + offset;
                bool inBounds = Mathf.Clamp(currentIndex, 0, ActiveCardsSlots.Length - 1) == currentIndex;
                if (inBounds)
                {
                    if (ActiveCardsSlots[currentIndex] != null && ActiveCardsSlots[currentIndex].Occupied)
                    {
                        MatchCardController currentCard = ActiveCardsSlots[currentIndex].AttachedCard
                            .GetComponent<MatchCardController>();

                        // A taunter needs positive DefensePriority and no stun. Since positive
                        // priority also falls into the non-stealthed branch below, the same card
                        // can become the neutral target too.
                        if (!foundTaunting && currentCard.MatchCard.DefensePriority > 0 && currentCard.MatchCard.Stun < 1)
                        {
                            // first taunting card
                            tauntingNear = currentCard;
                            foundTaunting = true;
                        }

                        // Negative DefensePriority marks a stealthed card. Non-hunters never
                        // target stealth when a neutral card exists, so finding a neutral card
                        // closes the stealth search for them.
                        if (currentCard.MatchCard.DefensePriority < 0)
                        {
                            // still not stealthed
                            if (!foundStealthed)
                            {
                                stealthedNear = currentCard;
                                foundStealthed = true;
                            }
                        }
                        else
                        {
                            // still not found neutral
                            if (!foundNeutral)
                            {
                                foundNeutral = true;
                                neutralNear = currentCard;

                                // if not hunter, get this card and end
                                if (!stealthHunter)
                                {
                                    foundStealthed = true;
                                }
                            }
                        }
                    }
                }

                allFound = foundTaunting && foundNeutral && foundStealthed;

                if (offset > 0)
                {
                    offset = -offset;
                }
                else
                {
                    offset = -offset;
                    offset++;
                }
            }

            // Priority: a hunter takes the nearest stealthed card, otherwise a taunter intercepts,
            // otherwise the nearest neutral card, otherwise a stealthed one. Example: a non-hunter
            // at index 0 with slot 0 stealthed, slot 1 neutral and slot 2 an unstunned taunter
            // gets desired slot 1 and actual slot 2.
            if (stealthHunter && stealthedNear != null)
            {
                // stealth hunter will prioritize attackning stealtched card if there is one
                var res = new GetCardNearOccupiedControllerResult();
                res.desiredTarget = stealthedNear;
                res.actualTarget = stealthedNear;
                return res;
            }
            else if (!ignoreTaunt && tauntingNear != null)
            {
                // try return taunted card
                var res = new GetCardNearOccupiedControllerResult();
                res.desiredTarget = neutralNear ?? tauntingNear;
                res.actualTarget = tauntingNear;
                return res;
            }
            else if (neutralNear != null)
            {
                // try return not taunted card
                var res = new GetCardNearOccupiedControllerResult();
                res.desiredTarget = neutralNear;
                res.actualTarget = neutralNear;
                return res;
            }

            // try return stealthed card
            {
                // With no occupied slot both fields are null, but a result object is still
                // returned.
                var res = new GetCardNearOccupiedControllerResult();
                res.desiredTarget = stealthedNear;
                res.actualTarget = stealthedNear;
                return res;
            }
        }

        /// <summary>
        /// Harmed means health below maximum.
        /// </summary>
        public MatchCardController[] GetAllHarmedCard()
        {
            List<MatchCardController> affected = new List<MatchCardController>();

            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                if (ActiveCardsSlots[i].Occupied)
                {
                    MatchCardController card =
                        ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
                    if (card.MatchCard.Health < card.MatchCard.MaxHealth)
                    {
                        affected.Add(card);
                    }
                }
            }

            return affected.ToArray();
        }

        public MatchCardController[] GetAllPoisonedCard()
        {
            List<MatchCardController> affected = new List<MatchCardController>();

            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                if (ActiveCardsSlots[i].Occupied)
                {
                    MatchCardController card =
                        ActiveCardsSlots[i].AttachedCard.GetComponent<MatchCardController>();
                    if (card.MatchCard.Poison > 0)
                    {
                        affected.Add(card);
                    }
                }
            }

            return affected.ToArray();
        }

        /// <summary>
        /// Moves the given stack card into the first free active slot and compacts the stack. With
        /// no free slot nothing moves, but the signal and selector refresh still run.
        /// </summary>
        public void MoveFromStackToActive(int index)
        {
            int slot = -1;
            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                if (!ActiveCardsSlots[i].Occupied)
                {
                    slot = i;
                    break;
                }
            }

            if (slot != -1)
            {
                StackCardsSlots[index].MoveCardTo(ActiveCardsSlots[slot]);
                SortStackTeam();
            }

            UpdateActiveTeam.Dispatch();

            ShowChooseNewCard(true);
        }

        public int NumActiveCards()
        {
            int count = 0;
            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                if (ActiveCardsSlots[i].Occupied)
                {
                    count++;
                }
            }

            return count;
        }

        public int NumStackCards()
        {
            int count = 0;
            for (int i = 0; i < StackCardsSlots.Length; i++)
            {
                if (StackCardsSlots[i].Occupied)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// For example, 6 cards at setup with 3 active and 1 in the stack gives 2 lost.
        /// </summary>
        public int NumLostCards()
        {
            return numOfTeamCards - (NumActiveCards() + NumStackCards());
        }

        /// <summary>
        /// Returns true whether or not a free slot was found; when the row is full the card is not
        /// placed.
        /// </summary>
        public bool AddNewCardToActive(LevelCardSetup card)
        {
            int slot = -1;
            for (int i = 0; i < ActiveCardsSlots.Length; i++)
            {
                if (!ActiveCardsSlots[i].Occupied)
                {
                    slot = i;
                    break;
                }
            }

            if (slot != -1)
            {
                ActiveCardsSlots[slot].SetSlot(card.CardID, card.Level, CardKilled, card.IgnoreAbility);
            }
            
            return true;
        }

        /// <summary>
        /// Kill callback registered on every active slot; the team is eliminated once neither row
        /// holds a card.
        /// </summary>
        public void CardKilled(int slot)
        {
            if (NumActiveCards() == 0 && NumStackCards() == 0)
            {
                Manager.TeamEliminated(this);
                DeactivateAI();
            }
            UpdateActiveTeam.Dispatch();
        }


        #region SWITCHING ON/OFF

        /// <summary>
        /// Stack click: a human team that is not yet ready and has fewer than four active cards
        /// moves the card into play; otherwise the card's upgrade window opens.
        /// </summary>
        public void CardSelected(int slot)
        {
            //if this player is not ai player and is select second while player choose new card
            if (!ReadyForNextTurn && AIBrain == null && NumActiveCards() < 4)
            {
                MoveFromStackToActive(slot);
            }
            else if (StackCardsSlots[slot] && StackCardsSlots[slot].AttachedCard != null)
            {
                StackCardsSlots[slot].AttachedCard.OpenUpgradeWindow();
            }
        }

        /// <summary>
        /// Creates a brain if none exists and plays the turn at once when the team is not ready
        /// yet.
        /// </summary>
        public void ActivateAI()
        {
            if (AIBrain == null)
                AIBrain = new BaseCardsAI();

            AIBrain.Team = this;

            if (!ReadyForNextTurn)
                AITurn();
        }

        /// <summary>
        /// Setting ReadyForNextTurn to false does not notify the manager; only true does.
        /// </summary>
        public void DeactivateAI()
        {
            AIBrain = null;
            ReadyForNextTurn = false;
        }

        /// <summary>
        /// Order matters: the active row is compacted and readiness cleared before checking for an
        /// empty row. An empty row then takes stack slot 0 or, with no reserves left, eliminates
        /// the team.
        /// </summary>
        internal void EndTurn()
        {
            SortActiveTeam();

            ReadyForNextTurn = false;

            if (NumActiveCards() <= 0)
            {
                if (NumStackCards() > 0)
                    MoveFromStackToActive(0);
                else
                {
                    Manager.TeamEliminated(this);
                    DeactivateAI();
                }
            }
        }

        internal void AITurn()
        {
            if (AIBrain != null)
            {
                AIBrain.EndTurn();
            }
            else
            {
                Debug.LogError(
                    "AI turn not have AI brain, it is player AI: " + (Manager.player1 == this));
            }
        }

        #endregion

        #region IN CARDS SELECT ANIMATION

        /// <summary>
        /// Selectors stay hidden once four cards are active, the same limit CardSelected uses, and
        /// always hidden on empty stack slots. Every stack slot must still have an attached card,
        /// since its View is read either way.
        /// </summary>
        private void ShowChooseNewCard(bool show)
        {
            if (show && NumActiveCards() == 4)
            {
                show = false;
            }

            for (int i = 0; i < StackCardsSlots.Length; i++)
            {
                bool haveSelector = StackCardsSlots[i].AttachedCard.View.Selector != null;
                if (haveSelector)
                {
                    if (StackCardsSlots[i].Occupied)
                    {
                        StackCardsSlots[i].AttachedCard.View.Selector.SetActive(show);
                    }
                    else
                    {
                        StackCardsSlots[i].AttachedCard.View.Selector.SetActive(false);
                    }
                }
            }
        }
        #endregion

    }
}
