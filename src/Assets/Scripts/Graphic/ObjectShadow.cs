/*
 * Keeps a shadow sprite under a target on x and shrinks it as the target rises above it. Awake
 * caches the transform and precomputes the two scale ranges and the inverse of the height range.
 * Update maps the target's height above the shadow, between MinHeight and MaxHeight, to a scale
 * between each axis's limits. Limits and heights changed after Awake have no effect, because the
 * deltas are computed only there.
 */
using DorlaVia.ExtensionMethods;
using DorlaVia.Utils;

namespace Assets.Scripts.Graphic
{
    using UnityEngine;

    [ExecuteInEditMode]
    [RequireComponent(typeof(SpriteRenderer))]
    public class ObjectShadow : MonoBehaviour
    {
        public Transform Target;
        public bool Follow = true;

        public Vector2 ScaleXLimits = new Vector2(0.5f, 1f);
        public Vector2 ScaleYLimits = new Vector2(0.5f, 1f);
        public float MinHeight;
        public float MaxHeight;
        private float _scaleXDelta;
        private float _scaleYDelta;
        private float _oneOverHeightDelta;
        private Transform _transform;

        private void Awake()
        {
            _transform = transform;
            RecalculateDeltas();
        }

        private void Update()
        {
            if (Follow && Target != null)
            {
                var deltaHeight = Target.position.y - _transform.position.y;
                // With MinHeight 0, MaxHeight 2 and the target 1 above, the factor is 0.5, so x
                // scale is 0.75 with the default limits.
                var delta = 1f - MathHelper.Saturate((deltaHeight - MinHeight) * _oneOverHeightDelta);
                // The two-argument Vector3 constructor sets z scale to 0.
                _transform.localScale = new Vector3(ScaleXLimits.x + (_scaleXDelta * delta), ScaleYLimits.x + (_scaleYDelta * delta));
                _transform.position = _transform.position.WithX(Target.position.x);
            }
        }

        private void RecalculateDeltas()
        {
            _scaleXDelta = ScaleXLimits.y - ScaleXLimits.x;
            _scaleYDelta = ScaleYLimits.y - ScaleYLimits.x;
            var heightDelta = MaxHeight - MinHeight;
            // Equal heights would divide by zero, so a tiny factor is used instead, which keeps
            // delta near 1 and the shadow near full size.
            if (heightDelta == 0f)
                _oneOverHeightDelta = 0.000001f;
            else
                _oneOverHeightDelta = 1f/(MaxHeight - MinHeight);
        }
    }
}
