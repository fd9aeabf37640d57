/*
 * Drives a player from Unity's Input Manager. Each tick it reads one horizontal axis and three
 * buttons and writes them into the player's controls. Input names are built from prefixes,
 * optionally with the input channel appended, and are cached. They are rebuilt on initialization
 * or whenever InputChannel is assigned.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer
{
	[CreateAssetMenu(fileName = "ManualBrain", menuName = "DorlaVia/PlayerAI/Manual Brain")]
	public class ManualBrain : BaseSoccerBrain
	{
		/// <summary>
		/// NonSerialized, so it is false after loading and Think builds the names lazily if
		/// Initialize was never called.
		/// </summary>
		[NonSerialized] private bool _initialized;
		[NonSerialized] private string _abilityActionName;
		[NonSerialized] private string _jumpActionName;
		[NonSerialized] private string _moveActionName;
		[NonSerialized] private string _kickActionName;

		[SerializeField]
		private int _inputChannel = 1;

		public string HorizontalAxisPrefix = "Horz";
		public string VerticalAxisPrefix = "Jump";
		public string KickInputPrefix = "Fire";
		public string AbilityInputPrefix = "Ability";

		public bool AddChannelSuffix = true;

		public int InputChannel
		{
			get { return _inputChannel; }
			// Assigning the channel rebuilds the cached names immediately. Changing a prefix or
			// AddChannelSuffix takes effect only on the next rebuild.
			set
			{
				_inputChannel = value;
				UpdateActionNames();
			}
		}
	
		public override void Initialize(IPlayerInteligence playerInteligence, params object[] additionalData)
		{
			Initialize();
		}

		public override void Think(IPlayerInteligence playerInteligence, params object[] additionalData)
		{
			if (!_initialized)
			{
				Initialize();
			}

			var moveAction = Input.GetAxisRaw(_moveActionName);
			// Only the sign of the axis matters; exactly zero means neither direction.
			var moveLeft = moveAction < 0;
			var moveRight = moveAction > 0;
			// Jump is true while the button is held, but kick and ability are true only on the
			// frame the button goes down.
			playerInteligence.PlayerControls.SetAll(moveLeft, moveRight, Input.GetButton(_jumpActionName), Input.GetButtonDown(_kickActionName), Input.GetButtonDown(_abilityActionName));
		}

		private void Initialize()
		{
			UpdateActionNames();
			_initialized = true;
		}

		private void UpdateActionNames()
		{
			if (AddChannelSuffix)
			{
				// With channel 1 and default prefixes the names become "Horz1", "Jump1", "Fire1"
				// and "Ability1".
				_moveActionName = string.Format("{0}{1}", HorizontalAxisPrefix, InputChannel);
				_jumpActionName = string.Format("{0}{1}", VerticalAxisPrefix, InputChannel);
				_kickActionName = string.Format("{0}{1}", KickInputPrefix, InputChannel);
				_abilityActionName = string.Format("{0}{1}", AbilityInputPrefix, InputChannel);
			}
			else
			{
				_moveActionName = HorizontalAxisPrefix;
				_jumpActionName = VerticalAxisPrefix;
				_kickActionName = KickInputPrefix;
				_abilityActionName = AbilityInputPrefix;
			}
		}
	}
}
