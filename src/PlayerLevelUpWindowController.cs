/*
 * Plays the player level-up sequence. PrepareToOpenWindow reads the level from the open context,
 * subscribes it, plays a sound, logs it, fetches the level reward, hides the reward widgets and
 * starts DelayedAddReward. That coroutine waits Delay seconds, then reveals up to two rewards and
 * credits each to Currency. It shows the new-slot label on unlock levels, then shows Continue or,
 * without a Continue button, closes the window by itself. Click listeners are added in OnEnable
 * and removed in OnDisable, so a reopened window keeps a single listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Playfab;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using TMPro;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.Managers;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Utils.Firebase;

public class PlayerLevelUpWindowController : DefaultWindowController
{
	public Button ContinueButton;
	public TextMeshProUGUI newLevel;
	public float Delay = 5f;
	public CurrencyDisplayWithLabel Reward1;
	public CurrencyDisplayWithLabel Reward2;
	public TextMeshProUGUI newSlot;
	public CurrencyAmount[] reward;
	
	private int _level;
	
	private void OnEnable()
	{
		if (ContinueButton != null)
		{
			ContinueButton.onClick.AddListener(OnCloseClick);
		}
	}
	
	private void OnDisable()
	{
		if (ContinueButton != null)
		{
			ContinueButton.onClick.RemoveListener(OnCloseClick);
		}
	}

	protected override internal void PrepareToOpenWindow(object content)
	{
		// Convert.ToInt32 throws on content it cannot convert, and a null context gives level 0.
		_level = Convert.ToInt32(content);
		Singleton<PlayfabManager>.Instance.Player.SubscribeLevel(_level);
		newLevel.text = _level.ToString();
		
		SoundManager.PlaySFX(SoundModel.Instance.PlayerUpgradeComplete);
		FirebaseManager.LogPlayerLevelUp(_level.ToString());

		// Overwrites the public reward array on every open.
		reward = Singleton<PlayfabManager>.Instance.Player.GetLevelReward(_level);
		// The rewards, the slot label and Continue start hidden (the window is reused) and show
		// one by one; the slot label only for levels listed in ActiveCardLevelUnlock.
		Reward1.gameObject.SetActive(false);
		Reward2.gameObject.SetActive(false);
		if(ContinueButton)
			ContinueButton.gameObject.SetActive(false);
		if(newSlot)
			newSlot.gameObject.SetActive(false);
		StartCoroutine(DelayedAddReward());
	}

	/// <summary>
	/// True when _level appears anywhere in ActiveCardLevelUnlock.
	/// </summary>
	private bool GetNewSlotReady()
	{
		var newSlotIndexes = CardUpgradeConstants.ActiveCardLevelUnlock;
		foreach(var index in newSlotIndexes)
			if(index == _level)
				return true;

		return false;
	}

	private IEnumerator DelayedAddReward()
	{
		const float delayPerObject = 1f;
		
		// With the default Delay of 5, two rewards and a new slot, Continue appears after 5 + 1 +
		// 1 + 1 = 8 seconds.
		yield return new WaitForSeconds(Delay);
			
		// Only the first two reward entries are shown and credited.
		if(reward.Length > 0)
		{
			Reward1.SetCurrency(reward[0]);
			Reward1.gameObject.SetActive(true);
	
			// Each reward is credited as it appears, from its widget's screen position.
			Currency.Instance.AddCurrency(reward[0], Reward1.transform.position);
			yield return new WaitForSeconds(delayPerObject);
		}
		
		if(reward.Length > 1)
		{
			Reward2.SetCurrency(reward[1]);
			Reward2.gameObject.SetActive(true);
			Currency.Instance.AddCurrency(reward[1], Reward2.transform.position);
			yield return new WaitForSeconds(delayPerObject);
		}

		if(newSlot && GetNewSlotReady())
		{
			newSlot.gameObject.SetActive(true);
			yield return new WaitForSeconds(delayPerObject);
		}

		if(ContinueButton)
			ContinueButton.gameObject.SetActive(true);
		else
		{
			// Without a Continue button, the window stays open 10 more seconds before closing
			// itself.
			yield return new WaitForSeconds(delayPerObject * 10);
			CloseWindow();
		}
	}
	
	private void OnCloseClick()
	{
		SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
		CloseWindow();
	}
}
