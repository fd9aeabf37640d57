/*
 * A ScriptableObject asset, created from the DorlaVia menu, that stores five anchored positions.
 * LoadControls copies them onto the five button RectTransforms passed in, in field order. The
 * positions are relative to each button's anchors, so the resulting layout depends on how those
 * anchors are set.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen.Controls
{
    /// <summary>
    /// One layout of the on-screen buttons, chosen by its ID (the player's control type).
    /// </summary>
    [CreateAssetMenu(fileName = "ControlsPreset", menuName = "DorlaVia/Controls Preset")]
    public class ControlsPreset : ScriptableObject
    {
        public string ID;
        public Vector2 LeftPosition;
        public Vector2 RightPosition;
        public Vector2 JumpPosition;
        public Vector2 KickPosition;
        public Vector2 AbilityPosition;

        public void LoadControls(RectTransform left, RectTransform right, RectTransform jump, RectTransform kick, RectTransform ability)
        {
            left.anchoredPosition = LeftPosition;
            right.anchoredPosition = RightPosition;
            jump.anchoredPosition = JumpPosition;
            kick.anchoredPosition = KickPosition;
            ability.anchoredPosition = AbilityPosition;
        }
    }
}
