using UnityEngine;

namespace Assets.Scripts.Data.Multiplayer.Clan
{
    /// <summary>
    /// What a clan badge is drawn from: its colours, patterns and symbols, picked by index. A null
    /// pattern or symbol stands for none.
    /// </summary>
    public class ClanFlagData : ScriptableObject
    {
        public Color[] Colors;
        public Sprite[] Patterns;
        public Sprite[] Symbols;
    }
}
