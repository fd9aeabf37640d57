/*
 * Builds the managers and windows used at and after a match's end. AddEndManagers adds the
 * automated player, switched by AutomatedPlayer, and a match tutorial controller. That controller
 * is hidden and registered as a Resources prefab. AddEndWindows appends the after-level, revive,
 * tutorial, rate, update, sync and sign-in windows. It also gives every settings window already in
 * the list a sound button, so settings windows must be added before it runs. AfterLevelLog rides
 * on each after-level window and logs what it shows one frame after every opening.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.UI;
using Assets.Scripts.Localization;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Utils;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.PlayfabWindows;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.I2Utils;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Inspector;

namespace Example
{
    /// <summary>
    /// The end of a match and the rest: the after-level, revive and tutorial windows, the match
    /// tutorial's prefab, the settings' sound button, the rate, update, resync and sign-in windows,
    /// and the game's automated player.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>Where the match tutorial's prefab is registered (Resources).</summary>
        private const string LevelTutorialPrefab = "Tutorial/MatchTutorial";

        /// <summary>
        /// Whether the game's automated player (AIUIPlayer) plays: on the Level screen it taps
        /// Autoplay and, after the match, Continue. Off unless the start turns it on.
        /// </summary>
        public static bool AutomatedPlayer;

        static partial void AddEndManagers(Transform managers)
        {
            // The flag is copied once, when the managers are built, so setting AutomatedPlayer
            // afterwards does not reach this player.
            Make<AIUIPlayer>("AIUIPlayer", p => p.AI = AutomatedPlayer, managers);

            // The tutorial gets a hint bubble, the player's and opponent's terms, and the
            // next-turn task.
            var tutorial = Make<TutorialLevelController>("MatchTutorial", t =>
            {
                t.HintBubblePrefab = Bubble(t.transform);
                t.TutorialLocalization = new TutorialLocalization
                {
                    Player = new I2TermSelector { Term = "Tutorial/YourTeam" },
                    Opponent = new I2TermSelector { Term = "Tutorial/Opponent" }
                };
                t.GameTutorial1 = Task("Tutorial/NextTurn");
            }, managers);
            // Inactive, so its scripts do not run in the managers scene, and it is registered
            // under LevelTutorialPrefab for loading from Resources.
            tutorial.gameObject.SetActive(false);
            Resources.Register(LevelTutorialPrefab, tutorial.gameObject);
        }

        static partial void AddEndWindows(List<WindowManager.WindowPrefab> windows, Transform parent)
        {
            // The league's and the campaign's after-level windows share a controller type and
            // builder and differ only in ID.
            windows.Add(Window<AfterLevelController>(WindowID.AfterLevelWindow, parent, false, AfterLevelWindow));
            windows.Add(Window<AfterLevelController>(WindowID.AfterLevelCampaign, parent, false, AfterLevelWindow));
            windows.Add(Window<ReviveOfferWindowController>(WindowID.ReviveOffer, parent, false));
            windows.Add(Window<TutorialMainWindow>(WindowID.TutorialMainWindow, parent, false, w =>
            {
                // The tutorial arrow starts disabled.
                w.TutorialArrow = Make<TutorialArrowController>("Arrow", a => a.Enabled = false, w.transform);
                w.TaskText = Make<Localize>("TaskText", null, w.transform);
            }));
            // Only settings windows already in the list get a sound button; a settings window
            // appended after this loop would get none.
            foreach (var settings in windows.Where(w => w.WindowID == WindowID.GlobalSettingsWindow || w.WindowID == WindowID.LevelSettingsWindow))
            {
                SoundButton(settings.Prefab.transform);
            }
            // The rate window holds only a button carrying RateAppButton.
            windows.Add(Window<BaseWindowController>(WindowID.RateAppWindow, parent, false, w => Make<Button>("RateApp", null, w.transform).gameObject.AddComponent<RateAppButton>()));
            windows.Add(Window<UpdateVersionWindowController>(WindowID.UpdateVersionWindow, parent, false));
            windows.Add(Window<ServerSyncWindowController>(WindowID.ServerSyncWindow, parent, false));
            // The sign-in window's notification is a Localize component on a text object.
            windows.Add(Window<PlayfabChooseLoginWindowController>(WindowID.PlayfabChooseLoginWindow, parent, false,
                w => w.Notification = Make<TextMeshProUGUI>("Notification", null, w.transform).gameObject.AddComponent<Localize>()));
        }

        /// <summary>
        /// The after-level window (the league's and the campaign's): the Continue button and the rewards under the names the
        /// automated player looks for, the crowns display and the window's own tutorial.
        /// </summary>
        private static void AfterLevelWindow(AfterLevelController w)
        {
            w.NextButton = Make<Button>("ButtonContinue", null, w.transform);
            // The currency prefab is a hidden child of the rewards display; AfterLevelLog skips it
            // when collecting the shown amounts.
            w.RewardsDisplay = Make<CardRewardsDisplay>("REWARDS", r =>
            {
                r.CurrencyItemPrefab = Make<CurrencyDisplay>("Currency", null, r.transform);
                r.CurrencyItemPrefab.gameObject.SetActive(false);
            }, w.transform);
            w.ScoreResults = Make<MatchResultsDisplay>("Crowns", null, w.transform);
            w.TutorialLevelController = Make<TutorialLevelController>("Tutorial", t =>
            {
                t.GameTutorial1 = Task("Tutorial/NextTurn");
                t.AfterLevelTutorial = Task("Tutorial/Continue");
            }, w.transform);
            w.TitleLocalize = Make<TextMeshProUGUI>("Title", null, w.transform).gameObject.AddComponent<Localize>();
            // ContinueText sits under the Continue button itself.
            w.ContinueButtonLocalize = Make<TextMeshProUGUI>("ContinueText", null, w.NextButton.transform).gameObject.AddComponent<Localize>();
            w.CountDownLocalize = Make<TextMeshProUGUI>("CountDown", null, w.transform).gameObject.AddComponent<Localize>();
            w.VictoryTerm = new I2ColoredTermSelector { Term = "AfterLevel/Victory" };
            w.DrawTerm = new I2ColoredTermSelector { Term = "AfterLevel/Draw" };
            w.DefeatTerm = new I2ColoredTermSelector { Term = "AfterLevel/Defeat" };
            // Chained assignment makes the three terms share one selector object; the three button
            // terms below share another.
            w.NextMatchTerm = w.RestartMatchTerm = w.ClaimableRewardTerm = new I2TermSelector { Term = "AfterLevel/NextMatchIn" };
            w.NextMatchBtnTerm = w.RestartMatchBtnTerm = w.ClaimableRewardBtnTerm = new I2TermSelector { Term = "AfterLevel/Continue" };
            // Every after-level window built here logs itself when it opens.
            w.gameObject.AddComponent<AfterLevelLog>();
        }

        /// <summary>The sound button of a settings window: its icon and its two labels.</summary>
        private static void SoundButton(Transform window)
        {
            // Children are found by name: Program.Album looks up SoundButton, TextSound and
            // TextMusic.
            var button = new GameObject("SoundButton");
            button.transform.SetParent(window, false);
            button.AddComponent<Button>();
            Make<Image>("icon", null, button.transform);
            Make<TextMeshProUGUI>("TextSound", null, button.transform).gameObject.AddComponent<Localize>();
            Make<TextMeshProUGUI>("TextMusic", null, button.transform).gameObject.AddComponent<Localize>();
            var sound = button.AddComponent<SoundButtonController>();
            // The icon sprites come from Resources under Settings, and each label state has its
            // own term.
            sound.MusicSoundOnSprite = Resources.Load<Sprite>("Settings/MusicSoundOn");
            sound.MusicSoundOffSprite = Resources.Load<Sprite>("Settings/MusicSoundOff");
            sound.SoundOnSprite = Resources.Load<Sprite>("Settings/SoundOn");
            sound.MusicOnTerm = new I2TermSelector { Term = "Settings/MusicOn" };
            sound.MusicOffTerm = new I2TermSelector { Term = "Settings/MusicOff" };
            sound.SoundOnTerm = new I2TermSelector { Term = "Settings/SoundOn" };
            sound.SoundOffTerm = new I2TermSelector { Term = "Settings/SoundOff" };
        }

        /// <summary>The tutorial's hint bubble (inside the tutorial's prefab): its animator and its text.</summary>
        private static GameObject Bubble(Transform parent)
        {
            // The bubble is returned as a GameObject so it can be stored as HintBubblePrefab.
            var bubble = new GameObject("HintBubble");
            bubble.transform.SetParent(parent, false);
            bubble.AddComponent<Animator>();
            Make<TextMeshProUGUI>("Text", null, bubble.transform).gameObject.AddComponent<Localize>();
            return bubble;
        }

        private static TutorialTask Task(string term)
        {
            // Each task is a new ScriptableObject instance holding only its localization term.
            var task = ScriptableObject.CreateInstance<TutorialTask>();
            task.Term = term;
            return task;
        }

        /// <summary>The start's record of the after-level window: what it shows when it opens (its rewards, crowns and tokens).</summary>
        private class AfterLevelLog : MonoBehaviour
        {
            /// <summary>
            /// OnEnable runs at every opening of the window, so each opening starts one log.
            /// </summary>
            private void OnEnable()
            {
                StartCoroutine(Log());
            }

            /// <summary>A frame later, once the rewards of an earlier opening are gone.</summary>
            private System.Collections.IEnumerator Log()
            {
                yield return null;
                var window = GetComponent<AfterLevelController>();
                // An enabled window with no open-window detail logs nothing.
                if (window.GetOpenedWindowDetail() == null)
                {
                    yield break;
                }
                var rewards = window.RewardsDisplay;
                // The hidden currency prefab is also a CurrencyDisplay under the rewards, so it is
                // excluded to leave only the shown amounts.
                var currencies = rewards.GetComponentsInChildren<CurrencyDisplay>().Where(c => c != rewards.CurrencyItemPrefab).Select(c => c.ValueText.text);
                // Reward details are added only while the rewards display is active; the chest
                // part adds the no-free-slot note when that object is active.
                Debug.Log("After-level window: " + window.TitleLocalize.Term + (rewards.gameObject.activeSelf
                    ? ", rewards " + string.Join(" + ", currencies) + ", cards " + rewards.CardsCountText.text
                      + (rewards.ChestButton.gameObject.activeSelf ? ", a chest" + (rewards.NoFreeSlotInfo.activeSelf ? " (no free slot)" : "") : "")
                    : ""));
                Debug.Log("After-level window shows " + (window.CrownsLeft.activeSelf ? "crowns" : "no crowns") + " and " + (window.TokensLeft.activeSelf ? "tokens" : "no tokens"));
            }
        }
    }
}
