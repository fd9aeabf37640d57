using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    /// <summary>
    /// The match ball. It moves only by the tweens that the cards and the match manager run on it,
    /// and stopping its coroutines stops the ball where it is.
    /// </summary>
    public class BallController : MonoBehaviour
    {
        /// <summary>
        /// Moves the ball from where it is to target in duration seconds of scaled time, eased by
        /// curve (time and value from 0 to 1), and ends exactly on target.
        /// </summary>
        public IEnumerator Tween(Vector3 target, AnimationCurve curve, float duration)
        {
            Vector3 start = transform.position;
            for (float time = 0f; time < duration; time += Time.deltaTime)
            {
                transform.position = Vector3.Lerp(start, target, curve.Evaluate(time / duration));
                yield return null;
            }
            transform.position = target;
        }
    }
}
