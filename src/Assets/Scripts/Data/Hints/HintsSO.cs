/*
 * Saved object holding tutorial and hint flags. Most flags are plain auto-properties.
 * CardUpgradeBought, BriefcaseUnlocked and NewPlayerInCollection use backing fields and setters
 * that dispatch a signal when the value changes. WriteDefaults resets the flags.
 * SetAllTutorialsPlayed marks them played and tells PlayFab the tutorial was skipped.
 * TutorialCompleted sets flags by property name through reflection and passes the names to
 * PlayFab.
 */
using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;
using DorlaVia.Saving;
using System.Reflection;
using Assets.Scripts.Playfab;
using DorlaVia.Utils;

namespace Assets.Scripts.Data.Hints
{
    [Serializable]
    public class HintsSO : ASaveObject
    {
        /// <summary>
        /// Will be true, if player passed all tutorial hints
        /// </summary>
        public bool AllTutorialsPlayed { get; private set; }

        /// <summary>
        /// Computed from the multiplayer win count: 4 wins gives true, 3 gives false. The setter
        /// discards the value, so an assignment, including the reflection copy in
        /// GlobalData.OverwriteHints, changes nothing.
        /// </summary>
        public bool SoftCheckAllTutorialsPlayed
        {
            get { return GlobalData.StatsData.MatchesWonMultiplayer > 3; }
            set
            {
            }
        }

        public bool Tutorial14Played { get; set; }
        // Game
        public bool GameTutorial1Played { get; set; }
        public bool GameTutorial2Played { get; set; }

        // Chest
        public bool ChestTutorial1Played { get; set; }
        public bool ChestTutorial2Played { get; set; }
        public bool ChestTutorial3Played { get; set; }

        // Album tutorial
        public bool AlbumTutorial1Played { get; set; }
        public bool AlbumTutorial2Played { get; set; }
        public bool AlbumTutorial3Played { get; set; }
        public bool AlbumTutorial4Played { get; set; }
        public bool AlbumTutorial5Played { get; set; }

        /// <summary>
        /// NonSerialized, so the signals are never saved. After a load they stay null until their
        /// properties are read.
        /// </summary>
        [NonSerialized]
        private Signal _onHintDisappearSignal;

        [NonSerialized]
        private Signal<bool> _onNewPlayerSignal;

        [SerializeField]
        private bool _cardUpgradeBought;

        public bool AlbumTutorial1Running { get; set; }

        [SerializeField]
        private bool _briefcaseUnlocked;

        [SerializeField]
        private bool _newPlayerInCollection;

        public bool CardUpgradeBought { get { return _cardUpgradeBought; } set { SetCardUpgradeBought(value); } }
        public bool BriefcaseUnlocked { get { return _briefcaseUnlocked; } set { SetBriefcaseUnlocked(value); } }
        public bool NewPlayerInCollection { get { return _newPlayerInCollection; } set { SetNewPlayerInCollection(value); } }

        public Signal OnHintDisappearSignal
        {
            get
            {
                if (_onHintDisappearSignal == null)
                {
                    _onHintDisappearSignal = new Signal();
                }
                return _onHintDisappearSignal;
            }
        }
        public Signal<bool> OnNewPlayerSignal
        {
            get
            {
                if(_onNewPlayerSignal == null)
                {
                    _onNewPlayerSignal = new Signal<bool>();
                }
                return _onNewPlayerSignal;
            }
        }

        public override void WriteDefaults()
        {
            AllTutorialsPlayed = false;

            GameTutorial1Played = false;
            Tutorial14Played = false;
            
            ChestTutorial1Played = false;
            ChestTutorial2Played = false;
            ChestTutorial3Played = false;

            AlbumTutorial1Played = false;
            AlbumTutorial2Played = false;
            AlbumTutorial3Played = false;
            AlbumTutorial4Played = false;
            AlbumTutorial5Played = false;

            AlbumTutorial1Running = false;
            // Goes through the Set methods, so each of these three flags that actually changes can
            // dispatch its signal if that signal already exists.
            SetCardUpgradeBought(false);
            SetBriefcaseUnlocked(false);
            SetNewPlayerInCollection(false);
        }

        /// <summary>
        /// Set all tutorials as "Played"
        /// </summary>
        public void SetAllTutorialsPlayed()
        {
            AllTutorialsPlayed = true;
            Tutorial14Played = true;
            GameTutorial1Played = true;
            ChestTutorial1Played = true;
            ChestTutorial2Played = true;
            ChestTutorial3Played = true;
            AlbumTutorial1Played = true;
            AlbumTutorial2Played = true;
            AlbumTutorial3Played = true;
            AlbumTutorial4Played = true;
            AlbumTutorial5Played = true;
            // AlbumTutorial1Running is also set true here. The flags are only changed in memory
            // and not saved by this method.
            AlbumTutorial1Running = true;

            PlayfabManager.Instance.TutorialSkipped();
        }

        public void SetCardUpgradeBought(bool value)
        {
            if (_cardUpgradeBought != value)
            {
                _cardUpgradeBought = value;
                // Dispatches only on a real change and only if the signal already exists, meaning
                // someone has read OnHintDisappearSignal. The field is checked directly so that no
                // signal is created just to dispatch.
                if (_onHintDisappearSignal != null)
                {
                    _onHintDisappearSignal.Dispatch();
                }
            }
        }
        /// <summary>
        /// Same pattern as SetCardUpgradeBought. Both share OnHintDisappearSignal, so a listener
        /// cannot tell which flag changed.
        /// </summary>
        public void SetBriefcaseUnlocked(bool value)
        {
            if (_briefcaseUnlocked != value)
            {
                _briefcaseUnlocked = value;
                if (_onHintDisappearSignal != null)
                {
                    _onHintDisappearSignal.Dispatch();
                }
            }
        }
        /// <summary>
        /// Uses its own signal, which passes the new value to listeners. The signal is dispatched
        /// only if OnNewPlayerSignal has been read before.
        /// </summary>
        public void SetNewPlayerInCollection(bool value)
        {
            if (_newPlayerInCollection != value)
            {
                _newPlayerInCollection = value;
                if (_onNewPlayerSignal != null)
                {
                    _onNewPlayerSignal.Dispatch(value);
                }
            }
        }
        /// <summary>
        /// Each name must match a public property name exactly. For example,
        /// ["AlbumTutorial4Played"] sets that flag and reports the list. On the first unknown name
        /// the method returns: earlier names stay set, later ones are skipped, and PlayFab is not
        /// called.
        /// </summary>
        public void TutorialCompleted(List<string> tutorialNames)
        {
            Type type = GetType();
            foreach (string propertyName in tutorialNames)
            {
                PropertyInfo propertyInfo = type.GetProperty(propertyName);
                if (propertyInfo == null)
                {
                    Debug.LogErrorFormat("Tutorial flag '{0}' not found", propertyName);
                    return;
                }
                // For a name such as CardUpgradeBought, this goes through the property setter and
                // therefore through its signal-dispatching Set method.
                propertyInfo.SetValue(this, true, null);
            }

            PlayfabManager.Instance.TutorialCompleted(tutorialNames);
        }
    }
}
