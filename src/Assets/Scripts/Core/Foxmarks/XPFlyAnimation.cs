using System;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Core.Foxmarks
{
    /// <summary>
    /// Gained XP flying to the player's level display. It shows the amount, moves from the start
    /// to the target in Duration seconds, then reports the end and removes itself.
    /// </summary>
    public class XPFlyAnimation : MonoBehaviour
    {
        public TextMeshProUGUI AmountText;
        public float Duration = 1f;

        private Vector3 _from;
        private Vector3 _to;
        private Action _onFinished;
        private float _time;

        public void Initialize(int amount, Vector3 from, Vector3 to, Action onFinished)
        {
            _from = from;
            _to = to;
            _onFinished = onFinished;
            _time = 0f;
            transform.position = from;
            if (AmountText != null)
            {
                AmountText.text = "+" + amount;
            }
        }

        private void Update()
        {
            _time += Time.deltaTime;
            float progress = Duration > 0f ? Mathf.Clamp01(_time / Duration) : 1f;
            transform.position = Vector3.Lerp(_from, _to, progress);
            if (progress >= 1f)
            {
                if (_onFinished != null)
                {
                    _onFinished();
                }
                _onFinished = null;
                Destroy(gameObject);
            }
        }
    }
}
