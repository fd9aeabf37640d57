/*
 * Runs one card's turn in a match. The card fetches the ball, takes poison, loses the turn if
 * stunned, fires turn signals, may use its active ability, then kicks the ball at an enemy card
 * one or more times. Targets come from the enemy team controller as a desired card and an actual
 * card, which differ when a defender steps in. Damage passes through TakeAttack and TakeDamage,
 * which apply spike, armor, shield, the health cap and life drain to the stats in MatchCard. While
 * RunningTurn is set, a card at zero health is not removed at once; Turn or EndAttack calls Die
 * when the turn finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Screens.LevelScreen.MatchAnimation;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// Extends CardController. It reads the base LinkedCardID, MatchCard and View, and overrides
    /// the enable, link and stack-use hooks.
    /// </summary>
    public class MatchCardController : CardController
    {
        /// <summary>
        /// Slot holding this card. Its SlotIndex identifies the card in target lookups and in both
        /// signals, and its controller is the card's own team.
        /// </summary>
        public LevelTeamSlot owner;

        public Animator cardAnim;

        public Assets.Scripts.Graphic.Player.CardEffectDisplay Effect;

        /// <summary>
        /// Set when Turn passes its first check and cleared when the turn ends. While it is true,
        /// TakeDamage leaves a card at zero health in place, so the turn coroutine can finish and
        /// call Die itself.
        /// </summary>
        public bool RunningTurn;

        /// <summary>
        /// Die checks this after dispatching SignalBeforeDie. If it is set, that one death is
        /// cancelled and the flag is cleared.
        /// </summary>
        public bool StopDying;

        /// <summary>
        /// Card the targeting chose to hit. The ball's hit position and the final bounce both use
        /// it.
        /// </summary>
        private MatchCardController _desiredTarget;

        /// <summary>
        /// Card that actually receives the damage. It differs from _desiredTarget when a defender
        /// intercepts.
        /// </summary>
        private MatchCardController _actualTarget;

        private MatchCardController[] areaAttack;

        [Header("Animation")] public Transform BallKickPos;

        public Transform BallHitPos;

        public MatchCardAnimConfig Anims;

        public Signal<int> SignalOnCardSelected
        {
            get { return _signalOnCardSelected; }
        }

        public Signal<int> SignalOnCardKilled
        {
            get { return _signalOnCardKilled; }
        }

        /// <summary>
        /// Whether the turn may fire the active ability. The setter also passes the value to the
        /// ability button's ready state when that button exists.
        /// </summary>
        public bool bUseAbility
        {
            get { return _bUseAbility; }
            set
            {
                _bUseAbility = value;
                if (View && View.ActiveAbility)
                {
                    View.ActiveAbility.SetReady(value);
                }
            }
        }

        /// <summary>
        /// One-shot flag. The next Turn waits an extra 2 seconds after the start-turn signal, then
        /// clears it.
        /// </summary>
        public bool DelayStartTurn { get; set; }

        private readonly Signal<int> _signalOnCardSelected = new Signal<int>();

        private readonly Signal<int> _signalOnCardKilled = new Signal<int>();

        private bool _bUseAbility = true;

        /// <summary>
        /// Kicks left this turn. Turn loads it from AttacksNum, and EndAttack lowers it by one
        /// after each kick.
        /// </summary>
        private int _numOfAttack = 1;

        /// <summary>
        /// World point the ball flies to on a kick. AssignTargetHitPos sets it for each kick, and
        /// EndAttack resets it to zero.
        /// </summary>
        public Vector3 TargetHitPos = Vector3.zero;

        /// <summary>
        /// Paired with OnDisable, so the ability button gains the SwitchAbility listener once per
        /// enable and loses it on disable.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (View.ActiveAbility && View.ActiveAbility.Button)
            {
                View.ActiveAbility.Button.onClick.AddListener(SwitchAbility);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (View.ActiveAbility && View.ActiveAbility.Button)
            {
                View.ActiveAbility.Button.onClick.RemoveListener(SwitchAbility);
            }
        }

        /// <summary>
        /// Starts Turn as a coroutine on this card and returns at once.
        /// </summary>
        public void StartTurn(LevelTeamController enemy, BallController ball)
        {
            StartCoroutine(Turn(enemy, ball));
        }

        /// <summary>
        /// Order matters. The ball arrives first, then poison ticks, then a stun can end the turn.
        /// Only a card that can act fires SignalOnStartTurn, may use its ability and attacks.
        /// </summary>
        private IEnumerator Turn(LevelTeamController enemy, BallController ball)
        {
            if (LinkedCardID == CardID.Undefined || MatchCard == null)
            {
                yield break;
            }
            RunningTurn = true;
            yield return AnimGetBall(ball);
            // Poison is pure damage, so armor and shield do not reduce it. Because RunningTurn is
            // set, TakeDamage does not kill the card; the check after the 1-second pause does.
            if (MatchCard.Poison > 0)
            {
                TakeDamage(MatchCard.Poison, null, true);
                yield return new WaitForSeconds(1f);
                if (MatchCard != null && MatchCard.Health <= 0)
                {
                    Die();
                    yield break;
                }
            }
            // A stun costs the whole turn and uses up one count: with Stun 2 the card skips this
            // turn and its next one.
            if (MatchCard.Stun > 0)
            {
                MatchCard.Stun--;
                cardAnim.SetTrigger(Anims.PlayerStunnedAnim);
                yield return new WaitForSeconds(0.2f);
                UpdateView(true);
                RunningTurn = false;
                yield break;
            }
            MatchCard.SignalOnStartTurn.Dispatch();
            if (DelayStartTurn)
            {
                DelayStartTurn = false;
                yield return new WaitForSeconds(2f);
            }
            _numOfAttack = MatchCard.AttacksNum;
            // The 2-second wait happens only when UseActiveAbility reports that the ability was
            // applied. Clearing bUseAbility holds the ability back.
            if (MatchCard.ActiveAbility != null && MatchCard.ActiveAbility.Cooldown == 0 && bUseAbility && UseActiveAbility())
            {
                yield return new WaitForSeconds(2f);
            }
            yield return Attack(enemy, ball);
        }

        /// <summary>
        /// Asks the enemy team for targets, given this card's slot index and stats. Callers treat a
        /// null actual target as nothing to attack.
        /// </summary>
        private void UpdateTargets(LevelTeamController enemy)
        {
            LevelTeamController.GetCardNearOccupiedControllerResult cardNearOccupiedController = enemy.GetCardNearOccupiedController(owner.SlotIndex, MatchCard);
            _actualTarget = cardNearOccupiedController.actualTarget;
            _desiredTarget = cardNearOccupiedController.desiredTarget;
        }

        /// <summary>
        /// Kicks only when a linked enemy exists and kicks remain. Otherwise the turn ends here by
        /// clearing RunningTurn.
        /// </summary>
        private IEnumerator Attack(LevelTeamController enemy, BallController ball)
        {
            UpdateTargets(enemy);
            if (_actualTarget != null && _actualTarget.LinkedCardID != CardID.Undefined && _numOfAttack > 0)
            {
                MatchCard.SignalBeforeAttack.Dispatch();
                AssignTargetHitPos(_desiredTarget ?? _actualTarget);
                // A taunt break needs a target with DefensePriority above 0. Random.Range(0, 100)
                // yields 0 to 99, so TauntBreak 30 succeeds on the 31 rolls from 0 to 30.
                if (MatchCard.TauntBreak > 0 && _actualTarget.MatchCard.DefensePriority > 0)
                {
                    int randomResult = UnityEngine.Random.Range(0, 100);
                    if (randomResult <= MatchCard.TauntBreak)
                    {
                        Effect.ShowUseAbility();
                        _actualTarget.BreakTaunt();
                    }
                }
                yield return AnimAttack(enemy, ball);
            }
            else
            {
                RunningTurn = false;
            }
        }

        /// <summary>
        /// Does nothing if the ball already sits at this card's kick point. Otherwise it stops the
        /// ball's running tweens, so an unfinished bounce cannot fight the new one.
        /// </summary>
        public IEnumerator AnimGetBall(BallController ball)
        {
            if (ball.transform.position != BallKickPos.position)
            {
                ball.StopAllCoroutines();
                Vector2 actualDistance = BallKickPos.position - ball.transform.position;
                // The time scales with distance but never drops below one unit's worth: 3 units
                // takes 3 times the configured duration, and 0.5 units takes 1 times.
                float duration = Mathf.Max(Mathf.Sqrt(actualDistance.sqrMagnitude), 1) *
                                 Anims.BallBounceToNextPlayer.Duration;
                yield return ball.Tween(BallKickPos.position, Anims.BallBounceToNextPlayer.Curve, duration);
                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// The SetAsLastSibling calls move the target slots, then this card's slot and its parent,
        /// then the ball to the end of their sibling lists. The ball is therefore drawn over both
        /// cards during the kick.
        /// </summary>
        private IEnumerator AnimAttack(LevelTeamController enemy, BallController ball)
        {
            if (_desiredTarget != null && _desiredTarget != _actualTarget)
            {
                _desiredTarget.transform.parent.SetAsLastSibling();
            }
            _actualTarget.transform.parent.SetAsLastSibling();
            transform.parent.SetAsLastSibling();
            transform.parent.parent.SetAsLastSibling();
            ball.transform.SetAsLastSibling();
            cardAnim.SetTrigger(Anims.PlayerKickAnim);
            // If actual and desired differ, a defender has stepped in. The defender flies toward
            // the teammate it protects and plays its catch animation.
            bool isTargetDefender = _actualTarget != _desiredTarget;
            if (isTargetDefender)
            {
                _actualTarget.StartCoroutine(_actualTarget.AnimFlyToDefendTeammate(_desiredTarget));
                // Each delay is set so the reaction lands as the ball arrives. For example, kick
                // time 0.3 plus kick duration 0.5 minus hit time 0.2 starts the animation after
                // 0.6 seconds.
                _actualTarget.StartCoroutine(_actualTarget.TriggerAnimationAfterSeconds(Anims.DefenderCatchAnim, Anims.PlayerKickAnimKickTime + Anims.BallKick.Duration - Anims.DefenderHitTime));
            }
            else if (_actualTarget.MatchCard.Stun < 1)
            {
                _actualTarget.StartCoroutine(_actualTarget.TriggerAnimationAfterSeconds(Anims.PlayerHitAnim, Anims.PlayerKickAnimKickTime + Anims.BallKick.Duration - Anims.PlayerHitTime));
            }
            yield return new WaitForSeconds(Anims.PlayerKickAnimKickTime);
            yield return ball.Tween(TargetHitPos, Anims.BallKick.Curve, Anims.BallKick.Duration);
            ApplyDamage();
            // After the last kick the ball bounces on to the desired target's kick point. This
            // bounce runs on the ball without being awaited.
            if (_numOfAttack <= 1)
            {
                ball.StartCoroutine(ball.Tween(_desiredTarget.BallKickPos.position, Anims.BallBounceToNextPlayer.Curve, Anims.BallBounceToNextPlayer.Duration));
            }
            yield return EndAttack(enemy, ball);
        }

        /// <summary>
        /// Either starts the next kick or closes the turn. A kick that killed its target triggers a
        /// fresh target lookup first.
        /// </summary>
        private IEnumerator EndAttack(LevelTeamController enemy, BallController ball)
        {
            _numOfAttack--;
            // Further kicks need kicks left and the attacker still alive. Spike damage taken
            // during its own kick can bring the attacker to 0.
            if (_numOfAttack > 0 && MatchCard.Health > 0)
            {
                if (_actualTarget.LinkedCardID == CardID.Undefined)
                {
                    UpdateTargets(enemy);
                }
                if (_actualTarget != null && _actualTarget.LinkedCardID != CardID.Undefined)
                {
                    yield return NextAttack(enemy, ball);
                    yield break;
                }
            }
            TargetHitPos = Vector3.zero;
            transform.localScale = Vector3.one;
            RunningTurn = false;
            if (MatchCard != null)
            {
                MatchCard.SignalOnEndTurn.Dispatch();
            }
            // A death deferred by RunningTurn is handled here. Spike damage can drop the attacker
            // to 0 mid-turn without removing it.
            if (MatchCard != null && MatchCard.Health <= 0)
            {
                Die();
                yield break;
            }
            if (MatchCard != null)
            {
                MatchCard.SignalAfterAttack.Dispatch();
            }
            if (MatchCard.ActiveAbility != null)
            {
                UpdateView(true);
            }
        }

        /// <summary>
        /// Takes the ball back to this card and kicks again. With EndAttack this forms a chain that
        /// ends when _numOfAttack reaches 0 or no target is left.
        /// </summary>
        public IEnumerator NextAttack(LevelTeamController enemy, BallController ball)
        {
            if (_actualTarget != null)
            {
                RunningTurn = true;
                yield return AnimGetBall(ball);
                AssignTargetHitPos(_desiredTarget ?? _actualTarget);
                yield return AnimAttack(enemy, ball);
            }
        }

        /// <summary>
        /// Started on the card being hit, so the delay runs with that card's own coroutines.
        /// </summary>
        public IEnumerator TriggerAnimationAfterSeconds(int animationTrigger, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            cardAnim.SetTrigger(animationTrigger);
        }

        /// <summary>
        /// Moves from the owner slot's position to the teammate and back, following the two
        /// configured curves. With no teammate it does nothing.
        /// </summary>
        public IEnumerator AnimFlyToDefendTeammate(MatchCardController teammate)
        {
            if (teammate == null)
            {
                yield break;
            }
            Vector3 origPos = owner.transform.position;
            Vector3 targetPos = teammate.transform.position;
            Vector3 check = transform.position;
            for (float t = 0; t < 1; t += Time.deltaTime / Anims.DefenderFlyCatch.Duration)
            {
                // If anything else moved this card since the last frame, the flight stops and
                // leaves that position alone.
                if (transform.position != check)
                {
                    yield break;
                }
                transform.position = Vector3.Lerp(origPos, targetPos, Anims.DefenderFlyCatch.Curve.Evaluate(t));
                check = transform.position;
                yield return null;
            }
            for (float t = 0; t < 1; t += Time.deltaTime / Anims.DefenderReturnToSlot.Duration)
            {
                if (transform.position != check)
                {
                    yield break;
                }
                transform.position = Vector3.Lerp(targetPos, origPos, Anims.DefenderReturnToSlot.Curve.Evaluate(t));
                check = transform.position;
                yield return null;
            }
            if (transform.position != check)
            {
                yield break;
            }
            // Snaps exactly to the slot, because the last loop step stops short of t = 1.
            transform.position = origPos;
        }

        /// <summary>
        /// The main target always takes the full Attack. Splash and All attacks also hit each card
        /// the opponent team returns, and the attack type picks the sound.
        /// </summary>
        private void ApplyDamage()
        {
            _actualTarget.TakeAttack(MatchCard.Attack, this);
            LevelTeamController opponentController = _actualTarget.owner.controller;
            MatchCardController[] splashCards = null;
            switch (MatchCard.AttackType)
            {
                case PlayerAttackType.Splash:
                    SoundManager.PlaySFX(SoundModel.Instance.AttackSplash);
                    splashCards = opponentController.GetSplashAffected(_actualTarget);
                    break;
                case PlayerAttackType.All:
                    SoundManager.PlaySFX(SoundModel.Instance.AttackAll);
                    splashCards = opponentController.GetAllAffected(_actualTarget);
                    break;
                default:
                    SoundManager.PlaySFX(SoundModel.Instance.RandomAttack);
                    break;
            }
            // Each extra card takes the full Attack too, and its own spike also reflects back onto
            // this card.
            if (splashCards != null)
            {
                for (int i = 0; i < splashCards.Length; i++)
                {
                    splashCards[i].TakeAttack(MatchCard.Attack, this);
                }
            }
        }

        /// <summary>
        /// Uses the target's BallHitPos when it is set. Otherwise it logs an error and falls back
        /// to the target's own position.
        /// </summary>
        private void AssignTargetHitPos(MatchCardController target)
        {
            if (target.BallHitPos != null)
            {
                TargetHitPos = target.BallHitPos.position;
                return;
            }
            Debug.LogError("BallHitPos not assigned!");
            TargetHitPos = target.transform.position;
        }

        /// <summary>
        /// Spike reflects pure damage onto the attacker before this card takes the hit. Spike 2
        /// costs the attacker 2 health on every kick it lands here.
        /// </summary>
        public void TakeAttack(int damage, MatchCardController author)
        {
            if (MatchCard.Spike > 0)
            {
                author.TakeDamage(MatchCard.Spike, null, true);
            }
            TakeDamage(damage, author);
        }

        /// <summary>
        /// Unless pure, armor reduces damage to no less than 1, and a positive shield caps each
        /// hit. For example, 5 against armor 2 gives 3, and shield 2 cuts that to 2; 2 against
        /// armor 5 still deals 1.
        /// </summary>
        public void TakeDamage(int damage, MatchCardController author, bool pure = false)
        {
            if (!pure)
            {
                damage = Mathf.Max(damage - MatchCard.Armor, 1);
                if (MatchCard.Shield > 0 && damage > MatchCard.Shield)
                {
                    damage = MatchCard.Shield;
                }
            }
            if (damage > 0)
            {
                // Overkill is not counted: 3 damage on 2 health removes 2. Only 2 is shown and
                // passed to the author for life drain.
                damage = Mathf.Min(damage, MatchCard.Health);
                MatchCard.Health -= damage;
                Effect.ShowDamage(damage);
                if (author != null)
                {
                    author.DealedDamage(damage);
                }
                // Outside its own turn a card dies at once. During its turn it only signals the
                // damage and refreshes, and the turn coroutine handles death later.
                if (MatchCard.Health <= 0 && RunningTurn == false)
                {
                    Die();
                }
                else
                {
                    MatchCard.SignalAfterTakeDamage.Dispatch(damage);
                    UpdateView(true);
                }
            }
        }

        /// <summary>
        /// Dispatches SignalBeforeDie before checking StopDying, so anything run by that signal can
        /// still save the card.
        /// </summary>
        private void Die()
        {
            MatchCard.SignalBeforeDie.Dispatch();
            if (StopDying)
            {
                RunningTurn = false;
                StopDying = false;
                UpdateView(true);
                return;
            }
            // All six stat-card signals lose their listeners before the slot is cleared.
            MatchCard.SignalOnEndTurn.RemoveListenerAll();
            MatchCard.SignalBeforeDie.RemoveListenerAll();
            MatchCard.SignalBeforeAttack.RemoveListenerAll();
            MatchCard.SignalAfterAttack.RemoveListenerAll();
            MatchCard.SignalAfterTakeDamage.RemoveListenerAll();
            MatchCard.SignalOnStartTurn.RemoveListenerAll();
            owner.AnimDestroy();
            owner.SetSlot(CardID.Undefined, 0, null);
            SoundManager.PlaySFX(SoundModel.Instance.Die);
            if (RunningTurn)
            {
                RunningTurn = false;
            }
            // Reports the slot index even though the slot has just been emptied.
            _signalOnCardKilled.Dispatch(owner.SlotIndex);
        }

        /// <summary>
        /// Resets any scale left by animations, so a newly linked card starts at scale 1.
        /// </summary>
        public override void LinkCard(CardID cardID)
        {
            if (transform.localScale != Vector3.one)
            {
                transform.localScale = Vector3.one;
            }
            base.LinkCard(cardID);
        }

        public override void UnlinkPlayer()
        {
            base.UnlinkPlayer();
        }

        /// <summary>
        /// Heals up to the life drain but never more than the damage dealt. LifeDrain 3 with 5
        /// dealt heals 3; with 2 dealt it heals 2.
        /// </summary>
        public void DealedDamage(int dealed)
        {
            if (MatchCard.LifeDrain > 0)
            {
                TakeHeal(Mathf.Min(MatchCard.LifeDrain, dealed));
            }
        }

        /// <summary>
        /// Only a card with positive DefensePriority is affected. Its priority drops to 0, which
        /// also removes it as a taunt-break target.
        /// </summary>
        public void BreakTaunt()
        {
            if (MatchCard.DefensePriority > 0)
            {
                MatchCard.DefensePriority = 0;
                Effect.ShowTauntBreak();
                UpdateView(true);
            }
        }

        public void TakeHeal(int heal)
        {
            // Capped at MaxHealth. At 8 of 10, a heal of 5 adds and shows 2, and nothing happens
            // at full health.
            int toHeal = Mathf.Min(MatchCard.MaxHealth, MatchCard.Health + heal) - MatchCard.Health;
            if (toHeal > 0)
            {
                MatchCard.Health += toHeal;
                Effect.ShowHeal(toHeal);
                UpdateView(true);
            }
        }

        /// <summary>
        /// Returns null for any stat not listed, such as Shield-free stats like Stun or AttackType.
        /// </summary>
        public int? GetStatValue(StatsType stats)
        {
            int? statValue = null;
            switch (stats)
            {
                case StatsType.Damage:
                    statValue = MatchCard.Attack;
                    break;
                case StatsType.Armor:
                    statValue = MatchCard.Armor;
                    break;
                case StatsType.Shield:
                    statValue = MatchCard.Shield;
                    break;
                case StatsType.LifeDrain:
                    statValue = MatchCard.LifeDrain;
                    break;
                case StatsType.Spike:
                    statValue = MatchCard.Spike;
                    break;
                case StatsType.Initiative:
                    statValue = MatchCard.Initiative;
                    break;
                case StatsType.AttacksNum:
                    statValue = MatchCard.AttacksNum;
                    break;
                case StatsType.Poison:
                    statValue = MatchCard.Poison;
                    break;
            }
            return statValue;
        }

        /// <summary>
        /// Most numeric stats are floored at 0 and Damage at 1. Armor 2 with -5 ends at 0, and
        /// Attack 2 with -5 ends at 1.
        /// </summary>
        public void AddStats(StatsType stats, int value, bool playAnim = true)
        {
            int actualAdded = 0;
            switch (stats)
            {
                case StatsType.Damage:
                    actualAdded = Mathf.Max(MatchCard.Attack + value, 1) - MatchCard.Attack;
                    MatchCard.Attack += actualAdded;
                    break;
                case StatsType.Armor:
                    actualAdded = Mathf.Max(MatchCard.Armor + value, 0) - MatchCard.Armor;
                    MatchCard.Armor += actualAdded;
                    break;
                case StatsType.Shield:
                    actualAdded = Mathf.Max(MatchCard.Shield + value, 0) - MatchCard.Shield;
                    MatchCard.Shield += actualAdded;
                    break;
                case StatsType.LifeDrain:
                    actualAdded = Mathf.Max(MatchCard.LifeDrain + value, 0) - MatchCard.LifeDrain;
                    MatchCard.LifeDrain += actualAdded;
                    break;
                case StatsType.Spike:
                    actualAdded = Mathf.Max(MatchCard.Spike + value, 0) - MatchCard.Spike;
                    MatchCard.Spike += actualAdded;
                    break;
                case StatsType.Initiative:
                    actualAdded = Mathf.Max(MatchCard.Initiative + value, 0) - MatchCard.Initiative;
                    MatchCard.Initiative += actualAdded;
                    break;
                case StatsType.AttackType:
                    // Moves the attack type by value through its enum order, clamped to the first
                    // three entries.
                    MatchCard.AttackType = (PlayerAttackType)Mathf.Clamp(Convert.ToInt32(MatchCard.AttackType) + value, 0, 2);
                    break;
                case StatsType.DefensePriority:
                    // DefensePriority is not floored, so it can go negative.
                    MatchCard.DefensePriority += value;
                    break;
                case StatsType.AttacksNum:
                    actualAdded = Mathf.Max(MatchCard.AttacksNum + value, 0) - MatchCard.AttacksNum;
                    MatchCard.AttacksNum += actualAdded;
                    break;
                case StatsType.TauntBreak:
                    actualAdded = Mathf.Max(MatchCard.TauntBreak + value, 0) - MatchCard.TauntBreak;
                    MatchCard.TauntBreak += actualAdded;
                    break;
                // IgnoreTaunt and StealthHunter turn on for a positive value and off otherwise.
                case StatsType.IgnoreTaunt:
                    MatchCard.IgnoreTaunt = value > 0;
                    break;
                case StatsType.StealthHunter:
                    MatchCard.StealthHunter = value > 0;
                    break;
                case StatsType.Stun:
                    // Stuns do not stack; the longer one wins. Stun 1 with 3 becomes 3, and Stun 3
                    // with 1 stays 3.
                    MatchCard.Stun = Mathf.Max(MatchCard.Stun, value);
                    break;
                // Poison stacks and is floored at 0. It shows its own effect instead of the
                // generic one: Poison 2 with -5 ends at 0 and shows a cure of 2.
                case StatsType.Poison:
                    int lastValue = MatchCard.Poison;
                    MatchCard.Poison = Mathf.Max(MatchCard.Poison + value, 0);
                    if (playAnim)
                    {
                        playAnim = false;
                        if (value >= 0)
                        {
                            Effect.ShowPoison(value);
                        }
                        else
                        {
                            Effect.ShowPoisonCure(lastValue - MatchCard.Poison);
                        }
                    }
                    break;
            }
            // Shows the requested value, not the clamped change.
            if (playAnim)
            {
                Effect.ShowChangeStat(stats, value);
            }
            UpdateView(true);
        }

        /// <summary>
        /// Runs the base handling, then reports this card's slot index as selected.
        /// </summary>
        protected override void StackUse()
        {
            base.StackUse();
            _signalOnCardSelected.Dispatch(owner.SlotIndex);
        }

        /// <summary>
        /// The toggle works only for cards on the manager's player1 team.
        /// </summary>
        public void SwitchAbility()
        {
            if (owner.controller.Manager.player1 == owner.controller)
            {
                bUseAbility = !bUseAbility;
            }
        }

        /// <summary>
        /// Returns false when there is no ability or it is cooling down. Otherwise it returns the
        /// result of Apply, which Turn uses to decide on the 2-second pause.
        /// </summary>
        public bool UseActiveAbility()
        {
            if (MatchCard.ActiveAbility == null || MatchCard.ActiveAbility.Cooldown > 0)
            {
                return false;
            }
            return MatchCard.ActiveAbility.Apply();
        }

        /// <summary>
        /// Plays the use effect and sound, then re-arms bUseAbility so the ability is allowed
        /// again.
        /// </summary>
        public void PlayUseAbility()
        {
            Effect.ShowUseAbility();
            SoundManager.PlaySFX(SoundModel.Instance.UseAbility);
            bUseAbility = true;
            UpdateView(true);
        }
    }
}
