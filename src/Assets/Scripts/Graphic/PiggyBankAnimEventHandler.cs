/*
 * Plays the piggy bank shaking sound effect when called from an animation.
 */
namespace Assets.Scripts.Graphic
{
    using Data;
    using UnityEngine;


    public class PiggyBankAnimEventHandler : UnityEngine.MonoBehaviour
    {
        public void PlayShakeSound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.PiggyShaking);
        }
    }
}
