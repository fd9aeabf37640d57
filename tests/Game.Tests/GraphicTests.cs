/*
 * Unit tests that drive the game's visual components inside the test engine and check what they do
 * to transforms, colours, active flags and textures. Each test builds its objects with Add or
 * plain GameObjects, sets the public fields a component reads, then either calls the component
 * directly or advances frames with Engine.Step or Engine.RunFrames before asserting. Frame-driven
 * components only act on a step, so every value set before stepping is what the next update reads.
 */
using Assets.Scripts.Core.Protection;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Player;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

namespace Game.Tests
{
    public class GraphicTests : EngineTest
    {
        [Fact]
        public void ColoredTermSelectorColoursTheTextAndTheFirstOutlineFound()
        {
            // Red and blue are kept distinct so each assertion shows which component got which
            // colour.
            var red = new Color(1, 0, 0);
            var blue = new Color(0, 0, 1);
            var selector = new I2ColoredTermSelector(true, red, true, blue);
            // Only the first Outline on the object takes the outline colour: the NicerOutline
            // added after it keeps its own colour.
            var plain = Add<Text>();
            var outline = plain.gameObject.AddComponent<Outline>();
            var nicer = plain.gameObject.AddComponent<NicerOutline>();
            selector.UpdateColor(plain);
            Assert.Equal(red, plain.color);
            Assert.Equal(blue, outline.effectColor);
            Assert.NotEqual(blue, nicer.effectColor);

            // A text whose only outline is a BestFitOutline still gets the outline colour, so that
            // type counts as an outline the selector looks for.
            var withBestFit = Add<Text>();
            var bestFit = withBestFit.gameObject.AddComponent<BestFitOutline>();
            selector.UpdateColor(withBestFit);
            Assert.Equal(blue, bestFit.effectColor);

            var tmp = Add<TextMeshProUGUI>();
            // With both flags false the selector leaves the colour alone, so the TextMeshPro text
            // keeps its default white.
            new I2ColoredTermSelector(false, red, false, blue).UpdateColor(tmp);
            Assert.Equal(Color.white, tmp.color);
        }

        [Fact]
        public void EnsureEnabledActivatesTheInactiveParents()
        {
            // Both the parent and the label's own window are switched off, so the label is
            // inactive twice over.
            var root = new GameObject("Root");
            var window = new GameObject("Window");
            window.transform.SetParent(root.transform);
            var paramsManager = Add<LocalizationParamsManager>("Label", window.transform);
            root.SetActive(false);
            window.SetActive(false);
            // Only activeInHierarchy is checked: it is true only once every ancestor up to Root is
            // active.
            paramsManager.EnsureEnabled();
            Assert.True(paramsManager.gameObject.activeInHierarchy);
        }


        [Fact]
        public void SFloatKeepsItsValueThroughItsOperators()
        {
            var a = new SFloat(5f);
            var b = new SFloat(2f);
            // The third argument is the decimal precision, allowing for float rounding in the
            // stored value.
            Assert.Equal(7f, (a + b).Value, 3);
            Assert.Equal(3f, (a - b).Value, 3);
            Assert.Equal(10f, (a * 2f).Value, 3);
            Assert.Equal(2.5f, (a / b).Value, 3);
            a.Value = 8f;
            Assert.Equal(8f, a.Value, 3);
            // After Dispose the value reads as exactly 0.
            a.Dispose();
            Assert.Equal(0f, a.Value);
        }

        [Fact]
        public void FollowerMovesAFractionOfTheGapEachFrame()
        {
            var target = new GameObject("Target").transform;
            // The target's y and z differ from the follower's, to show which axes are followed.
            target.position = new Vector3(8, 4, 5);
            var follower = Add<Object2DFollower>();
            follower.Target = target;
            // Each step moves x by a quarter of the remaining gap: from 0 to 8 the first step
            // reaches 2, then from 2 the gap is 6 and the second reaches 3.5.
            follower.Smoothing = 0.25f;
            // With UpdateY off, y stays at 3, and z stays at 1 although the target's z is 5.
            follower.UpdateY = false;
            follower.transform.position = new Vector3(0, 3, 1);
            Engine.Step();
            Assert.Equal(new Vector3(2, 3, 1), follower.transform.position);
            Engine.Step();
            Assert.Equal(new Vector3(3.5f, 3, 1), follower.transform.position);
        }

        [Fact]
        public void WinAnimationKeepsTheCameraDepthUntilAResetStopsIt()
        {
            var animator = Add<CameraAnimator>();
            animator.MainCamera = Add<Camera>();
            animator.MainCamera.transform.position = new Vector3(0, 0, -10);
            animator.Player1 = Add<PlayerController>();
            // Five frames of 0.1 seconds run the win animation; the asserted z shows it never
            // moves the camera off its depth of -10.
            animator.StartWinAnim(false);
            Engine.RunFrames(5, 0.1f);
            Assert.Equal(-10f, animator.MainCamera.transform.position.z);

            animator.ResetCamera();
            Engine.RunFrames(5, 0.1f);
            // After the reset the same five frames bring the orthographic size to 4.
            Assert.Equal(4f, animator.MainCamera.orthographicSize);
        }

        [Fact]
        public void ProgressBarAtMaxShowsOnlyTheGreenFill()
        {
            var bar = Add<CardProgressBar>();
            bar.BlueFill = Add<Image>();
            bar.GreenFill = Add<Image>();
            // Setting up with 3 of 12 first makes the jump to the maximum observable.
            bar.SetupProgressBar(3, 12);
            bar.SetProgressBarToMax();
            Assert.False(bar.BlueFill.gameObject.activeSelf);
            Assert.True(bar.GreenFill.gameObject.activeSelf);
        }

        [Fact]
        public void ShadowShrinksWithTheTargetsHeight()
        {
            var target = new GameObject("Ball").transform;
            var go = new GameObject("Shadow");
            // The object is inactive while the component is added, so the SpriteRenderer must
            // appear before any enable or start logic runs.
            go.SetActive(false);
            var shadow = go.AddComponent<ObjectShadow>();
            Assert.NotNull(go.GetComponent<SpriteRenderer>());
            shadow.Target = target;
            shadow.MaxHeight = 4f;
            go.SetActive(true);
            // At a height of 2 with a maximum of 4 the scale is 0.75; at 9, past the maximum, it
            // holds at 0.5. The shadow's x follows the target's x.
            target.position = new Vector3(3, 2, 0);
            Engine.Step();
            Assert.Equal(new Vector3(0.75f, 0.75f, 0), go.transform.localScale);
            Assert.Equal(3f, go.transform.position.x);
            target.position = new Vector3(3, 9, 0);
            Engine.Step();
            Assert.Equal(new Vector3(0.5f, 0.5f, 0), go.transform.localScale);
        }

        [Fact]
        public void DaytimeLightingBlendsAcrossMidnight()
        {
            var lighting = Add<DaytimeLightingChange>();
            lighting.BackgroundImage = Add<Image>();
            lighting.Buildings = new[] { Add<Image>() };
            // The two points wrap past midnight: black at hour 20, white background and green
            // buildings at hour 6.
            lighting.ColorPoints = new[]
            {
                new DaytimeLightingChange.ColorPoint { Hour = 20, ColorBackground = new Color(0, 0, 0), ColorBuilding = new Color(0, 0, 0) },
                new DaytimeLightingChange.ColorPoint { Hour = 6, ColorBackground = new Color(1, 1, 1), ColorBuilding = new Color(0, 1, 0) },
            };
            lighting.UseMockTime = true;
            // At hour 2 the blend runs from 20 to 6, ten hours, and 2 is six hours in, so 0.6 of
            // the way to the hour-6 colour.
            lighting.MockTime = 2;
            lighting.UpdateColors();
            Assert.Equal(0.6f, lighting.BackgroundImage.color.r, 4);
            Assert.Equal(0.6f, lighting.Buildings[0].color.g, 4);

            // At hour 13 the blend runs from 6 to 20, fourteen hours, and 13 is seven hours in, so
            // halfway from white back to black gives 0.5.
            lighting.MockTime = 13;
            lighting.UpdateColors();
            Assert.Equal(0.5f, lighting.BackgroundImage.color.r, 4);
        }

        [Fact]
        public void AnimatorStateBehavioursStopOrRemoveTheirObject()
        {
            var animator = Add<Animator>();
            // Each behaviour is created as a ScriptableObject and its OnStateEnter is called
            // directly, with no animator controller involved.
            ScriptableObject.CreateInstance<DisableAnimatorOnEnterState>().OnStateEnter(animator, new AnimatorStateInfo(), 0);
            Assert.False(animator.enabled);

            ScriptableObject.CreateInstance<DisableOnEnterState>().OnStateEnter(animator, new AnimatorStateInfo(), 0);
            Assert.False(animator.gameObject.activeSelf);

            ScriptableObject.CreateInstance<DestroyAnimatorOnEnterState>().OnStateEnter(animator, new AnimatorStateInfo(), 0);
            // Destroy takes effect only on the next step, so the check follows Engine.Step.
            Engine.Step();
            // Only the Animator component is destroyed; Unity's overloaded == reports it null
            // while its game object remains.
            Assert.True(animator == null);
            Assert.True(animator.gameObject != null);

            var other = Add<Animator>();
            ScriptableObject.CreateInstance<DestroyOnEnterState>().OnStateEnter(other, new AnimatorStateInfo(), 0);
            Engine.Step();
            // DestroyOnEnterState removes the whole game object, not only the Animator.
            Assert.True(other.gameObject == null);
        }

        [Fact]
        public void BlurredScreenshotKeepsTheAspectAndBlendsTheImage()
        {
            // A 400 by 800 screen gives a 1:2 aspect, so a sprite 20 wide must be 40 high.
            Screen.width = 400;
            Screen.height = 800;
            var camera = Add<Camera>();
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = new Color(0.2f, 0.4f, 0.6f, 1f);

            var sprite = ScreenshotHelper.BlurredToSpriteWidth(20, 2, 2);
            Assert.Equal(20, sprite.texture.width);
            Assert.Equal(40, sprite.texture.height);
            // The blurred pixel's green equals the camera background's 0.4, since a solid clear
            // colour is unchanged by blurring.
            Assert.Equal(0.4f, sprite.texture.GetPixel(10, 10).g, 4);
            // The capture must leave no active render texture and no target texture on the camera.
            Assert.Null(RenderTexture.active);
            Assert.Null(camera.targetTexture);

            // A capture method cast from 7 makes ToTextureScale return null instead of a texture.
            Assert.Null(ScreenshotHelper.ToTextureScale(0.5f, (CaptureMethod)7));
        }
    }
}
