/*
 * Shows the player's name, level and XP progress bar from PlayfabManager, and animates XP gains.
 * While enabled it listens to the name, level and XP signals. AddXP adds the XP at once and spawns
 * an optional flying XP object. When that finishes, a coroutine fills the bar level by level and
 * pauses for a level-up window after each level. While the animation runs, _xpAnimationRunning
 * suppresses signal-driven refreshes, so the shown level and bar keep pace with the animation.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.Foxmarks;
using Assets.Scripts.Objects;
using Assets.Scripts.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProfileDisplay : MonoBehaviour
{
	public TextMeshProUGUI NameText;
	public TextMeshProUGUI LevelNumber;
	public Image ProgressFill;
	public Image ProgressFillAdditional;
	public GameObject XPFly;

	private bool _xpAnimationRunning;
	/// <summary>
	/// Prevents double registration, and prevents removing listeners that were never added.
	/// </summary>
	private bool _bListenerRegistered;
	private int _levelBeforeAnim;
	private float _progressBeforeAnim;
	private bool _openedLevelUp;

	private void OnEnable()
	{
		UpdateAll();
		Subscribe();
	}

	private void OnDisable()
	{
		// The XP fill coroutine stops here, so the next OnEnable's refresh is not skipped.
		_xpAnimationRunning = false;
		Unsubscribe();
	}

	private void Subscribe()
	{
		if (!_bListenerRegistered)
		{
			_bListenerRegistered = true;
			PlayfabManager.Instance.SignalOnPlayerInfoLoaded.AddListener(UpdateName);
			PlayfabManager.Instance.Player.SignalOnLevelChanged.AddListener(UpdateLevel);
			PlayfabManager.Instance.Player.SignalOnXPChanged.AddListener(UpdateProgress);
		}
	}

	private void Unsubscribe()
	{
		if (_bListenerRegistered)
		{
			_bListenerRegistered = false;
			// Removal is skipped when no manager instance exists.
			if (PlayfabManager.Instance != null)
			{
				PlayfabManager.Instance.SignalOnPlayerInfoLoaded.RemoveListener(UpdateName);
				PlayfabManager.Instance.Player.SignalOnLevelChanged.RemoveListener(UpdateLevel);
				PlayfabManager.Instance.Player.SignalOnXPChanged.RemoveListener(UpdateProgress);
			}
		}
	}

	void UpdateAll()
	{
		UpdateName();
		UpdateProgress();
		UpdateLevel();
	}

	/// <summary>
	/// The xp argument is ignored and the fill is read from the player's current progress, which
	/// lets this method serve as the XP-change listener.
	/// </summary>
	void UpdateProgress(int xp = -1)
	{
		if (ProgressFill && !_xpAnimationRunning)
		{
			ProgressFill.fillAmount = PlayfabManager.Instance.Player.GetProgressInLevel();
		}
	}

	void UpdateLevel()
	{
		if (_xpAnimationRunning)
		{
			return;
		}
		// zatem se neukaze novy level po ziskani xp ale az po animaci naber xp
		if (LevelNumber)
		{
			LevelNumber.text = PlayfabManager.Instance.Player.Level.ToString();
		}
	}

	void CheckLevelUp()
	{
		// A result of -1 opens no window. Otherwise _openedLevelUp stays true until the window's
		// close callback clears it, and the coroutine waits on that flag.
		int level = PlayfabManager.Instance.Player.FirstUnsubscribeLevel();
		if (level != -1)
		{
			WindowManager.Instance.OpenWindow(WindowID.PlayerLevelUpWindow, null, level, OnCloseLevelUp, null);
			_openedLevelUp = true;
		}
	}

	private void OnCloseLevelUp(WindowDetail detail, object context)
	{
		_openedLevelUp = false;
	}

	/// <summary>
	/// Matches the level signal's int parameter, ignores it and reads the level from the player.
	/// </summary>
	void UpdateLevel(int level)
	{
		UpdateLevel();
	}

	void UpdateName()
	{
		if (NameText)
		{
			NameText.text = PlayfabManager.Instance.PlayerName;
		}
	}

	public void AddXP(int amount, Vector3 startPosition)
	{
		_xpAnimationRunning = true;
		// The level is captured before the XP is added, because adding XP can raise Player.Level
		// and the coroutine counts the levels gained from the difference.
		_levelBeforeAnim = PlayfabManager.Instance.Player.Level;
		PlayfabManager.Instance.Player.XP += amount;
		if (XPFly)
		{
			var flyingObj = Instantiate(XPFly, transform.parent);
			var flyInstance = flyingObj.GetComponent<XPFlyAnimation>();
			if (flyInstance)
			{
				// The flying object travels from startPosition to the level label's world position
				// and calls FinishedAnimationXP when it arrives.
				flyInstance.Initialize(amount, startPosition,
					LevelNumber.GetComponent<RectTransform>().position, FinishedAnimationXP);
				flyInstance.transform.SetAsLastSibling(); //dany XP i bude nad nami na liste
				flyInstance.transform.localPosition = Vector3.zero;
				_progressBeforeAnim = ProgressFill.fillAmount;
			}
			else
			{
				// Without an XPFlyAnimation component the copy is discarded and the bar animation
				// starts at once.
				Destroy(flyingObj.gameObject);
				FinishedAnimationXP();
			}
		}
		else
		{
			FinishedAnimationXP();
		}
	}

	void FinishedAnimationXP()
	{
		StartCoroutine(AddingProgressAnimation());
	}


	/*
	 * Animation Fill Xp image and change level as we go
	 */
	IEnumerator AddingProgressAnimation()
	{
		// Example: level 4 before and 6 after gives two full-bar passes, then one fill to the new
		// in-level progress.
		int levelsGained = PlayfabManager.Instance.Player.Level - _levelBeforeAnim;
		float actualprogress = PlayfabManager.Instance.Player.GetProgressInLevel();

		float helpTime = 0;

		if (ProgressFillAdditional)
		{
			ProgressFillAdditional.gameObject.SetActive(true);
		}

		while (levelsGained > 0)
		{
			if (ProgressFillAdditional)
			{
				ProgressFillAdditional.fillAmount = 1f;
			}

			var beforeProgress = ProgressFill.fillAmount;
			helpTime = 0f;
			// helpTime advances by frame time, so each fill takes about one second; Lerp clamps at
			// 1, so the last frame lands exactly on the target.
			while (helpTime <= 1f)
			{
				helpTime += Time.deltaTime;
				ProgressFill.fillAmount = Mathf.Lerp(beforeProgress, 1f, helpTime);
				yield return null;
			}

			// here we gonna catch level up if it is available 
			CheckLevelUp();
			// Waits for the level-up window to close before the bar is reset.
			while (_openedLevelUp)
			{
				yield return null;
			}

			ProgressFill.fillAmount = 0f;
			levelsGained--;
			// Steps through the intermediate levels: at level 6 with two gained, the first pass
			// shows 5 and the second shows 6.
			LevelNumber.text = (PlayfabManager.Instance.Player.Level - levelsGained).ToString();
		}

		if (ProgressFillAdditional)
		{
			// The additional fill jumps to the final progress while the main fill catches up to
			// it.
			ProgressFillAdditional.fillAmount = actualprogress;
		}
		helpTime = 0f;
		var beforeLerp = ProgressFill.fillAmount;
		while (helpTime <= 1f)
		{
			helpTime += Time.deltaTime;
			ProgressFill.fillAmount = Mathf.Lerp(beforeLerp, actualprogress, helpTime);
			yield return null;
		}

		if (ProgressFillAdditional)
		{
			ProgressFillAdditional.gameObject.SetActive(false);
		}
		// The flag is cleared first so the refreshes apply. The last CheckLevelUp opens any
		// level-up window still pending, including when the loop never ran.
		_xpAnimationRunning = false;
		UpdateProgress();
		UpdateLevel();
		CheckLevelUp();
	}
}
