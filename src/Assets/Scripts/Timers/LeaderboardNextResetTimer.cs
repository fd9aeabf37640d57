/*
 * Counts down to the next reset of the leaderboard picked by LeaderboardType, using a separate
 * TimerController whose ID is that leaderboard's statistic name. Each leaderboard load restarts
 * the timer from NextReset. When the timer expires it requests fresh server data, which loads
 * again and restarts the timer. Per-tick text updates are subscribed only while the timer is
 * running.
 */
using System;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class LeaderboardNextResetTimer : MonoBehaviour
    {
        public LeaderboardType LeaderboardType;
        public TimerController Timer;
        public TextMeshProUGUI TimerDisplay;

        private Leaderboard _leaderboard;

        public string TimerID { get { return Leaderboard == null ? null : Leaderboard.StatisticName; } }

        private Leaderboard Leaderboard
        {
            get
            {
                // Looked up lazily and cached; a null result is looked up again on the next
                // access.
                if (_leaderboard == null)
                    _leaderboard = Leaderboards.Instance.GetLeaderboard(LeaderboardType);
                return _leaderboard;
            }
        }

        private void Awake()
        {
            Timer.TimerID = TimerID;
        }

        private void RefreshTimer()
        {
            // With neither recent data nor a load in progress, placeholder text is shown and a
            // fetch begins; the SignalOnLoaded listener calls back here when it finishes.
            if (!(Leaderboard.IsLoadedAndRecent || Leaderboard.IsLoading))
            {
                DisableTimerDisplay();
                Leaderboard.UpdateFromServer();
                return;
            }

            if (Leaderboard.NextReset.HasValue)
            {
                // A reset at 12:00 UTC read at 11:30 UTC gives 1800 seconds.
                var timeRemaining = Leaderboard.NextReset.Value - DateTime.UtcNow;
                Timer.StartTimer(timeRemaining.TotalSeconds);
            }
            else
            {
                DisableTimerDisplay();
            }
        }

        private void OnEnable()
        {
            // Removing first stops repeated enables from stacking duplicate handlers.
            Timer.SignalOnTimerStateChange.RemoveListener(OnTimerChanged);
            Timer.SignalOnTimerStateChange.AddListener(OnTimerChanged);
            Leaderboard.SignalOnLoaded.AddListener(RefreshTimer);
            RefreshTimer();
        }

        private void OnDisable()
        {
            Timer.SignalOnTimerStateChange.RemoveListener(OnTimerChanged);
            Leaderboard.SignalOnLoaded.RemoveListener(RefreshTimer);
        }

        private void OnTimerChanged(TimerController.TimerState state)
        {
            if (state == TimerController.TimerState.Expired)
            {
                Leaderboard.UpdateFromServer();
            }

            // Unsubscribing first means every non-running state stops text updates, and Running
            // never adds a second handler.
            Timer.SignalOnTimeChange.RemoveListener(UpdateTime);
            if (state == TimerController.TimerState.Running)
            {
                Timer.SignalOnTimeChange.AddListener(UpdateTime);
            }
        }

        private void UpdateTime(double remainingTime)
        {
            TimerDisplay.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
        }

        private void DisableTimerDisplay()
        {
            TimerDisplay.text = "---";
        }
    }
}
