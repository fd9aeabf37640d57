/*
 * Opens the shop on TabToOpen when its button is clicked: inside a shop window it switches that
 * window's tab, elsewhere it logs a shop-show analytics event with the current screen ID and opens
 * a new shop.
 */
namespace Assets.Scripts.Core.View.Window
{
	using ExternalAssets.DorlaVia.View.Window;
	using DorlaVia.Utils;
	using Scripts.Utils.Analytics;
	using Scripts.Windows;
	using strange.extensions.implicitBind;
	using UnityEngine;
	using UnityEngine.UI;

	public class OpenShopWindowButton : MonoBehaviour
	{
		public bool                            InShop;
		public NewShopWindowController.Tab     TabToOpen;
		private Button                         _button;
		private NewShopWindowController        _shopWindow;


		private void Awake()
		{
			_button = GetComponent<Button>();
			if (InShop)
			{
				_shopWindow = GetComponentInParent<NewShopWindowController>();
			}
		}


		private void OnEnable()
		{
			_button.onClick.AddListener(OpenShopWindow);
		}


		private void OnDisable()
		{
			_button.onClick.RemoveListener(OpenShopWindow);
		}


		private void OpenShopWindow()
		{
			// With InShop set but no parent shop window found in Awake, this falls back to opening
			// a new shop.
			if (InShop && _shopWindow != null)
			{
				_shopWindow.SelectTab(TabToOpen, true);
			}
			else
			{
				Singleton<GAWrapper>.Instance.LogShopScreenShow(TabToOpen.ToString(), Game.ScreenMgr.CurrentScreenID);
				Game.WindowExt.ShowShop(TabToOpen);
			}
		}
	}
}
