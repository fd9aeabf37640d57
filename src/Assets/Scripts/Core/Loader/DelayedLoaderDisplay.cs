/*
 * Text-only progress display for DelayedGameLoader, which also hides, shows and listens to the
 * continue button fields held here.
 */
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Loader
{
    public class DelayedLoaderDisplay : MonoBehaviour
    {
        public TextMeshProUGUI LoadPercentageText;
        public GameObject LoadPercentageGO;
        public Button ContinueButton;
        public GameObject ContinueButtonGO;

        public virtual void SetPercentage(float percentage)
        {
            // Clamped to 0..1 and scaled, with no rounding.
            if (LoadPercentageText != null)
                LoadPercentageText.text = $"{MathHelper.Saturate(percentage) * 100f}%";
        }
    }
}
