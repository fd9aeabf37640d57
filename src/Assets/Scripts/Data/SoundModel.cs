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
    }
}
