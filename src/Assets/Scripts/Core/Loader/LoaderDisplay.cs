/*
 * Shows loading progress as text, an Image fill and a spark moved along a bar, plus a phase label.
 * Every element is optional and is skipped when unassigned.
 */
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Loader
{
    public class LoaderDisplay : MonoBehaviour
    {
        public TextMeshProUGUI LoadPercentageText;
        public TextMeshProUGUI PhaseText;
        public Image ImageLoading;
        public RectTransform RectTransfromLoadingBar;
        public RectTransform RectTransformSpark;

        private void Start()
        {
            SetPercentage(0f);
        }

        public virtual void SetPercentage(float percentage)
        {
            if (LoadPercentageText != null)
            {
                // Clamped and truncated, so 0.456 shows 45% and 1.2 shows 100%.
                int percent = (int)(MathHelper.Saturate(percentage) * 100f);
                LoadPercentageText.text = string.Format("{0}%", percent);
            }

            if (ImageLoading != null)
                ImageLoading.fillAmount = percentage;

            SetSparkPosition(percentage);
        }

        public void SetPhase(string phase)
        {
            if (PhaseText != null)
                PhaseText.text = phase;
        }

        private void SetSparkPosition(float t)
        {
            if (RectTransfromLoadingBar == null || RectTransformSpark == null)
                return;

            var rect = RectTransfromLoadingBar.rect;

            // The spark's x goes from the bar rect's left edge at 0 to its right edge at 1, so it
            // sits halfway at 0.5, and Mathf.Lerp clamps t to that range.
            float pos = Mathf.Lerp(rect.xMin, rect.xMax, t);
            RectTransformSpark.localPosition = new Vector3(pos, RectTransformSpark.localPosition.y, RectTransformSpark.localPosition.z);
        }
    }
}
