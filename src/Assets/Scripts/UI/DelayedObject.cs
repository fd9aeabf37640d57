/*
 * Hides the target GameObject on each enable and shows it again after Delay seconds of unscaled
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class DelayedObject : MonoBehaviour
    {
        public float Delay = 3f;
        public GameObject GameObject;

        private void OnEnable()
        {
            GameObject.SetActive(false);
            StartCoroutine(CountdownCoroutine(Delay));
        }
        private IEnumerator CountdownCoroutine(float duration)
        {
            yield return new WaitForSecondsRealtime(duration);
            GameObject.SetActive(true);
        }
    }
}
