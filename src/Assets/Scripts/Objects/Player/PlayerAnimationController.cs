/*
 * Drives a character's Animator from gameplay state and decides when head tracking through
 * LookAt2DController may run. Awake hashes the configured parameter names once; an empty name
 * leaves that ID at -1, and its setter then logs a warning instead of writing. The boolean state
 * setters store their flag, write the matching parameter where one exists, and end with
 * UpdateEnabledStates. That method disables head tracking while a gesture plays and copies
 * IsAnimating onto Animator.enabled. The setters depend on Awake having already fetched the
 * Animator.
 */
using System;
using UnityEngine;
using Assets.Scripts.Core.Graphic;
using Object = System.Object;

namespace Assets.Scripts.Objects.Player
{
    [RequireComponent(typeof(Animator))]
    public class PlayerAnimationController : MonoBehaviour
    {
        [Header("BallFollowing")]
        public LookAt2DController LookAt2DController;

        [Header("Controls")]
        [SerializeField] private bool _isHeadTracking = true;
        [SerializeField] private bool _isAnimating = true;
        [SerializeField] private bool _isSad;
        [SerializeField] private bool _isWaving;
        [SerializeField] private bool _isWavingHappy;
        [SerializeField] private bool _isDead;

        public bool IsSad { get { return _isSad; } set { SetSad(value); } }

        public bool IsWaving { get { return _isWaving; } set { SetWave(value); } }

        public bool IsWavingHappy { get { return _isWavingHappy; } set { SetWaveHappy(value); } }

        public bool IsDead { get { return _isDead; } set { SetDead(value); } }

        public bool IsHeadTracking { get { return _isHeadTracking; } set { SetHeadTracking(value); } }

        public bool IsAnimating { get { return _isAnimating; } set { SetAnimating(value); } }

        public float AbsSpeedX { set { SetSpeedX(value); } }

        public float SpeedY { set { SetSpeedY(value); } }

        [Header("Animation parameters")]
        public string AbsSpeedXParam = "absSpeedX";
        public string SpeedYParam = "speedY";
        public string SadParam = "sad";
        public string WavingParam = "wave";
        public string WavingHappyParam = "waveHappy";
        /// <summary>
        /// These two are hashed at field initialization, not in Awake, and are written without the
        /// -1 check the string-named parameters get.
        /// </summary>
        public int DeadParam = Animator.StringToHash("dead");
        public int AltDeathParam = Animator.StringToHash("useAltDeath");

        private Animator _animator;
        /// <summary>
        /// -1 marks a parameter whose name was left empty; the setters test for it before touching
        /// the animator.
        /// </summary>
        private int _absSpeedXID = -1;
        private int _speedYID = -1;
        private int _sadID = -1;
        private int _wavingID = -1;
        private int _wavingHappyID = -1;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            if (!string.IsNullOrEmpty(AbsSpeedXParam))
            {
                _absSpeedXID = Animator.StringToHash(AbsSpeedXParam);
            }
            if (!string.IsNullOrEmpty(SpeedYParam))
            {
                _speedYID = Animator.StringToHash(SpeedYParam);
            }
            if (!string.IsNullOrEmpty(SadParam))
            {
                _sadID = Animator.StringToHash(SadParam);
            }
            if (!string.IsNullOrEmpty(WavingParam))
            {
                _wavingID = Animator.StringToHash(WavingParam);
            }
            if (!string.IsNullOrEmpty(WavingHappyParam))
            {
                _wavingHappyID = Animator.StringToHash(WavingHappyParam);
            }
        }

        /// <summary>
        /// Each flag is stored only if its parameter exists and the animator is present; otherwise
        /// the old flag value is kept. UpdateEnabledStates still runs either way.
        /// </summary>
        public void SetStates(bool isSad, bool isWaving, bool isWavingHappy)
        {
            if (_animator != null)
            {
                if (_sadID != -1)
                {
                    _isSad = isSad;
                    _animator.SetBool(_sadID, _isSad);
                }
                else
                {
                    Debug.LogWarning("Either \"Sad\" parmeter is not found or animator reference is null!");
                }
                if (_wavingID != -1)
                {
                    _isWaving = isWaving;
                    _animator.SetBool(_wavingID, _isWaving);
                }
                else
                {
                    Debug.LogWarning("Either \"Waving\" parmeter is not found or animator reference is null!");
                }
                if (_wavingHappyID != -1)
                {
                    _isWavingHappy = isWavingHappy;
                    _animator.SetBool(_wavingHappyID, _isWavingHappy);
                }
                else
                {
                    Debug.LogWarning("Either \"WavingHappy\" parmeter is not found or animator reference is null!");
                }
            }
            UpdateEnabledStates();
        }

        /// <summary>
        /// Speed setters change no flags, so they skip UpdateEnabledStates.
        /// </summary>
        private void SetSpeedX(float value)
        {
            if (_absSpeedXID != -1 && _animator != null)
            {
                _animator.SetFloat(_absSpeedXID, value);
            }
            else
            {
                Debug.LogWarning("Either \"SpeedXParam\" parmeter is not found or animator reference is null!");
            }
        }

        private void SetSpeedY(float value)
        {
            if (_speedYID != -1 && _animator != null)
            {
                _animator.SetFloat(_speedYID, value);
            }
            else
            {
                Debug.LogWarning("Either \"SpeedYParam\" parmeter is not found or animator reference is null!");
            }
        }

        /// <summary>
        /// When the parameter or animator is missing, _isSad keeps its old value, so the
        /// head-tracking decision uses that value.
        /// </summary>
        private void SetSad(bool value)
        {
            if (_sadID != -1 && _animator != null)
            {
                _isSad = value;
                _animator.SetBool(_sadID, _isSad);
            }
            else
            {
                Debug.LogWarning("Either \"Sad\" parmeter is not found or animator reference is null!");
            }
            UpdateEnabledStates();
        }

        private void SetWave(bool value)
        {
            if (_wavingID != -1 && _animator != null)
            {
                _isWaving = value;
                _animator.SetBool(_wavingID, _isWaving);
            }
            else
            {
                Debug.LogWarning("Either \"Waving\" parmeter is not found or animator reference is null!");
            }
            UpdateEnabledStates();
        }

        private void SetWaveHappy(bool value)
        {
            if (_wavingHappyID != -1 && _animator != null)
            {
                _isWavingHappy = value;
                _animator.SetBool(_wavingHappyID, _isWavingHappy);
            }
            else
            {
                Debug.LogWarning("Either \"WavingHappy\" parmeter is not found or animator reference is null!");
            }
            UpdateEnabledStates();
        }

        /// <summary>
        /// SetDead has no guard of its own and needs _animator from Awake. Dying clears sad and
        /// both waves through SetStates and picks the alternate death about half the time; reviving
        /// does not restore those gestures.
        /// </summary>
        private void SetDead(bool value)
        {
            _isDead = value;
            _animator.SetBool(DeadParam, _isDead);
            if (value)
            {
                SetStates(false,false,false);
                _animator.SetBool(AltDeathParam, UnityEngine.Random.Range(0f, 1f) >= .5f);
            }
            UpdateEnabledStates();
        }

        private void SetAnimating(bool value)
        {
            _isAnimating = value;
            UpdateEnabledStates();
        }

        private void SetHeadTracking(bool value)
        {
            _isHeadTracking = value;
            UpdateEnabledStates();
        }

        /// <summary>
        /// Example: tracking on, animating on and waving gives gesturing true, so
        /// LookAt2DController is off. With animating off, no gesture plays and tracking stays on
        /// even while waving.
        /// </summary>
        private void UpdateEnabledStates()
        {
            if (LookAt2DController != null)
            {
                var gesturing = _isSad || _isWaving || _isWavingHappy || _isDead;
                LookAt2DController.enabled = _isHeadTracking && !(_isAnimating && gesturing);
            }
            if (_animator != null)
            {
                _animator.enabled = _isAnimating;
            }
        }
    }
}
