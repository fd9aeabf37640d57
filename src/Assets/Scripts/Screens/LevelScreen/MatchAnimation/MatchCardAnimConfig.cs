/*
 * Holds the tunable curves and timings for match card actions as an asset, together with the
 * animator state hashes those actions play.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.MatchAnimation
{
    [System.Serializable]
    public class MatchCardAnim
    {
        public AnimationCurve Curve;
        public float Duration = 1.0f;
    }

    [CreateAssetMenu(menuName = "DorlaVia/MatchCardAnimConfig")]
    public class MatchCardAnimConfig : ScriptableObject
    {
        /// <summary>
        /// Unity does not serialize readonly fields, so these hashes are computed from the names at
        /// construction and cannot be edited in the asset.
        /// </summary>
        public readonly int PlayerKickAnim = Animator.StringToHash("Attack");
        public readonly int PlayerStunnedAnim = Animator.StringToHash("Stuned");
        public readonly int PlayerHitAnim = Animator.StringToHash("TakeHit");
        public readonly int DefenderCatchAnim = Animator.StringToHash("DefenderHit");

        public float PlayerKickAnimKickTime = 0.25f;
        public float PlayerHitTime = 0.25f;
        public float DefenderHitTime = 0.167f;

        public MatchCardAnim BallKick;
        public MatchCardAnim BallBounceToNextPlayer;
        public MatchCardAnim DefenderFlyCatch;
        public MatchCardAnim DefenderReturnToSlot;

        public float EndTurnDelay = 0.583f;
    }
}
