/*
 * Shows a window offering a reward for updating the app. Enabling it wires the update button and
 * shows the configured reward amount with a leading plus sign. A click requests the update reward
 * through the PlayFab manager, then opens this application's store page.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Extensions;


using DorlaVia.Utils;


using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Utils.Analytics;

namespace Assets.Scripts.Windows
{
    public class UpdateVersionWindowController : PuppetBaseWindowController
    {
        [Space(10)]
        public Button UpdateAppButton;
        public TextMeshProUGUI Display;

        void OnEnable()
        {
            // The listener is added on enable and removed on disable, so repeated showings never
            // stack duplicate click handlers.
            UpdateAppButton.onClick.AddListener(OnUpdateAppClicked);
            
            this.Display.text = "+" + GlobalData.ApplicationDataLoaded.RewardUpdate;
        }

        void OnDisable()
        {
            UpdateAppButton.onClick.RemoveListener(OnUpdateAppClicked);
        }

        protected override internal void PrepareToOpenWindow(object context)
        {
           
        }

        void OnUpdateAppClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            Singleton<PlayfabManager>.Instance.RequestAppUpdateReward();
            Application.OpenURL("market://details?id=" + Application.identifier);
        }
    }
}
