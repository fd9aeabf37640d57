/*
 * Holds assorted checks that run with the managers loaded: the update and rate windows, the sound
 * button and its saved choice, the resync window, the MiniPlayManager instance, ScreenshotHelper,
 * MatchPlayer damage, and ManualBrain input. The constructor records calls to two server functions
 * in ServerCalls, each as its name followed by its argument. Open<T> opens a window by ID with an
 * optional context and casts its controller. Where a check needs a frame for a call or a refresh
 * to take place, the test calls Engine.Step.
 */
using System.Linq;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.AI.Soccer;
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Screens.LevelScreen.Controls;
using Assets.Scripts.Utils;
using Assets.Scripts.Windows;
using Example;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using GameCore = Assets.Scripts.Core.Game;

namespace Game.Tests
{
    public class RestTests : EndTest
    {
        public RestTests()
        {
            LoadManagers();
            // Only these two functions are recorded, and recording begins before any test runs, so
            // Assert.Single sees each test's single call.
            RecordCalls("RequestAppUpdateReward", "ReportDataResync");
        }

        private static T Open<T>(WindowID id, object context = null) where T : BaseWindowController
        {
            // The cast throws if the window's controller is not a T.
            return (T)GameCore.WindowMgr.OpenWindow(id, null, context).WindowController;
        }

        [Fact]
        public void UpdateAndRateButtonsOpenTheStorePageAndTheUpdateAsksForItsReward()
        {
            var update = Open<UpdateVersionWindowController>(WindowID.UpdateVersionWindow);
            Assert.Equal("+101", update.Display.text);
            Assert.True(update.UpdateAppButton.Click());
            // One step lets the reward request go out before ServerCalls is read.
            Engine.Step();
            Assert.Equal("RequestAppUpdateReward null", Assert.Single(ServerCalls));
            Assert.Contains("OpenURL market://details?id=" + Application.identifier, Debug.Lines);

            // Clearing the log ensures the Single below sees only the rate window's own line.
            Debug.Lines.Clear();
            Assert.True(Open<BaseWindowController>(WindowID.RateAppWindow).GetComponentInChildren<Button>().Click());
            Assert.Equal("OpenURL market://details?id=" + Application.identifier, Assert.Single(Debug.Lines));
        }

        [Fact]
        public void SoundButtonCyclesMusicAndSoundAndTheChoiceIsKeptAcrossARestart()
        {
            var button = Open<BaseWindowController>(WindowID.GlobalSettingsWindow).GetComponentInChildren<SoundButtonController>();
            Engine.Step();
            // From both on, the first click mutes only the music.
            Assert.True(button.GetComponent<Button>().Click());
            Assert.True(SoundManager.MusicMuted);
            Assert.False(SoundManager.SFXMuted);

            // A new run reloads the saved settings, which shows the muted music was stored.
            NewRun();
            Scenes.RegisterAll();
            LoadManagers();
            Assert.False(GlobalData.ApplicationData.MusicEnabled);
            Assert.True(SoundManager.MusicMuted);
            button = Open<BaseWindowController>(WindowID.GlobalSettingsWindow).GetComponentInChildren<SoundButtonController>();
            Engine.Step();
            Assert.Equal("Settings/MusicOff", button.transform.Find("TextMusic").GetComponent<Localize>().Term);
            Assert.Equal("Settings/SoundOn", button.transform.Find("TextSound").GetComponent<Localize>().Term);
            // With music off, the next click mutes the sound too; the third click unmutes both,
            // closing the cycle.
            Assert.True(button.GetComponent<Button>().Click());
            Assert.True(SoundManager.SFXMuted);
            Assert.False(GlobalData.ApplicationData.SoundEnabled);
            Assert.Equal("Settings/SoundOff", button.transform.Find("TextSound").GetComponent<Localize>().Term);
            Assert.True(button.GetComponent<Button>().Click());
            Assert.False(SoundManager.MusicMuted || SoundManager.SFXMuted);
        }

        [Fact]
        public void ResyncReportsItsReasonLoadsAgainAndClosesItsWindow()
        {
            // The resync reason is passed as the window's context and is reported as JSON under
            // "Context".
            Open<ServerSyncWindowController>(WindowID.ServerSyncWindow, PlayfabManager.DataResyncContext.FreeCardsCountMismatch);
            // The window closes itself once the reload is done, with nothing else clicking it.
            Assert.True(Engine.RunUntil(() => GameCore.WindowMgr.OpenedWindows.Count == 0, 10));
            Assert.Equal("ReportDataResync {\"Context\":\"FreeCardsCountMismatch\"}", Assert.Single(ServerCalls));
        }

        [Fact]
        public void SecondMiniPlayManagerLeavesTheFirstAsTheInstance()
        {
            var first = Assets.Scripts.WebGL.MiniPlayManager.Instance;
            Assert.NotNull(first);
            // Adding a second manager and stepping a frame must leave the first as Instance.
            Add<Assets.Scripts.WebGL.MiniPlayManager>();
            Engine.Step();
            Assert.Same(first, Assets.Scripts.WebGL.MiniPlayManager.Instance);
        }

        [Fact]
        public void ScreenshotPutsBackACamerasOwnTarget()
        {
            var target = new RenderTexture(4, 4, 24);
            var camera = Add<Camera>();
            camera.targetTexture = target;
            // Rendering the screenshot must give back the camera's own target texture once it is
            // done.
            DorlaVia.Utils.ScreenshotHelper.ToTexture();
            Assert.Same(target, camera.targetTexture);
        }

        [Fact]
        public void MatchPlayerTakesDamageThroughArmourIsEliminatedAndRevived()
        {
            var controller = Add<PlayerController>();
            var player = new MatchPlayer(controller, new LevelCardSetup { CardID = CardID.Horvath, Level = 1 }, null);
            // A level 1 Horvath card starts with 60 health.
            Assert.Equal(60, player.Health);
            int eliminated = 0, revived = 0;
            player.OnEliminated += () => eliminated++;
            player.OnRevived += () => revived++;

            player.Armor = 0.25f;
            // A quarter of armour cuts 40 to 30, so health falls from 60 to 30.
            player.DamageByAbility(40);
            Assert.Equal(30, player.Health);
            player.GoalMultiplierIncoming = 2;
            // The goal multiplier doubles 40 to 80, more than the 30 left with or without armour,
            // so health stops at 0 and the player is eliminated.
            player.DamageByGoal(40);
            Assert.Equal(0, player.Health);
            Assert.True(player.IsEliminated);
            // Damage after elimination does not raise the event a second time.
            player.DamageByAbility(40);
            Assert.Equal(1, eliminated);

            // Setting health above 0 revives the player and raises the revived event once.
            player.Health = 10;
            Assert.False(player.IsEliminated);
            Assert.Equal(1, revived);
        }

        [Fact]
        public void ManualBrainKeysAndTouchButtonsMoveThePlayer()
        {
            var touch = Inspector.Make<LevelTouchControls>("Touch", t =>
            {
                t.LeftButton = Add<PointerDownListener>("Left");
                t.RightButton = Add<PointerDownListener>("Right");
                t.JumpButton = Add<PointerDownListener>("Jump");
                t.KickButton = Add<PointerDownListener>("Kick");
                t.AbilityButton = Add<PointerDownListener>("Ability");
                t.Presets = new[] { ScriptableObject.CreateInstance<ControlsPreset>(), ScriptableObject.CreateInstance<ControlsPreset>() };
                t.Presets[0].ID = "Default";
                t.Presets[0].LeftPosition = new Vector2(10, 20);
                t.Presets[1].ID = "Mirrored";
                t.Presets[1].LeftPosition = new Vector2(-10, 20);
            });
            // The first preset, Default, places the left button when the controls are made.
            Assert.Equal(new Vector2(10, 20), ((RectTransform)touch.LeftButton.transform).anchoredPosition);
            // Changing ControlType moves the button to the Mirrored preset at once, with no extra
            // step.
            GlobalData.ApplicationData.ControlType = "Mirrored";
            Assert.Equal(new Vector2(-10, 20), ((RectTransform)touch.LeftButton.transform).anchoredPosition);

            var player = Add<SoccerPlayerInteligence>();
            player.Controls = new SoccerPlayerInteligence.CurrentPlayerControls();
            player.LevelTouchControls = touch;
            player.Initialize(CardID.Horvath, ScriptableObject.CreateInstance<ManualBrain>());
            Assert.Equal(60, player.PlayerStats.Health);

            // A -1 axis moves left and Fire1 kicks, both read by ManualBrain during Think.
            Input.SetAxis("Horz1", -1f);
            Input.PressButton("Fire1");
            player.Think();
            Assert.True(player.Controls.MoveLeft && player.Controls.Kick);
            Assert.False(player.Controls.MoveRight || player.Controls.Jump);
            Engine.Step();
            // A pointer down on the touch jump button makes Think report a jump, and the kick is
            // no longer reported.
            touch.JumpButton.OnPointerDown(new PointerEventData());
            player.Think();
            Assert.True(player.Controls.MoveLeft && player.Controls.Jump);
            Assert.False(player.Controls.Kick);

            player.ThinkingEnabled = false;
            // With thinking off, Think clears the movement but leaves the jump from the touch
            // button in place.
            player.Think();
            Assert.False(player.Controls.MoveLeft);
            Assert.True(player.Controls.Jump);
        }
    }
}
