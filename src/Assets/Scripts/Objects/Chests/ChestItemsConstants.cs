/*
 * A MonoBehaviour whose Start and Update bodies are both empty.
 */
using UnityEngine;

namespace Assets.Scripts.Objects.Chests
{
    public class ChestItemsConstants : MonoBehaviour
    {
        void Start()
        {
        
        }

        void Update()
        {
        
        }
    }
}
