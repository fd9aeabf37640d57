/*
 * Runs a timed tutorial sequence for a match screen or an after-level screen. The runtime type of
 * the controller passed to InitializeTutorial picks the branch, and that controller also runs the
 * coroutine. For a match, it freezes both player animators and hides the match UI. It then places
 * two hint bubbles over the team titles, opens the tutorial window aimed at the next-turn button,
 * and reveals the bubbles and the window's arrow in timed steps. For the after-level screen, it
 * opens the window aimed at the next button and clicks that button from the window callback. The
 * bubbles and hidden UI stay in fields until DestroyBubbles and TutorialFinished are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class TutorialLevelController : MonoBehaviour
    {
        public GameObject HintBubblePrefab;
        public Localization.TutorialLocalization TutorialLocalization;

        /// <summary>
        /// Created by SetBubblesPosition and released by DestroyBubbles.
        /// </summary>
        private GameObject _activeBubble1;
        private GameObject _activeBubble2;

        /// <summary>
        /// The Localize components on each bubble's "Text" child, used to set the bubble's text
        /// term.
        /// </summary>
        private I2.Loc.Localize _activeBubbleLocalize1;
        private I2.Loc.Localize _activeBubbleLocalize2;

        public TutorialTask GameTutorial1;
        public TutorialTask AfterLevelTutorial;

        /// <summary>
        /// Decides the tutorial branch by its exact type and runs the coroutine, so it must be a
        /// MonoBehaviour or the cast in InitializeTutorial throws.
        /// </summary>
        private UnityEngine.Object _parentController;

        /// <summary>
        /// Found lazily by SetClutterActive; while none exists, every call searches again.
        /// </summary>
        private SwitchControlls _strategyControl;
        private bool _tutorialStarted;
        private List<Button> _buttonsArray = new List<Button>();

        public int _inputChannel = 1;

        public void InitializeTutorial(UnityEngine.Object parentController)
        {
            _parentController = parentController;

            ((MonoBehaviour)_parentController).StartCoroutine(CallTutorialList());
        }

        /// <summary>
        /// Exits at once when GameTutorial1 is null, even for the after-level branch. Because
        /// GetType is compared exactly, subclasses of either controller match neither branch.
        /// </summary>
        public IEnumerator CallTutorialList()
        {
            if (GameTutorial1 == null) yield break;

            if (_parentController.GetType() == typeof(MatchManager))
            {
                if (GlobalData.HintsData.GameTutorial1Played)
                {
                    yield break;
                }

                MatchManager matchManager = (MatchManager)_parentController;

                Animator animatorPlayer = matchManager.player1.GetComponent<Animator>();
                Animator animatorOpponent = matchManager.player2.GetComponent<Animator>();

                //pause animation
                animatorPlayer.speed = 0f;
                animatorOpponent.speed = 0f;

                // Hides the pause and next-turn buttons, the strategy switch, both card stacks and
                // both crown displays until TutorialFinished restores them.
                SetClutterActive(matchManager, false);

                //do bubble
                SetBubblesPosition(matchManager.PlayerTeamTitle, matchManager.OpponentTeamTitle);

                // The null checks cover each bubble separately.
                if (_activeBubbleLocalize1 != null) _activeBubbleLocalize1.Term = TutorialLocalization.Player.Term;
                if (_activeBubbleLocalize2 != null) _activeBubbleLocalize2.Term = TutorialLocalization.Opponent.Term;

                //wait couple secs

                yield return new WaitForSeconds(1f);

                //then release animations (1 sec)

                animatorPlayer.speed = 1f;
                animatorOpponent.speed = 1f;

                // Timeline so far: animations frozen for 1s, then running for 1s, before the
                // window opens.
                yield return new WaitForSeconds(1f);

                GameObject[] toDelayShow = null;

                // If opening or casting the window fails, HandleException marks the tutorials
                // played. toDelayShow then stays null, but the bubbles still animate and next-turn
                // still reappears.
                try
                {
                    var list = new List<GameObject> { matchManager.NextTurn.gameObject };
                    var wd = WindowManager.Instance.OpenWindow(WindowID.TutorialMainWindow, null, new TutorialContext(GameTutorial1, TutorialMainWindow.GetObjectTransforms(list), _parentController, true,false),
                        matchManager.TutorialGameBtnWindowCallback);
                    var wc = (TutorialMainWindow)wd.WindowController;

                    toDelayShow = new GameObject[]
                    {
                        wc.TutorialArrow.gameObject,
                        wc.TutorialHole.gameObject
                    };
                }
                catch (NullReferenceException e)
                {
                    HandleException(e, "NullReferenceException");
                }
                catch (InvalidCastException e)
                {
                    HandleException(e, "InvalidCastException");
                }
                catch (GameTutorialException e)
                {
                    HandleException(e, "GameTutorialException");
                }

                // Keeps the window's arrow and hole hidden until both bubbles have appeared.
                if (toDelayShow != null)
                {
                    foreach (var delayableObject in toDelayShow)
                    {
                        delayableObject.SetActive(false);
                    }
                }

                //do delayed bubble
                yield return DelayActivateBubble(_activeBubble1, 2f);

                //show animation - bubble2 blinking
                yield return DelayActivateBubble(_activeBubble2, 1f);

                //wait 1s
                yield return new WaitForSeconds(1f);

                //show tutorial arrow
                if (toDelayShow != null)
                {
                    foreach (var delayableObject in toDelayShow)
                    {
                        delayableObject.SetActive(true);
                    }
                }

                // Only next-turn comes back here; the rest of the UI hidden by SetClutterActive
                // stays hidden until TutorialFinished.
                matchManager.NextTurn.gameObject.SetActive(true);
            }
            else if (_parentController.GetType() == typeof(AfterLevelController))
            {
                // With no after-level tutorial set, nothing opens and the screen keeps its normal
                // flow.
                if (AfterLevelTutorial != null)
                {
                    AfterLevelController afterLevelController = (AfterLevelController)_parentController;
                    Button btnContinue = afterLevelController.NextButton;

                    var list = new List<GameObject> { btnContinue.gameObject };
                    WindowManager.Instance.OpenWindow(WindowID.TutorialMainWindow, null, new TutorialContext(AfterLevelTutorial, TutorialMainWindow.GetObjectTransforms(list), _parentController, true), OnAfterLevelContinueClickedCallback);
                }
            }
        }

        /// <summary>
        /// Forwards the tutorial window's result to the real next button's click handlers, as if
        /// the player had tapped it.
        /// </summary>
        private void OnAfterLevelContinueClickedCallback(WindowDetail wd, object context)
        {
            AfterLevelController afterLevelController = (AfterLevelController)_parentController;
            Button btnContinue = afterLevelController.NextButton;
            btnContinue.onClick.Invoke();
        }

        /// <summary>
        /// Sets one active state on every piece of match UI that the tutorial covers; a missing
        /// SwitchControlls is skipped.
        /// </summary>
        private void SetClutterActive(MatchManager matchManager, bool enabled)
        {
            matchManager.PauseButton.gameObject.SetActive(enabled);
            matchManager.NextTurn.gameObject.SetActive(enabled);

            if (_strategyControl == null)
            {
                _strategyControl = FindObjectOfType<SwitchControlls>();
            }

            if (_strategyControl != null)
            {
                _strategyControl.gameObject.SetActive(enabled);
            }

            foreach (var slot in matchManager.player1.StackCardsSlots)
                slot.gameObject.SetActive(enabled);

            foreach (var slot in matchManager.player2.StackCardsSlots)
                slot.gameObject.SetActive(enabled);


            matchManager.CrownsPlayer.SetActive(enabled);
            matchManager.CrownsOpponent.SetActive(enabled);
        }


        /// <summary>
        /// Logs the failure and marks every tutorial played so none run again. It also reports a
        /// crash step to Firebase. The coroutine that called it goes on afterwards.
        /// </summary>
        private void HandleException(Exception e, string type)
        {
            Debug.LogError("Could not initialize game tutorial, skipping all tutorials: " + type + ": " + e.Message + Environment.NewLine + e.StackTrace);
            GlobalData.HintsData.SetAllTutorialsPlayed();
            FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart.TutCrashedChest);
        }


        /// <summary>
        /// Each bubble copies its target's anchors and pivot, then sits above it. Bubble 1 is
        /// raised 2.5 target heights and bubble 2 is raised 0.5. Example: a target at y=100 with
        /// height 40 puts bubble 1 at y=200 and bubble 2 at y=120.
        /// </summary>
        private void SetBubblesPosition(GameObject target1, GameObject target2)
        {
            _activeBubble1 = Instantiate(HintBubblePrefab);
            _activeBubble1.transform.SetParent(target1.transform);
            _activeBubble1.transform.localScale = Vector3.one;
            // The prefab needs a child named "Text" with a Localize component, or this line
            // throws.
            _activeBubbleLocalize1 = _activeBubble1.transform.Find("Text").GetComponent<I2.Loc.Localize>();

            _activeBubble2 = Instantiate(HintBubblePrefab);
            _activeBubble2.transform.SetParent(target2.transform);
            _activeBubble2.transform.localScale = Vector3.one;
            _activeBubbleLocalize2 = _activeBubble2.transform.Find("Text").GetComponent<I2.Loc.Localize>();
            RectTransform t1 = _activeBubble1.GetComponent<RectTransform>();
            RectTransform t1Target = target1.transform.GetComponent<RectTransform>();

            t1.anchorMin = t1Target.anchorMin;
            t1.anchorMax = t1Target.anchorMax;
            t1.pivot = t1Target.pivot;


            t1.anchoredPosition = new Vector2(t1Target.anchoredPosition.x,
                t1Target.anchoredPosition.y + t1Target.sizeDelta.y * 2.5f);


            RectTransform t2 = _activeBubble2.GetComponent<RectTransform>();
            RectTransform t2Target = target2.transform.GetComponent<RectTransform>();

            t2.anchorMin = t2Target.anchorMin;
            t2.anchorMax = t2Target.anchorMax;
            t2.pivot = t2Target.pivot;


            t2.anchoredPosition = new Vector2(t2Target.anchoredPosition.x,
                t2Target.anchoredPosition.y + t2Target.sizeDelta.y*0.5f);


            // Both bubbles move under the canvas found from target1. With false, their local
            // values are kept, so the copied anchors and offsets now apply in the canvas rect.
            Transform parent = GetParentCanvasTransform(target1.transform);

            t1.SetParent(parent, false);
            t2.SetParent(parent, false);
        }

        /// <summary>
        /// Waits, then sets the animator's "Created" bool, so the bubble must carry an Animator.
        /// </summary>
        private IEnumerator DelayActivateBubble(GameObject bubble, float delay = 0f)
        {
            yield return new WaitForSeconds(delay);
            bubble.GetComponent<Animator>().SetBool("Created", true);
        }

        /// <summary>
        /// Returns the transform of the nearest Canvas on t or its ancestors, or t's direct parent
        /// if there is none.
        /// </summary>
        private Transform GetParentCanvasTransform(Transform t)
        {
            var parent = t.GetComponentInParent<Canvas>();
            if (parent != null)
            {
                return parent.transform;
            }
            return t.parent;
        }


        /// <summary>
        /// Fires each bubble's "Destroy" animator trigger and drops the references without
        /// destroying the objects here. A second call finds null fields and does nothing.
        /// </summary>
        public void DestroyBubbles()
        {
            if (_activeBubble1 != null)
            {
                var anim = _activeBubble1.GetComponent<Animator>();
                anim.SetTrigger("Destroy");
                _activeBubble1 = null;
                _activeBubbleLocalize1 = null;
            }

            if (_activeBubble2 != null)
            {
                var anim = _activeBubble2.GetComponent<Animator>();
                anim.SetTrigger("Destroy");
                _activeBubble2 = null;
                _activeBubbleLocalize2 = null;
            }
        }

        /// <summary>
        /// Activates obj after the given delay in seconds.
        /// </summary>
        private IEnumerator DelayActivateObject(GameObject obj, float delay = 0f)
        {
            yield return new WaitForSeconds(delay);
            obj.SetActive(true);
        }

        /// <summary>
        /// Restores the match UI hidden at the start; the cast throws if the parent is not a
        /// MatchManager.
        /// </summary>
        public void TutorialFinished()
        {
            var matchManager = (MatchManager)_parentController;
            SetClutterActive(matchManager, true);
        }

        void OnTutWatch(WindowDetail windowDetail, object result) { }

        /// <summary>
        /// One of the exception types the match branch catches around opening the window, which
        /// turns failure into skipping the tutorials.
        /// </summary>
        public class GameTutorialException : System.Exception
        {
            public GameTutorialException(string message) : base(message) { }
        }
    }
}
