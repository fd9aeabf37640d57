using System.Collections;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition.transitions.Cube
{
    /// <summary>
    /// Turns the two screenshots like faces of a cube, a quarter turn over Duration seconds of real
    /// time.
    /// </summary>
    public class CubeTransition : AScreenTransition
    {
        public float Duration = 0.5f;

        public override IEnumerator StartTransition(TransitionParams transitionParams = null)
        {
            SpriteRenderer1.enabled = true;
            SpriteRenderer2.enabled = true;

            for (float time = 0f; time < Duration; time += Time.unscaledDeltaTime)
            {
                transform.rotation = Quaternion.Euler(0f, 90f * time / Duration, 0f);
                yield return null;
            }

            transform.rotation = Quaternion.identity;
            OnAnimationComplete();
        }
    }
}
