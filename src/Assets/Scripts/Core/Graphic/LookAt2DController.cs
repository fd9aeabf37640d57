using UnityEngine;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// Turns its object (a head) towards the target in the 2D plane while enabled.
    /// </summary>
    public class LookAt2DController : MonoBehaviour
    {
        public Transform Target;

        private void LateUpdate()
        {
            if (Target != null)
            {
                Vector3 direction = Target.position - transform.position;
                transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
            }
        }
    }
}
