using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// Sets off the fireworks over the winner's half of the pitch when a match ends.
    /// </summary>
    public class FireworksInstantiator : MonoBehaviour
    {
        public GameObject FireworksPrefab;
        public Transform PlayerSide;
        public Transform OpponentSide;
        public float Lifetime = 3f;

        /// <summary>
        /// true sets them off over the player's half, false over the opponent's; they are removed
        /// after Lifetime seconds.
        /// </summary>
        public void CreateFireworks(bool playerSide)
        {
            GameObject fireworks = Instantiate(FireworksPrefab, playerSide ? PlayerSide : OpponentSide);
            Destroy(fireworks, Lifetime);
        }
    }
}
