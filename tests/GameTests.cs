/*
 * Drives the scenes that Game builds with the same calls the console uses (Launch, Command,
 * Engine.Run and Engine.Frame) and checks the results through object lookups, HUD texts and
 * PlayerPrefs. Play and Lose bring a run to a known point. HitBy and PlaceAt move one object and
 * then run a single frame, so trigger and HUD updates can be checked right after. Engine,
 * PlayerPrefs, Input and Random are static, so each test starts with Game.Launch, which clears the
 * engine, and tests do not run in parallel.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Each test drives the scenes that the start builds, through its clicks, keys and frames.</summary>
public class GameTests {
	/// <summary>
	/// Seeds for UnityEngine.Random. The tests assert that Rainy gives a rainy level and Sunny does
	/// not; LowDraw is the seed used before a heart is placed.
	/// </summary>
	const int Sunny = 2, Rainy = 1, LowDraw = 1;

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test. PlayerPrefs.file
	/// is only set in Main, so here the prefs live in static memory and must be reset. A null
	/// ADS_RESULT makes the ad stub report Finished.
	/// </summary>
	public GameTests () {
		PlayerPrefs.SetFloat ("record", 0);
		Environment.SetEnvironmentVariable ("ADS_RESULT", null);
	}

	/// <summary>
	/// GameObject.Find only matches active objects, so this throws if the controller is hidden or
	/// was destroyed.
	/// </summary>
	static GameController Controller => GameObject.Find ("GameController").GetComponent<GameController> ();
	static Transform Player => Controller.player.transform;
	/// <summary>
	/// False both for a hidden object and for one removed from the scene.
	/// </summary>
	static bool Visible (string name) => GameObject.Find (name) != null;
	static string Lives => Controller.cornerText.text.Split ('\n') [0];

	/// <summary>
	/// Random is seeded after Play and before the difficulty click, so the level the click builds
	/// is the same on every run. Run(7.5) is 375 frames, which is past the countdown: the countdown
	/// test shows the player freed by about 7.4 s.
	/// </summary>
	static GameController Play (string difficulty, int seed = Sunny) {
		Game.Launch ();
		Game.Command ("Play");
		UnityEngine.Random.InitState (seed);
		Game.Command (difficulty);
		Engine.Run (7.5f);
		return Controller;
	}

	/// <summary>
	/// Moving the piece onto the player makes their boxes overlap. The frame's physics step then
	/// sends OnTriggerEnter2D only if they did not overlap in the previous frame.
	/// </summary>
	static void HitBy (GameObject piece) {
		piece.transform.position = Player.position;
		Engine.Frame ();
	}

	/// <summary>
	/// Only x changes. The frame lets the scripts refresh the score and HUD for the new distance.
	/// </summary>
	static void PlaceAt (float x) {
		Player.position = new Vector3 (x, Player.position.y, 0);
		Engine.Frame ();
	}

	/// <summary>A Medium run (no life to spare) hit once after a second of running, through to the ad screen.</summary>
	static GameController Lose () {
		// The 10 s after the hit cover the loss sequence that the next test times at 1.6 + 3.4 + 3
		// = 8 s.
		var controller = Play ("Medium");
		Engine.Run (1);
		HitBy (controller.lvlCtrl.activeRocks [0]);
		Engine.Run (10);
		return controller;
	}

	[Fact]
	public void MenuResetSetsTheBestScoreToZero () {
		PlayerPrefs.SetFloat ("record", 42);
		Game.Launch ();
		Game.Command ("Reset");
		Assert.Equal (0, PlayerPrefs.GetFloat ("record", -1));
		Assert.Equal ("Done !", GameObject.Find ("ResetText").GetComponent<Text> ().text);
	}

	[Fact]
	public void MenuPlayLoadsTheGameScene () {
		Game.Launch ();
		Game.Command ("Play");
		Assert.False (Visible ("MainMenu"));
		Assert.NotNull (Controller);
	}

	/// <summary>
	/// Application.OpenURL only writes to the console, so the output is captured. The original
	/// writer is put back before the assert.
	/// </summary>
	[Fact]
	public void MenuSiteOpensTheStudioPage () {
		Game.Launch ();
		var output = new StringWriter ();
		var console = Console.Out;
		Console.SetOut (output);
		Game.Command ("Site");
		Console.SetOut (console);
		Assert.Contains ("http://studio.example/", output.ToString ());
	}

	[Fact]
	public void GameStartShowsThePickerWithThePlayerFrozen () {
		Game.Launch ();
		Game.Command ("Play");
		Engine.Run (2);
		Assert.True (Visible ("Easy") && Visible ("Medium") && Visible ("Hard"));
		Assert.True (Controller.playerRB.isKinematic);
		Assert.Equal (0, Player.position.x);
	}

	/// <summary>
	/// The texts are checked at 2, 3.5, 4.5, 5.5 and 6.5 s after the click. The player is still
	/// kinematic at 6.5 s and free at 7.4 s.
	/// </summary>
	[Fact]
	public void DifficultyRunsTheCountdownAndBuildsTheLevel () {
		Game.Launch ();
		Game.Command ("Play");
		UnityEngine.Random.InitState (Sunny);
		Game.Command ("Easy");
		var controller = Controller;
		var level = controller.lvlCtrl;
		Assert.False (Visible ("Easy"));
		Assert.Equal ("The run will start !", controller.fullScreenText.text);
		foreach (var (seconds, text) in new [] { (2f, "Ready ?!"), (1.5f, "3"), (1f, "2"), (1f, "1"), (1f, "GO !") }) {
			Engine.Run (seconds);
			Assert.Equal (text, controller.fullScreenText.text);
		}
		Assert.True (controller.playerRB.isKinematic);
		Engine.Run (0.9f);
		Assert.False (controller.playerRB.isKinematic);
		Assert.False (Visible ("fullScreenText"));
		Assert.Equal ("Life: 1", Lives);
		Assert.Equal (6, level.activeGrass.Count);
		Assert.False (level.Rainy);
		Assert.False (GameObject.Find ("rain").GetComponent<ParticleEmitter> ().emit);
	}

	[Fact]
	public void LivesAndSceneryCountsFollowTheDifficulty () {
		// Each pass calls Play, which relaunches and clears the engine, so the passes do not share
		// objects.
		foreach (var (difficulty, lives, pieces) in new [] { ("Easy", 1, 3), ("Medium", 0, 4), ("Hard", 0, 5) }) {
			var level = Play (difficulty).lvlCtrl;
			Assert.Equal ("Life: " + lives, Lives);
			Assert.Equal (new [] { pieces, pieces, pieces }, new [] { level.activeTrees.Count, level.activeRocks.Count, level.activeClouds.Count });
		}
	}

	[Fact]
	public void RainyLevelHasRainSlowerPushAndOnlyTheFourthCloud () {
		var level = Play ("Hard", Rainy).lvlCtrl;
		Assert.True (level.Rainy);
		Assert.True (GameObject.Find ("rain").GetComponent<ParticleEmitter> ().emit);
		Assert.Same (level.rainySky, RenderSettings.skybox);
		Assert.Equal (5f, Controller.controls.forwardForce);
		// Assert.Same can pass because Instantiate copies components with MemberwiseClone, which
		// copies the sprite reference rather than the sprite.
		var rainCloud = level.clouds [3].GetComponent<SpriteRenderer> ().sprite;
		Assert.All (level.activeClouds, c => Assert.Same (rainCloud, c.GetComponent<SpriteRenderer> ().sprite));
	}

	[Fact]
	public void PlayerRunsJumpsAndTheHelpersFollow () {
		var controller = Play ("Easy");
		Engine.Run (1);
		// On the ground, y stays near the floor limit of -3.5 set by the antifall box. Holding
		// space for one second must lift the player above -1.
		Assert.True (Player.position.x > 2 && Player.position.y < -1);
		Game.Command ("hold 1");
		Assert.True (Player.position.y > -1);
		var x = Player.position.x;
		// The helpers sit at fixed offsets from the player's x: floor at y -5, ceiling at y 9,
		// camera +3, destructor -16, particles 0.
		Assert.Equal ((x, -5f), (GameObject.Find ("antifall").transform.position.x, GameObject.Find ("antifall").transform.position.y));
		Assert.Equal ((x, 9f), (GameObject.Find ("antijump").transform.position.x, GameObject.Find ("antijump").transform.position.y));
		Assert.Equal (x + 3f, GameObject.Find ("Main Camera").transform.position.x);
		Assert.Equal (x - 16f, GameObject.Find ("destructor").transform.position.x);
		Assert.Equal (x, GameObject.Find ("MoveParticle").transform.position.x);
	}

	[Fact]
	public void SpeedCapRisesWithDistanceByDifficulty () {
		// Each distance is the number of units per extra unit of speed cap. Easy at x ≈ 310 gives
		// a cap of 6 + 310/500 = 6.62, and the velocity may exceed it by up to 0.25.
		foreach (var (difficulty, distance) in new [] { ("Easy", 500f), ("Medium", 250f), ("Hard", 150f) }) {
			var controls = Play (difficulty).controls;
			PlaceAt (300);
			Engine.Run (2);
			float cap = controls.forwardForce + Player.position.x / distance;
			Assert.InRange (controls.playerRB.velocity.x, cap, cap + 0.25f);
		}
	}

	[Fact]
	public void HudShowsLivesScoreSpeedAndBestScore () {
		PlayerPrefs.SetFloat ("record", 77);
		var controller = Play ("Easy");
		// 100.7 is shown as 100, and 100 of Easy's 500 bonus points fills the bar to 20%.
		PlaceAt (100.7f);
		Assert.Equal ("Life: 1\nScore: 100", controller.cornerText.text);
		Assert.Matches (@"^Speed: \d+\.\d\nHighScore: 77$", controller.Bottom.text);
		Assert.Equal (20, controller.bonusSlider.value, 0.5f);
	}

	[Fact]
	public void ScoreMultiplierAndBonusBarLifeFollowTheDifficulty () {
		// fill is the score that completes the bonus bar. Medium's first placement is x = 375 /
		// 1.25 + 0.5 = 300.5, which gives a score near 375 and a bar at 75%. The second placement
		// is x = 400.5, which gives a score of 500 and one extra life.
		foreach (var (difficulty, multiplier, fill) in new [] { ("Easy", 1f, 500f), ("Medium", 1.25f, 500f), ("Hard", 1.5f, 1000f) }) {
			var controller = Play (difficulty);
			string lives = Lives;
			PlaceAt (fill * 0.75f / multiplier + 0.5f);
			Assert.Equal (fill * 0.75f, controller.score, 1f);
			Assert.Equal (75, controller.bonusSlider.value, 1f);
			Assert.Equal (lives, Lives);
			PlaceAt (fill / multiplier + 0.5f);
			// "1" is replaced before "0", so "Life: 0" becomes "Life: 1" and not "Life: 2".
			Assert.Equal (lives.Replace ("1", "2").Replace ("0", "1"), Lives);
		}
	}

	[Fact]
	public void HitCostsALifeThenFourInvulnerableSecondsThenLosesAtZero () {
		var controller = Play ("Easy");
		var level = controller.lvlCtrl;
		HitBy (level.activeTrees [0]);
		Assert.Equal ("Life: 0", Lives);
		Assert.Null (level.activeTrees [0].GetComponent<SpriteRenderer> ().sprite);
		Assert.True (Visible ("scoreSub"));
		// After 3 s the player is still inside the 4 s window, so the rock costs nothing. After
		// another 1.1 s the window has passed, and the cloud ends the run.
		Engine.Run (3);
		HitBy (level.activeRocks [0]);
		Assert.Equal ("Life: 0", Lives);
		Assert.False (controller.playerRB.isKinematic);
		Engine.Run (1.1f);
		HitBy (level.activeClouds [0]);
		Assert.True (controller.playerRB.isKinematic);
	}

	[Fact]
	public void LosingSavesOnlyAHigherScoreThenShowsTheAdScreen () {
		var controller = Play ("Medium");
		Engine.Run (1);
		HitBy (controller.lvlCtrl.activeRocks [0]);
		// The first run starts with the record at 0 from the constructor, so any positive score is
		// a new best.
		Assert.Equal ("New HighScore !", controller.fullScreenText.text);
		Assert.True (controller.score > 0);
		Assert.Equal (controller.score, PlayerPrefs.GetFloat ("record", 0));
		Engine.Run (1.6f);
		Assert.Equal ("You lose", controller.fullScreenText.text);
		Engine.Run (3.4f);
		Assert.Equal ("Your score " + controller.score, controller.fullScreenText.text);
		Engine.Run (3);
		Assert.True (Visible ("adsScreen") && Visible ("Continue") && Visible ("Restart"));
		Assert.False (Visible ("cornerText"));

		// A record above any reachable score is left unchanged, and the loss goes straight to "You
		// lose".
		PlayerPrefs.SetFloat ("record", 10000);
		controller = Play ("Medium");
		Engine.Run (1);
		HitBy (controller.lvlCtrl.activeRocks [0]);
		Assert.Equal ("You lose", controller.fullScreenText.text);
		Assert.Equal (10000, PlayerPrefs.GetFloat ("record", 0));
	}

	[Fact]
	public void HeartsAppearAheadAndGivePointsByDifficulty () {
		foreach (var (difficulty, points) in new [] { ("Easy", 5), ("Medium", 15), ("Hard", 25) }) {
			var controller = Play (difficulty);
			var level = controller.lvlCtrl;
			UnityEngine.Random.InitState (LowDraw);
			// StartCoroutine runs to the first yield at once, so the heart already exists when the
			// next line reads it.
			level.StartCoroutine (level.Heart ());
			var heart = level.hearts.Last ();
			Assert.InRange (heart.transform.position.x - Player.position.x, 15, 50);
			Assert.Equal (-1.5f, heart.transform.position.y);
			float score = controller.score;
			HitBy (heart);
			Assert.Equal ("+ " + points, controller.fullScreenText.text);
			Assert.Equal (score + points, controller.score, 1f);
			Assert.DoesNotContain (heart, Engine.objects);
		}
	}

	[Fact]
	public void HeartOnAnObstacleIsRemovedAndTriedAgain () {
		var level = Play ("Easy").lvlCtrl;
		UnityEngine.Random.InitState (LowDraw);
		// MoveNext runs the first step without registering the iterator with Engine, so only the
		// level's own heart loop keeps running.
		level.Heart ().MoveNext ();
		var heart = level.hearts.Last ();
		heart.transform.position = level.activeTrees [0].transform.position;
		// Reseeding makes the replacement heart drawn during the frame use the same value.
		UnityEngine.Random.InitState (LowDraw);
		Engine.Frame ();
		Assert.DoesNotContain (heart, Engine.objects);
		Assert.NotSame (heart, level.hearts.Last ());
		Assert.Contains (level.hearts.Last (), Engine.objects);
		// Still one heart loop: in 18 s it arms again two or three times, every 6.02 s.
		int rearms = 0;
		for (int n = 0; n < 900; n++) {
			Engine.Frame ();
			rearms += level.heartActive ? 1 : 0;
		}
		Assert.InRange (rearms, 2, 3);
	}

	[Fact]
	public void DestructorRecyclesSceneryAndNamesStayIndexes () {
		var level = Play ("Easy").lvlCtrl;
		Engine.Run (1.5f);
		// Names are list indexes, and the tiles are 5.12 apart, the width of the grass box,
		// starting at -5.12.
		Assert.Equal (new [] { "0", "1", "2", "3", "4", "5" }, level.activeGrass.Select (g => g.name));
		for (int i = 0; i < 6; i++) {
			Assert.Equal (-5.12f + 5.12f * i, level.activeGrass [i].transform.position.x, 0.01f);
		}
		var destructor = GameObject.Find ("destructor").transform.position;
		foreach (var pieces in new [] { level.activeTrees, level.activeRocks, level.activeClouds }) {
			var piece = pieces [1];
			// The destructor is a 1 by 20 trigger, so placing a piece on it starts an overlap in
			// the next frame.
			piece.transform.position = destructor;
			Engine.Frame ();
			Assert.DoesNotContain (piece, Engine.objects);
			Assert.Equal (Enumerable.Range (0, pieces.Count).Select (n => n.ToString ()), pieces.Select (p => p.name));
			Assert.True (pieces.Last ().transform.position.x >= Player.position.x + 14);
		}
		var tree = level.activeTrees [0];
		var rock = level.activeRocks [0];
		// Both are triggers, so their overlap sends OnTriggerEnter2D to both. One of them must be
		// gone, while the tree count stays at Easy's 3.
		rock.transform.position = tree.transform.position;
		Engine.Frame ();
		Assert.False (Engine.objects.Contains (tree) && Engine.objects.Contains (rock));
		Assert.Equal (3, level.activeTrees.Count);
	}

	[Fact]
	public void ContinueAfterAFinishedVideoResumesTheRunOnce () {
		var controller = Lose ();
		Game.Command ("Continue");
		Assert.Equal ("Thank you! You can continue !", GameObject.Find ("Ads").GetComponent<Ads> ().ResultText.text);
		Assert.False (Visible ("adsScreen"));
		Engine.Run (2.5f);
		Assert.Equal ("Life: 1", Lives);
		Assert.False (controller.playerRB.isKinematic);
		// After the continue, two more hits (5 s apart, so past the 4 s window) use up the
		// restored life and then end the run.
		HitBy (controller.lvlCtrl.activeRocks [1]);
		Engine.Run (5);
		HitBy (controller.lvlCtrl.activeTrees [0]);
		Engine.Run (10);
		Assert.True (Visible ("Restart"));
		Assert.False (Visible ("Continue"));
		Assert.Equal ("You have already use your continue for this run", GameObject.Find ("ResultText").GetComponent<Text> ().text);
	}

	[Fact]
	public void SkippedFailedOrMissingVideoGivesNoContinue () {
		foreach (var (outcome, message) in new [] { ("Skipped", "You skipped the ad ! No continue available !"), ("Failed", "Error the ad failed to be shown! Look at your internet !") }) {
			Environment.SetEnvironmentVariable ("ADS_RESULT", outcome);
			Lose ();
			Game.Command ("Continue");
			Assert.False (Visible ("Continue"));
			Assert.Equal (message, GameObject.Find ("ResultText").GetComponent<Text> ().text);
		}
		// None makes Advertisement.IsReady return false. The Continue button then stays visible
		// and no continue is counted.
		Environment.SetEnvironmentVariable ("ADS_RESULT", "None");
		var controller = Lose ();
		Game.Command ("Continue");
		Assert.True (Visible ("Continue"));
		Assert.Equal (0, controller.nbContinue);
	}

	[Fact]
	public void RestartLoadsTheGameAgainWithTheBestScore () {
		var old = Lose ();
		Game.Command ("Restart");
		Assert.NotSame (old, Controller);
		Assert.True (Visible ("Easy"));
		Assert.False (Visible ("adsScreen"));
		Assert.Empty (GameObject.Find ("Ads").GetComponent<Ads> ().ResultText.text.Trim ());
		// After the reload there is still exactly one live Ads component, and its canvas uses the
		// new scene's camera.
		Assert.Single (Engine.Live<Ads> ());
		Assert.Same (GameObject.Find ("Main Camera").GetComponent<Camera> (), Controller.adsS.adsCanvas.worldCamera);
		Assert.EndsWith ("HighScore: " + old.score, Controller.Bottom.text);
	}
}
