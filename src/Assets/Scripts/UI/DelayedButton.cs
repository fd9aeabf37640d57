/*
 * Keeps a button non-interactable for Delay seconds of unscaled time each time it is enabled,
 * optionally counting down whole seconds in a text. The button is ExtButton or the Button on this
 * object. When ShowCountdown and DisableLocalize are both set, a Localize on the countdown text is
 * turned off during the countdown. Its earlier enabled state comes back when the countdown ends or
 * the object is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using DorlaVia.EditorUtils.EditorAtributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class DelayedButton : MonoBehaviour
    {
        public float Delay = 3f;
        public bool ShowCountdown = false;
        [ConditionalHide("ShowCountdown")]
        public bool DisableLocalize = false;
        [ConditionalHide("ShowCountdown")]
        public TextMeshProUGUI CountdownText;

        [Header("ExternalComponents")]
        public bool UseExtButton = false;
        [ConditionalHide("UseExtButton")]
        public Button ExtButton;

        private Button _button;
        /// <summary>
        /// Localize enabled state captured in OnEnable and restored by ReenableLocalize.
        /// </summary>
        bool _localizePrevState;

        private void OnEnable()
        {
            if (UseExtButton)
            {
                _button = ExtButton;
            }
            else
            {
                _button = GetComponent<Button>();
            }


            if (ShowCountdown && DisableLocalize)
            {
                Localize localize = CountdownText.GetComponent<Localize>();
                if (localize != null)
                {
                    _localizePrevState = localize.enabled;
                    localize.enabled = false;
                }
            }

            _button.interactable = false;
            // OnDisable stops this coroutine, so a disable before it ends leaves the button
            // non-interactable until the next enable starts over.
            StartCoroutine(CountdownCoroutine(Delay));
        }

        void OnDisable()
        {
            StopAllCoroutines();
            _button = null;
            ReenableLocalize();
        }

        private IEnumerator CountdownCoroutine(float duration)
        {
            // The fractional part is waited first so the rest counts in whole seconds. Example:
            // Delay 3.5 waits 0.5 s, shows "3", then "2", "1" and "0" one second apart, then
            // enables the button. Realtime waits ignore Time.timeScale.
            var modulo = duration % 1f;
            if (modulo > 0)
            {
                duration -= modulo;
                yield return new WaitForSecondsRealtime(modulo);
            }

            var intDuration = Mathf.RoundToInt(duration);
            if (ShowCountdown)
            {
                CountdownText.text = intDuration.ToString();
            }
            while (intDuration > 0)
            {
                yield return new WaitForSecondsRealtime(1f);
                intDuration--;
                if (ShowCountdown)
                {
                    CountdownText.text = intDuration.ToString();
                }
            }
            _button.interactable = true;

            // Can run again on disable, which only restores the same saved state.
            ReenableLocalize();
        }

        void ReenableLocalize()
        {
            if (ShowCountdown && DisableLocalize)
            {
                Localize localize = CountdownText.GetComponent<Localize>();
                if (localize != null)
                {
                    localize.enabled = _localizePrevState;
                }
            }
        }
    }
}
