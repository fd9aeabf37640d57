/*
 * Speeds up the game while the player taps a button. Each tap starts a short burst that ramps an
 * extra speed up and back down. Every frame, one plus the sum of the active bursts multiplies
 * Time.timeScale on top of whatever base scale was set elsewhere. Bursts run as coroutines on
 * unscaled time and are dropped from the list once finished. Enabling or disabling resets the
 * scale to 1 and forgets all bursts.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class SpeedBurstController : MonoBehaviour
    {
        public MatchManager MatchManager;
        private List<SpeedBurst> speedBursts = new List<SpeedBurst>();
        public Button ActivateSpeedBurstButton;
        public float PeakSpeed = 3;
        public float AttackDuration = 0.05f;
        public float ReleaseDuration = 0.2f;
        public int MaxBurstCount = 5;
        private float lastExternalTimeScale = 1;
        private float lastResultTimeScale = 1;
        private float baseBeforePause = 1;

        private void OnEnable()
        {
            // HideButton(true) stops the button from taking taps but leaves it visible; later, the
            // manager's OnShowTurnControl flag is passed straight in as the disabled value.
            HideButton(true);

            if (MatchManager != null)
                MatchManager.OnShowTurnControl.AddListener(HideButton);

            if (ActivateSpeedBurstButton != null)
                ActivateSpeedBurstButton.onClick.AddListener(OnSpeedBurstButtonClicked);

            speedBursts.Clear();

            Time.timeScale = 1;
        }

        private void OnDisable()
        {
            HideButton(true);
            if (MatchManager != null)
                MatchManager.OnShowTurnControl.RemoveListener(HideButton);

            if (ActivateSpeedBurstButton != null)
                ActivateSpeedBurstButton.onClick.RemoveListener(OnSpeedBurstButtonClicked);

            speedBursts.Clear();
            Time.timeScale = 1;
        }

        public void HideButton(bool disabled)
        {
            ActivateSpeedBurstButton.image.raycastTarget = !disabled;
        }

        public void OnSpeedBurstButtonClicked()
        {
            // Only bursts still running count against the cap, so with a cap of 5 and a peak of 3
            // the combined multiplier tops out at 1 + 5 × 3 = 16.
            if (speedBursts.Count < MaxBurstCount)
            {
                var b = new SpeedBurst();
                speedBursts.Add(b);
                StartCoroutine(b.Execute(AttackDuration, ReleaseDuration, PeakSpeed));
            }
        }

        private void Update()
        {
            var totalSpeed = 1f;
            speedBursts.RemoveAll(b => b.finished);
            foreach (var speedBurst in speedBursts)
            {
                totalSpeed += speedBurst.speed;
            }

            // A scale set from outside since the last frame (the speed toggle, a pause) is kept
            // as the base that the bursts multiply, so a pause holds and 10x stays 10x. A resume
            // restores the scale of the pause's moment, bursts included, so the base goes back to
            // the one in force before the pause.
            if (Time.timeScale != lastResultTimeScale)
            {
                if (Time.timeScale == 0)
                    baseBeforePause = lastExternalTimeScale;
                lastExternalTimeScale = lastResultTimeScale == 0 ? baseBeforePause : Time.timeScale;
            }
            // Example: a base of 1 with one burst at 2 gives 3. A pause sets 0, so base 1 is saved
            // and the result stays 0. Resuming to 3 finds the last result was 0 and restores base
            // 1.
            lastResultTimeScale = lastExternalTimeScale * totalSpeed;
            Time.timeScale = lastResultTimeScale;
        }

        private class SpeedBurst
        {
            public bool finished = false;
            public float speed = 1;

            public IEnumerator Execute(float attackDuration, float releaseDuration, float peakSpeed)
            {

                var curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
                // Unscaled time keeps the burst length fixed even though the burst itself raises
                // the time scale; with 0.05 at 60 frames per second, the attack lasts about three
                // frames.
                for (var t = 0f; t < 1f; t += Time.unscaledDeltaTime / attackDuration)
                {
                    speed = Mathf.Lerp(0f, peakSpeed, curve.Evaluate(t));
                    yield return null;
                }

                for (var t = 0f; t < 1f; t += Time.unscaledDeltaTime / releaseDuration)
                {
                    speed = Mathf.Lerp(peakSpeed, 0f, curve.Evaluate(t));
                    yield return null;
                }

                finished = true;
            }
        }
    }
}
