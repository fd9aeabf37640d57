/*
 * Extends a localization term selector with optional colors that can be pushed onto a UI text.
 * UpdateColor for a legacy Text sets its color and, when enabled, the effect color of its outline
 * component. The TextMeshPro overload sets only the main color.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using strange.inject;
using TMPro;
using UnityEngine.UI.Extensions;

namespace DorlaVia.I2Utils
{
    [System.Serializable]
    public class I2ColoredTermSelector : I2TermSelector
    {
        /// <summary>
        /// Each Use flag gates its color: when the flag is false, UpdateColor leaves that property
        /// of the text untouched.
        /// </summary>
        public bool UseColor = false;
        public Color Color;
        public bool UseSecondaryColor = false;
        public Color SecondaryColor;

        public I2ColoredTermSelector()
        {

        }

        public I2ColoredTermSelector(bool useColor, Color color, bool useSecondaryColor, Color secondaryColor)
        {
            UseColor = useColor;
            Color = color;
            UseSecondaryColor = useSecondaryColor;
            SecondaryColor = secondaryColor;
        }

        public void UpdateColor(Text text)
        {
            if (text != null)
            {
                if (UseColor)
                {
                    text.color = Color;
                }

                if (UseSecondaryColor)
                {
                    // Outline components are tried in the order Outline, NicerOutline,
                    // BestFitOutline, and only the first one found gets SecondaryColor. If none is
                    // present, the secondary color is not applied anywhere.
                    var standardOutline = text.GetComponent<Outline>();
                    if (standardOutline != null)
                    {
                        standardOutline.effectColor = SecondaryColor;
                    }
                    else
                    {
                        var nicerOutline = text.GetComponent<NicerOutline>();
                        if (nicerOutline != null)
                        {
                            nicerOutline.effectColor = SecondaryColor;
                        }
                        else
                        {
                            var bestFitOutline = text.GetComponent<BestFitOutline>();
                            if (bestFitOutline != null)
                            {
                                bestFitOutline.effectColor = SecondaryColor;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UseSecondaryColor and SecondaryColor have no effect in this overload; only the main
        /// color is applied.
        /// </summary>
        public void UpdateColor(TextMeshProUGUI text)
        {
            if (text != null)
            {
                if (UseColor)
                {
                    text.color = Color;
                }
            }
        }
    }
}
