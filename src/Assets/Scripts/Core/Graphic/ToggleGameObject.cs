/*
 * Switches between two objects: setting State shows one and hides the other. Either object may be
 * unset.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// Shows OnObject when State is set, OffObject otherwise.
    /// </summary>
    public class ToggleGameObject : MonoBehaviour
    {
        public GameObject OnObject;
        public GameObject OffObject;

        private bool _state;

        public bool State
        {
            get { return _state; }
            set
            {
                // Every set pushes the state to both objects, even when the value is unchanged.
                // Before the first set, neither object is touched.
                _state = value;
                if (OnObject != null)
                {
                    OnObject.SetActive(value);
                }
                if (OffObject != null)
                {
                    OffObject.SetActive(!value);
                }
            }
        }
    }
}
