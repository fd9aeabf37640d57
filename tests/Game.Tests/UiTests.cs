/*
 * Checks the timing and state rules of several UI components. Each test builds its objects in
 * code, advances simulated frames with Engine, and asserts on interactability, text, active flags
 * or logged lines. Most components are added to an inactive object so their fields can be set
 * before activation runs their enable logic.
 */
using Assets.Scripts.Core;
using Assets.Scripts.UI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class UiTests : EngineTest
    {
        /// <summary>
        /// Creating the object deactivated means components added to it do not run OnEnable until
        /// SetActive(true), so fields assigned in between are in place when their startup code
        /// reads them.
        /// </summary>
        private static GameObject Inactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        [Fact]
        public void DelayedButtonBecomesClickableAfterItsCountdownInRealTime()
        {
            var go = Inactive("Continue");
            var button = go.AddComponent<Button>();
            var delayed = go.AddComponent<DelayedButton>();
            var text = new GameObject("Countdown").AddComponent<TextMeshProUGUI>();
            var localize = text.gameObject.AddComponent<Localize>();
            delayed.Delay = 2.5f;
            delayed.ShowCountdown = true;
            delayed.DisableLocalize = true;
            delayed.CountdownText = text;
            // With time scale at zero, scaled time never advances, so the button can only unlock
            // if the countdown runs on unscaled time.
            Time.timeScale = 0f;

            go.SetActive(true);
            Assert.False(button.interactable);
            Assert.False(localize.enabled);
            // Sixteen 0.1 s frames make 1.6 s of the 2.5 s delay, leaving 0.9 s; the expected "1"
            // shows the remainder is rounded up.
            Engine.RunFrames(16, 0.1f);
            Assert.Equal("1", text.text);
            Assert.False(button.interactable);
            // Twelve more frames bring the total to 2.8 s, past the delay, so the text reads "0"
            // and both the button and Localize are enabled again.
            Engine.RunFrames(12, 0.1f);
            Assert.Equal("0", text.text);
            Assert.True(button.interactable);
            Assert.True(localize.enabled);
        }

        [Fact]
        public void DelayedButtonRestoresLocalizeWhenDisabledBeforeTheEnd()
        {
            var go = Inactive("Continue");
            go.AddComponent<Button>();
            var delayed = go.AddComponent<DelayedButton>();
            var text = new GameObject("Countdown").AddComponent<TextMeshProUGUI>();
            var localize = text.gameObject.AddComponent<Localize>();
            delayed.ShowCountdown = delayed.DisableLocalize = true;
            delayed.CountdownText = text;

            go.SetActive(true);
            // Half a second is assumed to be short of the default delay, so the object is disabled
            // mid-countdown and Localize must still be switched back on.
            Engine.Step(0.5f);
            go.SetActive(false);
            Assert.True(localize.enabled);
        }

        [Fact]
        public void DelayedButtonCountsDownAgainFromItsLastEnable()
        {
            var go = Inactive("Continue");
            var button = go.AddComponent<Button>();
            var delayed = go.AddComponent<DelayedButton>();
            delayed.Delay = 2f;
            go.SetActive(true);
            // The countdown runs 0.5 s, is paused while disabled, and is re-enabled; after 1.5 s
            // more the button is still locked and after 2.1 s it unlocks, so the timer restarts
            // from the last enable.
            Engine.RunFrames(5, 0.1f);
            delayed.enabled = false;
            Engine.RunFrames(5, 0.1f);
            delayed.enabled = true;
            Engine.RunFrames(15, 0.1f);
            Assert.False(button.interactable);
            Engine.RunFrames(6, 0.1f);
            Assert.True(button.interactable);
            // Disabling after the countdown has finished and running more frames must not log any
            // exception.
            delayed.enabled = false;
            Engine.RunFrames(25, 0.1f);
            Assert.DoesNotContain(Debug.Lines, l => l.Contains("Exception"));
        }

        [Fact]
        public void PurchaseButtonTurnsInteractableWhenTheStoreIsReady()
        {
            var store = Add<DorlaVia.Purchasing.IAPManager>();
            var go = Inactive("Buy");
            var button = go.AddComponent<Button>();
            // With UninteractiveWhenPurchasing off, store readiness alone decides whether the
            // button is interactable.
            go.AddComponent<DorlaVia.Purchasing.PurchaseButton>().UninteractiveWhenPurchasing = false;
            go.SetActive(true);
            Assert.False(button.interactable);
            Assert.True(Engine.RunUntil(() => store.Initialized, 5));
            Assert.True(button.interactable);
        }

        [Fact]
        public void ScreenTransitionDestroysTheSpriteOfAReplacedScreenshot()
        {
            var transition = Add<Assets.ExternalAssets.DorlaVia.View.Screen.ScreenTransition.transitions.Cube.CubeTransition>();
            transition.SpriteRenderer1 = Add<SpriteRenderer>();
            // Assigning a screenshot gives SpriteRenderer1 a sprite, which is captured so the test
            // can check it after the screenshot is replaced.
            transition.ScreenShot1 = new Texture2D(2, 2);
            var sprite = transition.SpriteRenderer1.sprite;
            transition.ScreenShot1 = null;
            // Unity destroys objects only at the end of a frame, and a destroyed object compares
            // equal to null, so a step is needed before the check.
            Engine.Step();
            Assert.True(sprite == null);
        }

        [Fact]
        public void DelayedObjectIsHiddenOnEnableAndShownAfterItsDelay()
        {
            var go = Inactive("Holder");
            var delayed = go.AddComponent<DelayedObject>();
            delayed.GameObject = new GameObject("Shown");
            delayed.Delay = 1f;
            go.SetActive(true);
            Assert.False(delayed.GameObject.activeSelf);
            // Nine frames are 0.9 s, short of the 1 s delay; two more reach 1.1 s.
            Engine.RunFrames(9, 0.1f);
            Assert.False(delayed.GameObject.activeSelf);
            Engine.RunFrames(2, 0.1f);
            Assert.True(delayed.GameObject.activeSelf);
        }

        [Fact]
        public void ValueFractionDisplayClampsAndShowsNoLimit()
        {
            var go = Inactive("Fraction");
            var fraction = go.AddComponent<ValueFractionDisplay>();
            var text = go.AddComponent<TextMeshProUGUI>();
            // The text target is a private field, so reflection assigns it.
            typeof(ValueFractionDisplay).GetField("_displayText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(fraction, text);

            // A value of 12 above a maximum of 10 is clamped to 10.
            fraction.SetValueAndMaximum(12, 10);
            Assert.Equal("10 / 10", text.text);
            fraction.Maximum = int.MaxValue;
            Assert.Equal("10 / -", text.text);
            // Clearing the log first means the later assertion only sees the error raised by a
            // maximum below the current value.
            Debug.Lines.Clear();
            fraction.Maximum = 3;
            Assert.Equal("10 / 3", text.text);
            Assert.Contains(Debug.Lines, l => l.StartsWith("Error: "));
        }

        [Fact]
        public void PointerDownListenerFiresOncePerPress()
        {
            var listener = Add<PointerDownListener>();
            int clicks = 0;
            listener.OnClickEvent = () => clicks++;
            // A second press without a release is not counted; exit or release re-arms the
            // listener.
            listener.OnPointerDown(null);
            listener.OnPointerDown(null);
            Assert.Equal(1, clicks);
            listener.OnPointerExit(null);
            listener.OnPointerDown(null);
            listener.OnPointerUp(null);
            listener.OnPointerDown(null);
            Assert.Equal(3, clicks);
        }

        [Fact]
        public void ScrollingButtonsDispatchTheNewIndex()
        {
            var go = Inactive("Scroller");
            var scrolling = go.AddComponent<ScrollingButtons>();
            scrolling.ButtonPrev = Add<Button>("Prev");
            scrolling.ButtonNext = Add<Button>("Next");
            scrolling.ItemsCount = 3;
            go.SetActive(true);
            int last = -1;
            scrolling.SignalOnIndexChanged.AddListener(i => last = i);

            // At index 0 the previous button cannot be clicked, while next moves to index 1 and
            // dispatches it.
            Assert.False(scrolling.ButtonPrev.Click());
            Assert.True(scrolling.ButtonNext.Click());
            Assert.Equal(1, last);
            scrolling.ButtonNext.Click();
            Assert.Equal(2, last);
            Assert.False(scrolling.ButtonNext.interactable);
            // Without cycling, an index past the end is clamped to the last item, 2.
            scrolling.CurrentIndex = 7;
            Assert.Equal(2, scrolling.CurrentIndex);

            scrolling.IsCycling = true;
            scrolling.ItemsCount = 5;
            // With cycling and five items, -1 wraps to 4 and 6 wraps to 1.
            scrolling.CurrentIndex = -1;
            Assert.Equal(4, last);
            scrolling.CurrentIndex = 6;
            Assert.Equal(1, last);

            // Once the scroller is inactive, clicks dispatch no index.
            go.SetActive(false);
            last = -1;
            scrolling.ButtonNext.Click();
            Assert.Equal(-1, last);
        }
    }
}
