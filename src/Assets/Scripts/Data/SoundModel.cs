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
        public AudioClip MatchStart;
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

        /// <summary>
        /// The saved choice of music and sound applies from the start.
        /// </summary>
        protected override void Initialize()
        {
            SoundManager.MuteMusic(!GlobalData.ApplicationData.MusicEnabled);
            SoundManager.MuteSFX(!GlobalData.ApplicationData.SoundEnabled);
        }

        /// <summary>
        /// Switches the music and keeps the choice.
        /// </summary>
        public void SetIsMusicEnabled(bool enabled)
        {
            GlobalData.ApplicationData.MusicEnabled = enabled;
            GlobalData.ApplicationDS.Save();
            SoundManager.MuteMusic(!enabled);
        }

        /// <summary>
        /// Switches the sound effects and keeps the choice.
        /// </summary>
        public void SetIsSoundEnabled(bool enabled)
        {
            GlobalData.ApplicationData.SoundEnabled = enabled;
            GlobalData.ApplicationDS.Save();
            SoundManager.MuteSFX(!enabled);
        }
    }
}
