/*
 * Plays a click sound and opens the window named by WindowID. The shop opens on the Coins tab when
 * the free-offer timer has expired or isn't running, otherwise on Offers, logging that tab and the
 * current screen for analytics. Other windows open through WindowManager, with a close callback
 * only when OnCloseAction is set.
 */
namespace Assets.Scripts.Core.View.Window
{
	using ExternalAssets.DorlaVia.View.Window;
	using Scripts.Data;
	using Scripts.Timers;
	using UnityEngine;
	using UnityEngine.UI;
	using DorlaVia.Timer;
	using DorlaVia.Utils;
	using Scripts.Utils.Analytics;
	using Scripts.Windows;


	public class OpenWindowButton : MonoBehaviour
	{
		public WindowID      WindowID;
		public MyCloseEvent  OnCloseAction;
		private Button       _button;


		private void Awake()
		{
			_button = GetComponent<Button>();
		}


		private void OnEnable()
		{
			// Adding here and removing in OnDisable keeps one listener attached however often the
			// object is toggled.
			_button.onClick.AddListener(OnClickListener);
		}


		private void OnDisable()
		{
			_button.onClick.RemoveListener(OnClickListener);
		}


		private void OnClickListener()
		{
			SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

			if (WindowID == WindowID.ShopWindow)
			{
				if (Singleton<TimerManager>.Instance.tm.IsTimerExpired(FreeOfferTimerController.FreeOfferTimerID) ||
				    !Singleton<TimerManager>.Instance.tm.IsTimerRunning(FreeOfferTimerController.FreeOfferTimerID))
				{
					Singleton<GAWrapper>.Instance.LogShopScreenShow(
						NewShopWindowController.Tab.Coins.ToString(),
						Game.ScreenMgr.CurrentScreenID);

					Game.WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
				}
				else
				{
					Singleton<GAWrapper>.Instance.LogShopScreenShow(
						NewShopWindowController.Tab.Offers.ToString(),
						Game.ScreenMgr.CurrentScreenID);
					Game.WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
				}
			}
			else if (OnCloseAction != null)
			{
				Singleton<WindowManager>.Instance.OpenWindow(WindowID, null, null, OnCloseCallEvent, null);
			}
			else
			{
				Singleton<WindowManager>.Instance.OpenWindow(WindowID, null, null, null, null);
			}
		}


		private void OnCloseCallEvent(WindowDetail detail, object result)
		{
			// OnCloseAction is public, so it may have been cleared while the window was open.
			if (OnCloseAction != null)
			{
				OnCloseAction.Invoke(detail, result);
			}
		}
	}
}
