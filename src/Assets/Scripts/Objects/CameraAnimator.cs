/*
 * Zooms the camera toward the winning player and can undo it. StartWinAnim disables the Animator
 * so it cannot overwrite the transform, and mirrors the X offset and Z rotation for the right-hand
 * player. It then starts a coroutine that lerps size, rotation and position over WinAnimLen
 * seconds. ResetCamera stops that coroutine and restores the resting size and pose, along with the
 * unmirrored values saved in Start.
 */
using System.Collections;
using Assets.Scripts.Objects.Player;
using UnityEngine;


namespace Assets.Scripts.Objects
{
	public class CameraAnimator : MonoBehaviour
	{
		[Space]
		public float WinAnimLen = 2f;
		public float WinAnimCamEndSize = 1.7f;
		public float WinAnimXOffset = 1.5f;
		public float WinAnimYOffset = .8f;
		public float WinAnimZRotation;

		public bool Reversed;
		
		public PlayerController Player1;
		public PlayerController Player2;

		public Camera MainCamera;
		public Animator CamAnimator;

		/// <summary>
		/// Saved in Start so the mirroring can be undone. ResetCamera must run between wins,
		/// because a second right-side win would negate the offset back to positive.
		/// </summary>
		private float _defaultXOffset;
		private float _defaultZRotation;

		private void Start()
		{
			_defaultXOffset = WinAnimXOffset;
			_defaultZRotation = WinAnimZRotation;
		}


		public void StartWinAnim (bool rightPlayer) {
			Reversed = rightPlayer;
			if (CamAnimator != null)
			{
				CamAnimator.enabled = false;
			}
			if (MainCamera != null)
			{
				PlayerController player = Reversed ? Player2 : Player1;
				WinAnimXOffset = Reversed ? -WinAnimXOffset : WinAnimXOffset;
				WinAnimZRotation = Reversed ? -WinAnimZRotation : WinAnimZRotation;
				StartCoroutine(ShowWinAnim(player));
			}
		}

		public void ResetCamera()
		{
			// A win animation still running would undo the reset.
			StopAllCoroutines();
			if (MainCamera != null)
			{
				MainCamera.orthographicSize = 4;
			}

			if (MainCamera != null)
			{
				MainCamera.transform.rotation = Quaternion.identity;
				MainCamera.transform.position = new Vector3(0, 0, -10);
			}

			WinAnimXOffset = _defaultXOffset;
			WinAnimZRotation = _defaultZRotation;
		}

		IEnumerator ShowWinAnim(PlayerController player)
		{
			float elapsedTime = 0;
			float startCamSize = MainCamera.orthographicSize;
			Quaternion startRotation = MainCamera.transform.rotation;
			Quaternion rotationTarget = Quaternion.Euler(0, 0, WinAnimZRotation);
			Vector3 startPosition = MainCamera.transform.position;
			// The camera keeps its depth (-10 at rest), in front of the player's plane.
			Vector3 target = new Vector3(player.transform.position.x + WinAnimXOffset, player.transform.position.y + WinAnimYOffset, startPosition.z);

			while (elapsedTime < WinAnimLen)
			{
				// With WinAnimLen 2 and 1.5 s elapsed, portion is 0.75. Size then moves 75% of the
				// way from its start (4 after a reset) toward 1.7, giving 2.275.
				float portion = elapsedTime / WinAnimLen;
				MainCamera.orthographicSize = Mathf.Lerp(startCamSize, WinAnimCamEndSize, portion);
				MainCamera.transform.rotation = Quaternion.Lerp(startRotation, rotationTarget, portion);
				MainCamera.transform.position = Vector3.Lerp(startPosition, target, portion);
				elapsedTime += Time.deltaTime;
				yield return null;
			}
		}

	}
}
