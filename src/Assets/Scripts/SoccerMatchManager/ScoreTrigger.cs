/*
 * Trigger collider that raises OnTriggered for any overlapping collider.
 */
using UnityEngine;

namespace Assets.Scripts.SoccerMatchManager
{
    [RequireComponent(typeof(Collider2D))]
    public class ScoreTrigger : MonoBehaviour
    {
        // ReSharper disable once InconsistentNaming
        public delegate void TriggerAction();

        public event TriggerAction OnTriggered;

        /// <summary>
        /// Unity calls this on every physics step while a collider stays inside, so subscribers
        /// fire repeatedly during one overlap.
        /// </summary>
        void OnTriggerStay2D(Collider2D other)
        {
            if (OnTriggered != null)
            {
                OnTriggered();
            }
        }
    }
}
