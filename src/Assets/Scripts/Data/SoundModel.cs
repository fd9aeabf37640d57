using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// The game's sound clips, set in the managers scene.
    /// </summary>
    public class SoundModel : Singleton<SoundModel>
    {
        public AudioClip ButtonClick;
        public AudioClip PuppetSong;

        [Header("Shop")]
        public AudioClip Coins;
        public AudioClip PiggyShaking;

        [Header("Match")]
        public AudioClip MatchWon;
        public AudioClip MatchLost;
        public AudioClip AttackSplash;
        public AudioClip AttackAll;
        public AudioClip RandomAttack;
        public AudioClip Die;
        public AudioClip UseAbility;

        [Header("Album")]
        public AudioClip PlayerUpgradeComplete;
        public AudioClip Evolve;
    }
}
