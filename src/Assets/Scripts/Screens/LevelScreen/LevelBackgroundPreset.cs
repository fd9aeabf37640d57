using System;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// The look of the pitch behind a match.
    /// </summary>
    [Serializable]
    public class LevelBackgroundPreset
    {
        public Sprite Background;
    }
}
