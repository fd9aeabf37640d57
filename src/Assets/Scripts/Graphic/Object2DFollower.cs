/*
 * Moves this object's x and y toward a target transform every frame, leaving z untouched. Awake
 * caches the transform, and Update works only while Follow is set and Target is assigned: each
 * enabled axis either snaps to the target or, with Smoothing below 1, closes that fraction of the
 * remaining gap.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    public class Object2DFollower : MonoBehaviour
    {
        public Transform Target;
        public bool Follow = true;
        public bool UpdateX = true;
        public bool UpdateY = true;
        [Range(0f, 1f)]
        public float Smoothing = 1f;

        private Transform _transform;

        private void Awake()
        {
            _transform = transform;
        }

        private void Update()
        {
            if (Follow && Target != null)
            {
                // Starts from the current position, so a disabled axis and z keep their values.
                Vector3 target = _transform.position;
                Vector3 current = _transform.position;
                if (UpdateX)
                {
                    if (Smoothing < 1f)
                    {
                        // With Smoothing 0.25, x at 0 and target at 8, the object moves to 2, then
                        // to 3.5 on the next frame; the step is not scaled by time, so speed
                        // follows frame rate.
                        target.x = current.x + (Target.position.x - current.x) * Smoothing;
                    }
                    else
                    {
                        target.x = Target.position.x;
                    }
                }
                if (UpdateY)
                {
                    if (Smoothing < 1f)
                    {
                        target.y = current.y + (Target.position.y - current.y) * Smoothing;
                    }
                    else
                    {
                        target.y = Target.position.y;
                    }
                }
                _transform.position = target;
            }
        }
    }
}
