using Assets.Scripts.AI;
using UnityEngine;

namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// A side's player on the field in soccer mode. One of its MatchPlayers is the current one: they
    /// listen for the selection (OnPlayerSelected), and the current one reports its health and its
    /// elimination here, which the avatar's animation shows.
    /// </summary>
    public class PlayerController : MonoBehaviour, IPlayerStateProvider
    {
        public delegate void OnPlayerSelectedAction(MatchPlayer player, MatchPlayer prevPlayer);

        public PlayerAnimationController Animation;

        public event OnPlayerSelectedAction OnPlayerSelected;

        /// <summary>
        /// A current player brought back to health gets up again.
        /// </summary>
        public void OnCurrentPlayerHealthChanged(float health, float maxHealth, float difference)
        {
            if (Animation != null && Animation.IsDead && health > 0)
            {
                Animation.IsDead = false;
            }
        }

        public void OnCurrentPlayerEliminated()
        {
            if (Animation != null)
            {
                Animation.IsDead = true;
            }
        }
    }
}
