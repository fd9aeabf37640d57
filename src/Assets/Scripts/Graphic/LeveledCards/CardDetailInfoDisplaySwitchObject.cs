using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// A stat whose kind is shown by one of several objects, such as the attack type next to the
    /// damage or the defense priority; exactly the object of the shown kind is active.
    /// </summary>
    public class CardDetailInfoDisplaySwitchObject : CardDetailInfoDisplay
    {
        public GameObject[] Objects = new GameObject[0];

        public void Set(int value, int type)
        {
            Set(value);
            SetObjectActive(type, true);
        }

        /// <summary>
        /// Activating one object deactivates the others; deactivating it leaves none active.
        /// </summary>
        public void SetObjectActive(int index, bool active)
        {
            for (int i = 0; i < Objects.Length; i++)
            {
                Objects[i].SetActive(active && i == index);
            }
        }
    }
}
