using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// The look of a match's level: an asset that a league (MultiplayerLeague.GraphicPreset) and the
    /// tutorial name.
    /// </summary>
    [CreateAssetMenu(fileName = "LevelGraphicPreset", menuName = "DorlaVia/Presets/Level Graphic Preset")]
    public class LevelGraphicPreset : ScriptableObject
    {
    }
}
