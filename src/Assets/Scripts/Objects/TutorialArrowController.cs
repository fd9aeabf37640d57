/*
 * Places a tutorial arrow on a target object. SetArrow reparents the arrow under the target if
 * needed and restores its remembered local position. It then rotates and offsets the arrow by
 * Direction and applies Scale with Y flipped. Start calls SetArrow once when Enabled is set.
 * Initialize only fills the fields and records the current local position, so SetArrow must run
 * afterwards to place the arrow.
 */
using DorlaVia.ExtensionMethods;
using UnityEngine;

namespace Assets.Scripts.Objects
{
    public class TutorialArrowController : MonoBehaviour
    {
        public GameObject TargetObject;

        public ArrowDirection Direction;
        public float OffsetFromCenter;

        /// <summary>
        /// Local position each SetArrow starts from, so repeated calls do not add the offset twice.
        /// It is taken in Initialize or right after reparenting.
        /// </summary>
        private Vector3 StartPosition;
        
        public bool Enabled = true;
        public Vector3 Scale = Vector3.one;

        public enum ArrowDirection
        {
            ToDown,
            ToUp,
            ToLeft,
            ToRight
        }

        private void Start()
        {
            if (Enabled)
            {
                SetArrow();
            }
        }

        public void Initialize(GameObject targetObject, Vector3 scale, float offsetFromCenter = 0f, ArrowDirection direction = ArrowDirection.ToDown)
        {
            TargetObject = targetObject;
            Scale = scale;
            OffsetFromCenter = offsetFromCenter;
            Direction = direction;
            StartPosition = transform.localPosition;
        }

        [DorlaVia.EditorUtils.EditorAtributes.ShowAsButton]
        public void SetArrow()
        {
            if (TargetObject != null)
            {
                // Reparents only when the parent differs, so a second call keeps the stored start
                // position. SetAsLastSibling moves the arrow to the end of the target's children.
                if (transform.parent != TargetObject.transform)
                {
                    transform.SetParent(TargetObject.transform);
                    transform.SetAsLastSibling();
                    
                    StartPosition = transform.localPosition;
                }
            }


            transform.localPosition = StartPosition;

            transform.rotation = Quaternion.identity;
            switch (Direction)
            {
                case ArrowDirection.ToDown:
                    transform.Rotate(new Vector3(0f, 0f, 0f));
                    transform.localPosition = transform.localPosition.WithY(transform.localPosition.y + OffsetFromCenter);

                    break;
                case ArrowDirection.ToUp:
                    transform.Rotate(new Vector3(0f, 0f, 180f));
                    transform.localPosition = transform.localPosition.WithY(transform.localPosition.y - OffsetFromCenter);

                    break;
                case ArrowDirection.ToLeft:
                    transform.Rotate(new Vector3(0f, 0f, -90f));
                    transform.localPosition = transform.localPosition.WithX(transform.localPosition.x + OffsetFromCenter);

                    break;
                case ArrowDirection.ToRight:
                    transform.Rotate(new Vector3(0f, 0f, 90f));
                    transform.localPosition = transform.localPosition.WithX(transform.localPosition.x - OffsetFromCenter);

                    break;
                default:
                    // Any value outside the four directions throws.
                    throw new System.ArgumentOutOfRangeException();
            }

            // Example: Scale (1,1,1) is applied as (1,-1,1).
            transform.localScale = Scale.WithY(Scale.y * -1);
        }
    }
}
