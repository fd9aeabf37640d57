/*
 * Drives the free chest button from the shared offer period timer and the application-wide
 * FreeChestReady flag. OnEnable subscribes to the timer, the PlayFab load signal, the buttons and
 * the ready signal, then calls UpdateState so the view matches the current state at once;
 * OnDisable removes each subscription. A click either opens the shop or, when the chest is ready,
 * clears the flag, shows a loading view and asks PlayFab to add the chest. OnLoaded restores the
 * countdown once that load signal arrives. Changes are announced through the static
 * OnFreeChestChange signal.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using TMPro;

using DorlaVia.Utils;
using DorlaVia.Timer;
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;

namespace Assets.Scripts.Timers
{
public class FreeChestTimer : MonoBehaviour
{
    [Header("Usage")]
    public bool OpenShopWindowToClaim = false;

    [Header("References")]
    public Button OpenButton;
    public GameObject Info;
    public Button InfoButton;
    public TextMeshProUGUI TimerText;
    public GameObject TimerDisplay;
    public ActiveAnimationController ActiveAnimationController;
    public GameObject OpenChestObj;
    public GameObject LoadingChestObj;
    public Image Backgrnd;
    /// <summary>
    /// This is a shared timer taken in Awake and not owned here; OnEnable relies on Awake having
    /// set it.
    /// </summary>
    TimerController _timer;

    [Header("Chest Setup")]
    public ChestID ChestID;
    public ChestSecondaryID SecondaryID;
    public Image Chest1Image;
    public Color InactiveColor = Color.white;

    public int TutorialUnlockSeconds = 3600;

    public static string Timer1ID = "FreeChest1";

    static Signal _onFreeChestChange;
    /// <summary>
    /// The signal is created lazily. UpdateState and OnOpenClicked dispatch through the field, so
    /// nothing is sent until some code has read this property.
    /// </summary>
    public static Signal OnFreeChestChange
    {
        get
        {
            if(_onFreeChestChange == null)
            {
                _onFreeChestChange = new Signal();
            }

            return _onFreeChestChange;
        }
    }

    /// <summary>
    /// Mirrors the active state of Info, and reads as false when there is no Info object.
    /// </summary>
    bool showedInfo
    {
        get
        {
            if (Info == null)
            {
                return false;
            }

            return Info.activeSelf;
        }
        set
        {
            if (Info != null)
            {
                Info.SetActive(value);
            }
        }

    }

    void Awake()
    {
        _timer = OfferManager.PeriodTimerRef;
    }

    void OnEnable()
    {
        Singleton<PlayfabManager>.Instance.OnFreeChestLoaded.AddListener(OnLoaded);
        _timer.SignalOnTimerStateChange.AddListener(OnTimer1Changed);

        OpenButton.onClick.AddListener(OnOpenClicked);

        if(InfoButton)
        {
            InfoButton.onClick.AddListener(OnInfoClick);
        }

        GlobalData.ApplicationDataLoaded.SignalOnFreeChestReady.AddListener(UpdateState);
        UpdateState();
    }

    void OnDisable()
    {
        Singleton<PlayfabManager>.Instance.OnFreeChestLoaded.RemoveListener(OnLoaded);
        _timer.SignalOnTimerStateChange.RemoveListener(OnTimer1Changed);
        _timer.SignalOnTimeChange.RemoveListener(UpdateTime);

        OpenButton.onClick.RemoveListener(OnOpenClicked);

        if (InfoButton)
        {
            InfoButton.onClick.RemoveListener(OnInfoClick);
        }

        GlobalData.ApplicationDataLoaded.SignalOnFreeChestReady.RemoveListener(UpdateState);
    }

    void OnTimer1Changed(TimerController.TimerState state)
    {
        UpdateState();
    }

    void UpdateState()
    {
        Chest chest = SoccerCurrency.SoccerInstance.GetChest(ChestID, SecondaryID);

        int count = 0;
        if(_timer.State == TimerController.TimerState.Expired){count++;}
        // The ready flag, not the timer state, decides whether the open button or the countdown is
        // shown.
        if(GlobalData.ApplicationDataLoaded.FreeChestReady)
        {
            TimerDisplay.SetActive(false);
            if(ActiveAnimationController != null)
            {
                ActiveAnimationController.IsActive = true;
            }

            OpenButton.gameObject.SetActive(true);

            if(InfoButton)
            {
                InfoButton.gameObject.SetActive(false);
            }

            Chest1Image.color = Color.white;
        }
        else
        {
            TimerDisplay.SetActive(true);

            if(ActiveAnimationController != null)
            {
                ActiveAnimationController.IsActive = false;
            }

            OpenButton.gameObject.SetActive(false);

            if(InfoButton)
            {
                InfoButton.gameObject.SetActive(true);
            }

            Chest1Image.color = InactiveColor;
        }

        if(_timer.State == TimerController.TimerState.Running)
        {
            // Removing before adding keeps repeated UpdateState calls from stacking registrations.
            // The countdown text only ticks while the timer is running.
            _timer.SignalOnTimeChange.RemoveListener(UpdateTime);
            _timer.SignalOnTimeChange.AddListener(UpdateTime);
        }
        else
        {
            _timer.SignalOnTimeChange.RemoveListener(UpdateTime);
        }

        if (_onFreeChestChange != null) 
        {
            _onFreeChestChange.Dispatch ();
        }
    }

    public void UpdateTime(double remainingTime)
    {
        TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
    }

    /// <summary>
    /// The tutorial goes through the same path as a click, including the shop redirect.
    /// </summary>
    public void TutorialOpenChest()
    {
        OnOpenClicked();
    }

    void OnOpenClicked()
    {
        // In shop mode the click only opens the Chests tab and returns without dispatching the
        // change signal.
        if(OpenShopWindowToClaim)
        {
            WindowExt.ShowShop(NewShopWindowController.Tab.Chests);
            return;
        }

        Chest chest = SoccerCurrency.SoccerInstance.GetChest(ChestID, SecondaryID);

        if(GlobalData.ApplicationDataLoaded.FreeChestReady)
        {
            FirebaseManager.LogOpenedChests(ChestID.Free.ToString());   //Log opened chests
            TimerDisplay.SetActive (false);
            OpenChestObj.SetActive(false);
            LoadingChestObj.SetActive(true);
            Backgrnd.gameObject.SetActive(true);
            // The flag is cleared before the PlayFab request, so a second click while it is
            // loading does not request another chest.
            GlobalData.ApplicationDataLoaded.FreeChestReady = false;

            Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.FreeSlot, ChestID.Free, false, true, false, -1);
        }

        // The signal is dispatched even when the chest was not ready and nothing was claimed.
        if (_onFreeChestChange != null) 
        {
            _onFreeChestChange.Dispatch ();
        }
    }

    void OnInfoClick()
    {
        if (Info)
        {
            // Setting showedInfo already switches Info, so each click toggles its visibility.
            showedInfo = !showedInfo;
            Info.gameObject.SetActive(showedInfo);
        }
    }

    void OnLoaded()
    {
        // All three steps depend only on LoadingChestObj being set, and they undo the loading view
        // shown by OnOpenClicked.
        if (LoadingChestObj)
        {
            LoadingChestObj.SetActive (false);
        }

        if (LoadingChestObj)
        {
            Backgrnd.gameObject.SetActive (false);
        }

        if (LoadingChestObj)
        {
            TimerDisplay.SetActive (true);
        }
    }
}
}
