using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    /// <summary>
    ///   файл для хранения данных о скинах персонажей.
    ///   Настройка в самом ассете
    /// </summary>
    [CreateAssetMenu(fileName = "Avatars", menuName = "DorlaVia/Presets/Avatars Container")]
    public class Avatars : ScriptableObject
    {
        /// <summary>
        /// Preset lists linking IDs to sprites, edited in the asset itself.
        /// </summary>
        public List<AvatarsAndID> AvatarsForPlayers;

        /// <summary>
        /// SpecialAbility.IsActiveAbility treats an ability as active only if it appears in this
        /// list.
        /// </summary>
        public List<AbilitySpriteAndID> AbilitiesSprites;
        public List<StatsSpriteAndID> StatsSprites;
    }
}
