/*
 * Tracks a frame-time charge toward a maximum for an assigned ability and reports changes through
 * two signals. One fires when Initialize sets the ability and maximum. The other fires whenever
 * the charge advances, becomes ready or is reset. Callers call Initialize, then Charge once per
 * frame, and Restart to empty it.
 */
using Assets.Scripts.Objects.Ability;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Utils {
	public class AbilityCharger : MonoBehaviour {
		[SerializeField]
		private float _maxTime;
		public float MaxTime {
			get { return _maxTime; }
			private set { _maxTime = value; }
		}

		[SerializeField]
		private float _currentTime;
		public float CurrentTime {
			get { return _currentTime; }
			private set { _currentTime = value; }
		}

		public float Progress
		{
			get { 
				return _currentTime / MaxTime; } 
		}

		private Signal<AbilityCharger> _onChargeUpdateSignal = new Signal<AbilityCharger>();
		public Signal<AbilityCharger> OnChargeUpdateSignal {
			get { return _onChargeUpdateSignal; }
		}

		private Signal<AbilityCharger> _onAbilityChangeSignal = new Signal<AbilityCharger>();
		public Signal<AbilityCharger> OnAbilityChangeSignal {
			get { return _onAbilityChangeSignal; }
		}

		public Ability Ability { get; private set; }

		public bool Ready;

		private void Start()
		{
			Ready = false;
		}

		public void Initialize(Ability ability, float maxTime)
		{
			Ability = ability;
			MaxTime = maxTime;
			_onAbilityChangeSignal.Dispatch(this);
		}

		public void Charge()
		{
			// CurrentTime can overshoot MaxTime by up to one frame's delta. Ready is set on the
			// first call after the maximum is reached, and the signal fires once for that change.
			if (CurrentTime < MaxTime)
			{
				CurrentTime += Time.deltaTime;
				_onChargeUpdateSignal.Dispatch(this);
			}
			else if (!Ready)
			{
				Ready = true;
				_onChargeUpdateSignal.Dispatch(this);
			}
		}

		public void Finish(int delay = 0)
		{
			// Sets the charge to MaxTime minus delay seconds, floored at zero, so max 5 and delay
			// 2 gives 3. It dispatches no signal and leaves Ready unchanged.
			CurrentTime = Mathf.Max(_maxTime - delay, 0);
		}

		public void Restart()
		{
			Ready = false;
			CurrentTime = 0;
			_onChargeUpdateSignal.Dispatch(this);
		}
	}
}
