/*
 * Runs the three buttons that let the player swap adjacent active cards during a match: first and
 * second, second and third, third and fourth. A limited count of swaps is reset from
 * ApplicationDataLoaded.BaseSwitchesCount at Start and at each battle start, and each click spends
 * one. At zero, a click opens the switch offer window instead, and switches bought there are added
 * when it closes. Button visibility follows which active slots are occupied and whether the
 * manager currently shows turn controls. It is refreshed on the player controller's team updates.
 */
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class SwitchControlls : MonoBehaviour
    {
        public LevelTeamController playerController;
        public Button Switch12;
        public Button Switch23;
        public Button Switch34;

        public TextMeshProUGUI Switch12Num;
        public TextMeshProUGUI Switch23Num;
        public TextMeshProUGUI Switch34Num;

        public GameObject Shadow12;
        public GameObject Shadow23;
        public GameObject Shadow34;

        MatchManager manager;

        /// <summary>
        /// Starts true so the buttons can show before the manager first reports on turn controls.
        /// </summary>
        bool _showed = true;

        int _SwitchesLeft = 3;

        /// <summary>
        /// Created by Init at battle start, passed into the offer window and replaced by the
        /// window's response, so offer state carries across purchases within one battle.
        /// </summary>
        SwitchOfferWindowController.SwitchOfferInfo _info;

        private void Start()
        {
            _SwitchesLeft = ApplicationDataLoaded.BaseSwitchesCount;
        }

        private void OnEnable()
        {
            if (Switch12)
                Switch12.onClick.AddListener(Switch12Clicked);

            if (Switch23)
                Switch23.onClick.AddListener(Switch23Clicked);

            if (Switch34)
                Switch34.onClick.AddListener(Switch34Clicked);

            // Listening on the manager needs playerController to already have one at enable time;
            // the manager is stored so OnDisable unsubscribes from the same instance.
            if (playerController)
            {
                playerController.UpdateActiveTeam.AddListener(UpdateVisible);
                if (playerController.Manager)
                {
                    manager = playerController.Manager;
                    manager.OnShowTurnControl.AddListener(ShowControls);
                    manager.OnStartBattle.AddListener(Init);
                }
            }
            else
            {
                Debug.LogError("Not set playerController");
            }
        }

        private void OnDisable()
        {
            if (Switch12)
                Switch12.onClick.RemoveListener(Switch12Clicked);

            if (Switch23)
                Switch23.onClick.RemoveListener(Switch23Clicked);

            if (Switch34)
                Switch34.onClick.RemoveListener(Switch34Clicked);

            if (playerController)
            {
                playerController.UpdateActiveTeam.RemoveListener(UpdateVisible);
            }

            if (manager)
            {
                manager.OnShowTurnControl.RemoveListener(ShowControls);
                manager.OnStartBattle.RemoveListener(Init);
                manager = null;
            }
        }

        public void Init()
        {
            _SwitchesLeft = ApplicationDataLoaded.BaseSwitchesCount;
            _info = new SwitchOfferWindowController.SwitchOfferInfo();
        }

        void ShowControls(bool show)
        {
            _showed = show;
            UpdateVisible();
        }

        public void UpdateVisible()
        {
            if (_showed)
            {
                // Moving to the last sibling draws the buttons above the other UI under the same
                // parent.
                gameObject.transform.SetAsLastSibling();
            }

            if (playerController.Manager)
            {
                manager = playerController.Manager;
                if (manager)
                {
                    manager.OnShowTurnControl.AddListener(ShowControls);
                }
            }

            if (playerController.ActiveCardsSlots != null && _showed)
            {
                bool[] active = new bool[4];
                for (int i = 0; i < active.Length; i++)
                {
                    // A slot counts only if the array reaches that index, the entry is set and the
                    // slot is occupied; with slots 0 to 2 occupied, the first two buttons show and
                    // the third hides.
                    active[i] = playerController.ActiveCardsSlots.Length > i &&
                                playerController.ActiveCardsSlots[i] != null &&
                                playerController.ActiveCardsSlots[i].Occupied;
                }

                if (Switch12)
                   Switch12.gameObject.SetActive(active[0] && active[1]);

                if (Switch23)
                    Switch23.gameObject.SetActive(active[1] && active[2]);

                if (Switch34)
                    Switch34.gameObject.SetActive(active[2] && active[3]);
            }
            else
            {
                // Hidden turn controls or a missing slot array hide all three buttons.
                if (Switch12)
                    Switch12.gameObject.SetActive(false);

                if (Switch23)
                    Switch23.gameObject.SetActive(false);

                if (Switch34)
                    Switch34.gameObject.SetActive(false);
            }

            // A count of zero or less shows "+" and the shadows, marking that a click will open
            // the offer window instead of swapping.
            var empty = _SwitchesLeft <= 0;
            var text = !empty ? _SwitchesLeft.ToString() : "+";

            if (Switch12Num)
                Switch12Num.text = text;

            if (Switch23Num)
                Switch23Num.text = text;

            if (Switch34Num)
                Switch34Num.text = text;

            if (Shadow12)
                Shadow12.SetActive(empty);

            if (Shadow23)
                Shadow23.SetActive(empty);

            if (Shadow34)
                Shadow34.SetActive(empty);
        }

        private void Switch12Clicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // The count drops before the swap; this handler does not refresh the labels itself, so
            // they change on the next UpdateVisible.
            if (_SwitchesLeft > 0)
            {
                _SwitchesLeft--;
                Switch(0, 1);
            }
            else
            {
                BuySwitches();
            }
        }

        private void Switch23Clicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            if (_SwitchesLeft > 0)
            {
                _SwitchesLeft--;
                Switch(1, 2);
            }
            else
            {
                BuySwitches();
            }
        }

        private void Switch34Clicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            if (_SwitchesLeft > 0)
            {
                _SwitchesLeft--;
                Switch(2, 3);
            }
            else
            {
                BuySwitches();
            }
        }

        private void Switch(int index1, int index2)
        {
            if (playerController)
            {
                playerController.SwitchActiveCards(index1, index2, true);
            }
        }

        private void BuySwitches()
        {
            global::DorlaVia.Utils.Singleton<WindowManager>.Instance.OpenWindow(
                WindowID.SwitchOfferWindow,
                null,
                _info,
                OnCloseShop);
        }

        private void OnCloseShop(WindowDetail window, object response)
        {
            // Only a SwitchOfferInfo response is taken; anything else, null included, leaves the
            // count and the stored info as they were.
            if (response is SwitchOfferWindowController.SwitchOfferInfo)
            {
                _info = (SwitchOfferWindowController.SwitchOfferInfo)response;
                // A response with no bought switches is still stored, but the count and the view
                // stay unchanged.
                if (_info.BoughtSwitches > 0)
                {
                    _SwitchesLeft += _info.BoughtSwitches;
                    UpdateVisible();
                }
            }
        }
    }
}
