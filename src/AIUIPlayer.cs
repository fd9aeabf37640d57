/*
 * Drives the game's menus automatically while AI is set. Each frame it finds the ScreenManager and
 * acts on the current screen. On Campaign it closes open windows and presses the start-match
 * button. On Level it opens the reward chest, schedules a delayed press of Continue, and turns
 * Autoplay on, which calls StartAIMatch to record the opponent and find the MatchManager.
 * ClickButton and Update share the runningClick flag, so only one delayed click waits at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.ExternalAssets.DorlaVia.View.Screen;
using Assets.ExternalAssets.DorlaVia.View.Window;
using Assets.Scripts.Graphic;
using Assets.Scripts.Playfab;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Saving;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

public class AIUIPlayer : MonoBehaviour {
	public bool AI;
	public bool stopAfterMatch;
	public bool speedUpInLevel = true;
	/// <summary>
	/// Assigned to Time.timeScale when Autoplay is turned on and speedUpInLevel is set; 10 makes
	/// game time run ten times faster than real time.
	/// </summary>
	public float speedUp = 10;
	public bool loging = true;
	ScreenManager screen;
	public List<string> Logs;

	public string battleLog;
	private string fileName;

	private MatchManager matchManager;
	private bool MatchStart;
	private bool startOverTime;
	private bool runningClick;

	// Use this for initialization
	void Start () {
	}

	private void Update() {
		if (AI == false) {
			return;
		}

		// The scene search runs only while no ScreenManager is cached; Unity's bool test also
		// treats a destroyed one as missing.
		if (!screen) {
			screen = (ScreenManager)FindObjectOfType(typeof (ScreenManager));
			if (!screen) {
				return;
			}
		}

		if (screen.CurrentScreenID == "Campaign") {
			
			// Takes effect on the next Campaign screen: AI turns off and the flag clears, so no
			// further match is started.
			if (stopAfterMatch) {
				AI = false;
				stopAfterMatch = false;
			return;
			}
			if (Singleton<WindowManager>.Instance.OpenedWindows.Count > 0) {
				foreach (var wd in Singleton<WindowManager>.Instance.OpenedWindows) {
					wd.WindowController.CloseWindow();
				}
			}
			GameObject goStartMatch = GameObject.Find("ButtonStartMatch");
			var btnStartMatch = goStartMatch != null ? goStartMatch.GetComponent<Button>() : null;
			if (btnStartMatch) {
				btnStartMatch.onClick.Invoke();
			}
		}

		if (screen.CurrentScreenID == "Level") {
			GameObject go;
			go = GameObject.Find("REWARDS");
			if (go && go.activeSelf) {
				var reward = go.GetComponent<CardRewardsDisplay>();
				if (reward && reward.ChestButton.interactable) {
					reward.ChestButton.onClick.Invoke();
				}
			}
			
			go = GameObject.Find("ButtonContinue");
			if (go && go.activeSelf) {
				var btnContinue = go.GetComponent<Button>();
				if (MatchStart) {
					MatchAIEnd();
				}

				// Update sees the Continue button every frame. runningClick keeps only one delayed
				// click pending at a time.
				if (!runningClick) {
					StartCoroutine(ClickButton(btnContinue));
				}
			}
			
			go = GameObject.Find("Autoplay");
			var toggleBtn = go ? go.GetComponent<Assets.Scripts.Core.Graphic.ToggleButton>() : null;
			// Pressed only while the toggle is off, so StartAIMatch runs once per level rather
			// than every frame.
			if (toggleBtn && !toggleBtn.Toggled) {
				//bat autoplay
				toggleBtn.Button.onClick.Invoke();

				if (speedUpInLevel) {
					Time.timeScale = speedUp;
				}
				StartAIMatch();
			}
		}
	}

	void MatchAIEnd() {
	}

	private void StartAIMatch() {
		MatchStart = true;
		startOverTime = false;
		// battleLog becomes "opponent, crowns".
		battleLog = Singleton<PlayfabManager>.Instance.OpponentName;
		battleLog += ", " + Singleton<PlayfabManager>.Instance.Crowns;

		GameObject go = GameObject.Find("MatchManager");

		if (go) {
			matchManager = go.GetComponent<MatchManager>();
		}
		else {
			Debug.LogError("Not found match manager");
		}
	}

	/// <summary>
	/// Counts eliminated players; an empty list gives 0.
	/// </summary>
	int playerDie(List<MatchPlayer> players) {
		int count = 0;
		foreach (MatchPlayer player in players) {
			if (player.IsEliminated)
				count++;
		}

		return count;
	}

	private void Log(string text) {
		if (Logs == null) {
			Logs = new List<string>();
		}

		// The file name is fixed on first use from the player name plus hour and minute, e.g.
		// 14:07 appends "147".
		if (fileName == null) {
			var name = Singleton<PlayfabManager>.Instance.PlayerName;
			fileName = name + DateTime.Now.Hour + DateTime.Now.Minute;
		}
		
		System.IO.File.AppendAllText(StandardPaths.SaveDataDirectory + "\\Log\\" + fileName + ".csv", "\n" + text);
		
		Logs.Add(battleLog);
	}

	IEnumerator ClickButton(Button btn) {
		if (!btn || runningClick) {
			yield break;
		}

		runningClick = true;
		// WaitForSecondsRealtime ignores timeScale, so the sped-up game still waits a full real
		// second.
		yield return new WaitForSecondsRealtime(1);
		runningClick = false;
		btn.onClick.Invoke();
	}
}
