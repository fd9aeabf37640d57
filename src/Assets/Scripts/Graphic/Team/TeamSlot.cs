using Assets.Scripts.Graphic.LeveledCards;
using UnityEngine;

namespace Assets.Scripts.Graphic.Team
{
    /// <summary>
    /// A place for one card of a team. The slot keeps its card view in AttachedCard even when it
    /// is empty; Occupied tells whether a card is in it.
    /// </summary>
    public abstract class TeamSlot : MonoBehaviour
    {
        public CardController AttachedCard;

        public bool Occupied { get; set; }

        public abstract void InitializeSlot();
    }
}
