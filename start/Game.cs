// The console start: does the Unity host's part. It builds the scenes "MainMenu" and "Game2" in code
// (blank placeholders for art), runs the frames, takes typed lines and prints the visible texts and
// buttons after each one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game {

	public static void Main () {
		PlayerPrefs.file = "playerprefs.txt";
		Launch ();
		Show ();
		string line;
		while ((line = Console.ReadLine ()) != null && line.Trim () != "quit") {
			Command (line.Trim ());
			Show ();
		}
	}

	/// <summary>Registers the two scenes and loads "MainMenu", as a new launch of the game.</summary>
	public static void Launch () {
		Engine.Clear ();
		SceneManager.scenes ["MainMenu"] = BuildMenu;
		SceneManager.scenes ["Game2"] = BuildGame;
		SceneManager.LoadScene ("MainMenu");
		Engine.Frame ();
	}

	/// <summary>A visible button's name clicks it, then one frame runs; "wait S" lets S seconds pass,
	/// "hold S" the same with space held.</summary>
	public static void Command (string line) {
		var words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 2 && (words [0] == "wait" || words [0] == "hold")
			&& float.TryParse (words [1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
			if (words [0] == "hold") {
				Input.keys.Add ("space");
			}
			Engine.Run (seconds);
			Input.keys.Remove ("space");
			return;
		}
		var button = Engine.Live<Button> ().FirstOrDefault (b => b.name == line);
		if (button == null) {
			Console.WriteLine ("No visible button '" + line + "'");
			return;
		}
		button.onClick ();
		Engine.Frame ();
	}

	static void Show () {
		Console.WriteLine ("[" + Engine.time.ToString ("F2", CultureInfo.InvariantCulture) + " s]");
		foreach (var t in Engine.Live<Text> ().Where (t => t.text.Trim () != "")) {
			Console.WriteLine ("  " + t.name + ": " + t.text.Replace ("\n", " | "));
		}
		foreach (var s in Engine.Live<Slider> ()) {
			Console.WriteLine ("  " + s.name + ": " + s.value.ToString ("F0", CultureInfo.InvariantCulture) + "%");
		}
		Console.WriteLine ("  buttons: " + string.Join (", ", Engine.Live<Button> ().Select (b => b.name)));
	}

	static GameObject Make (string name, Transform parent = null, string tag = "Untagged") {
		var o = new GameObject (name, tag);
		o.transform.SetParent (parent);
		return o;
	}

	static Text Label (string name, string text = "", Transform parent = null) {
		var label = Make (name, parent).AddComponent<Text> ();
		label.text = text;
		return label;
	}

	static GameObject Click (string name, Action onClick, Transform parent = null) {
		var button = Make (name, parent);
		button.AddComponent<Button> ().onClick = onClick;
		return button;
	}

	static Collider2D Box (GameObject o, float width, float height, bool trigger) {
		var box = o.AddComponent<Collider2D> ();
		box.size = new Vector2 (width, height);
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>A blank placeholder kept out of the scene, for Instantiate; obstacles and the heart carry the Obstacle script.</summary>
	static GameObject Prefab (string name, string tag, float width, float height, bool obstacle = true) {
		var prefab = Make (name, null, tag);
		Engine.objects.Remove (prefab);
		Box (prefab, width, height, true);
		if (obstacle) {
			prefab.AddComponent<Obstacle> ();
			prefab.AddComponent<SpriteRenderer> ().sprite = new Sprite ();
		}
		return prefab;
	}

	static void BuildMenu () {
		var menu = Make ("MainMenu").AddComponent<MainMenu> ();
		menu.anim = menu.gameObject.AddComponent<Animator> ();
		Label ("ResetText");
		Click ("Play", () => menu.LoadLevel ("Game2"));
		Click ("Reset", menu.Reset);
		Click ("Site", menu.Site);
	}

	/// <summary>Box sizes: floor (antifall, y -5) and ceiling (antijump, y 9) hold the player between
	/// y -3.5 and 7.5; trees (y -3) and rocks (y -2.6) reach a player on the ground, clouds (y 4 to 8)
	/// one high up; the destructor reaches from y -10 to 10.</summary>
	static void BuildGame () {
		var controller = Make ("GameController", null, "GameController").AddComponent<GameController> ();
		var level = Make ("Level", null, "level").AddComponent<Level> ();
		var player = Make ("Player", null, "Player");
		var controls = player.AddComponent<Controls> ();
		controls.forwardForce = 6f;
		controller.playerRB = player.AddComponent<Rigidbody2D> ();
		controller.anim = player.AddComponent<Animator> ();
		Box (player, 1, 1, false);
		Box (Make ("antifall", null, "antifall"), 4, 2, false);
		Box (Make ("antijump", null, "antijump"), 4, 2, false);
		Make ("Main Camera", null, "MainCamera").AddComponent<Camera> ();
		Box (Make ("destructor", null, "Destructor"), 1, 20, true).gameObject.AddComponent<destructor> ();
		Make ("MoveParticle").AddComponent<ParticleEmitter> ();
		Make ("rain").AddComponent<ParticleEmitter> ();

		var ads = Make ("Ads").AddComponent<Ads> ();
		var adsScreen = Make ("adsScreen", ads.transform);
		adsScreen.AddComponent<Canvas> ();
		ads.Continue = Click ("Continue", ads.displayAd, adsScreen.transform);
		Click ("Restart", ads.restart, adsScreen.transform);
		ads.ResultTextObj = Label ("ResultText", "", adsScreen.transform).gameObject;

		controller.player = player;
		controller.controls = controls;
		controller.cornerText = Label ("cornerText");
		controller.fullScreenText = Label ("fullScreenText");
		controller.Bottom = Label ("Bottom");
		controller.bonusSlider = Make ("bonusSlider").AddComponent<Slider> ();
		controller.scoreAdd = Label ("scoreAdd", "+1 life").gameObject;
		controller.scoreSub = Label ("scoreSub", "-1 life").gameObject;
		controller.spawnHalo = Make ("spawnHalo");
		controller.difficultyBackground = Make ("difficultyBackground");
		controller.difficultyDisplay = Make ("difficultyDisplay");
		foreach (var difficulty in new [] { "Easy", "Medium", "Hard" }) {
			Click (difficulty, () => controller.setDifficulty (difficulty), controller.difficultyDisplay.transform);
		}

		level.controller = controller;
		level.player = player;
		level.leveltransform = level.treesFolder = level.rocksFolder = level.cloudsFolder = level.transform;
		level.grass = new [] { Prefab ("grass", "Background", 5.12f, 1, false) };
		level.trees = new [] { Prefab ("tree", "Trees", 1, 2) };
		level.rocks = new [] { Prefab ("rock", "Rocks", 1, 1.4f) };
		level.clouds = Enumerable.Range (0, 4).Select (n => Prefab ("cloud" + n, "Clouds", 2, 1)).ToArray ();
		level.heartPrefab = Prefab ("heart", "Heart", 1, 1);
		level.activeGrass = new List<GameObject> ();
		level.activeTrees = new List<GameObject> ();
		level.activeRocks = new List<GameObject> ();
		level.activeClouds = new List<GameObject> ();
		level.hearts = new List<GameObject> ();
		level.heartActive = true;
		level.rainySky = new Material ();
	}
}
