/*
 * Runs one play session. Start hides the gameplay UI and starts BeginGame, which freezes the
 * player and shows the difficulty picker. setDifficulty sets the starting lives and starts Spawn,
 * which builds the level through Level.StartUp, plays a countdown and releases the player. Every
 * frame HudRefresh rebuilds the score from the player's x position and bonusPoint, and grants a
 * life each time the bonus bar fills. Hit handles collisions: a heart adds points, and anything
 * else costs a life or starts lose, which opens the Ads screen. runContinue resumes play after a
 * finished ad.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {

	public GameObject player;
	public Animator anim;
	public Text cornerText;
	public Text fullScreenText;
	public Text Bottom;
	public Slider bonusSlider;
	public GameObject difficultyDisplay;
	public GameObject scoreAdd;
	public GameObject scoreSub;
	public GameObject spawnHalo;
	public bool Android;
	public Controls controls;
	public Rigidbody2D playerRB;
	public GameObject difficultyBackground;
	public Ads adsS;

	private ParticleEmitter particleEmit;
	private float record;
	public float score;
	/// <summary>
	/// Count of bonus bars already filled. HudRefresh subtracts that many bars of score, so the
	/// slider shows progress inside the current bar only.
	/// </summary>
	private int barFull;
	public string difficulty;
	/// <summary>
	/// Extra lives. Hit ends the run when this is zero instead of letting it go below zero.
	/// </summary>
	private int nbVie;
	private bool invunerable;
	private ParticleEmitter rain;
	private float bonusPoint;
	/// <summary>
	/// Ads.display reads this and hides Continue once it is above zero, so a run gets one continue.
	/// </summary>
	public int nbContinue;
	public Level lvlCtrl;

	void Start () {
		adsS = GameObject.Find ("Ads").GetComponent<Ads>();
		lvlCtrl = GameObject.Find ("Level").GetComponent<Level> ();
		difficultyDisplay.SetActive (false);
		difficultyBackground.gameObject.SetActive (false);
		fullScreenText.gameObject.SetActive (false);
		scoreAdd.gameObject.SetActive (false);
		scoreSub.gameObject.SetActive (false);
		spawnHalo.SetActive (false);
		// The stored high score is read once per scene load and shown in the HUD.
		record = PlayerPrefs.GetFloat ("record", 0);
		playerRB.isKinematic = false;
		rain = GameObject.Find ("rain").GetComponent<ParticleEmitter> ();
		rain.emit = false;
		bonusPoint = 0;

		StartCoroutine (BeginGame());
	}
	
	void Update () {
		HudRefresh ();
	}

	IEnumerator Spawn () {
		difficultyBackground.gameObject.SetActive (false);
		spawnHalo.SetActive (true);
		// StartUp must run first because it rolls the weather that sets lvlCtrl.Rainy, which is
		// checked below.
		lvlCtrl.StartUp ();
		anim.Play ("spawn");
		fullScreenText.text = "The run will start !";

		yield return new WaitForSeconds (2.0F);
		fullScreenText.color=Color.green;
		fullScreenText.text = "Ready ?!";

		yield return new WaitForSeconds (1.5F);
		fullScreenText.color=Color.black;
		fullScreenText.text = "3";

		yield return new WaitForSeconds (1.0F);
		fullScreenText.color=Color.red;
		fullScreenText.text = "2";

		yield return new WaitForSeconds (1.0F);
		fullScreenText.color=Color.green;
		fullScreenText.text = "1";

		yield return new WaitForSeconds (1.0F);
		fullScreenText.color=Color.blue;
		fullScreenText.text = "GO !";

		yield return new WaitForSeconds (0.5F);
		yield return new WaitForSeconds (0.4F);

		// This point is reached 7.4 s after Spawn starts (2 + 1.5 + 1 + 1 + 1 + 0.5 + 0.4).
		spawnHalo.SetActive (false);

		fullScreenText.gameObject.SetActive (false);
		cornerText.gameObject.SetActive (true);
		Bottom.gameObject.SetActive (true);
		bonusSlider.gameObject.SetActive (true);
		bonusSlider.value = 0;
		// Physics is switched back on only now, so the player cannot move during the countdown.
		controls.playerRB.isKinematic = false;
		if (lvlCtrl.Rainy) {
			// On rainy runs the base push is overwritten with 5. Controls adds distanceBonus to it
			// and clamps speed to it.
			controls.forwardForce = 5f;
		}
		yield return new WaitForSeconds (3.2F);

		yield return null;
	}

	IEnumerator BeginGame() {
		// Kinematic holds the player still until Spawn releases it.
		playerRB.isKinematic = true;
		fullScreenText.gameObject.SetActive (true);
		bonusSlider.gameObject.SetActive (false);
		cornerText.gameObject.SetActive (false);
		Bottom.gameObject.SetActive (false);
		fullScreenText.color=Color.red;
		anim.Play ("desactivated");
		difficultyDisplay.SetActive (true);
		difficultyBackground.SetActive (true);

		yield return null;
	}

	/// <summary>
	/// Worked example on Medium: x = 412.7 gives floor 412 × 1.25 = 515, plus bonusPoint 0. With
	/// barFull 0, (515 − 0) × 100 / 500 = 103, which is at least 100, so the slider resets, barFull
	/// becomes 1 and a life is added. The next frame shows (515 − 500) × 100 / 500 = 3.
	/// </summary>
	void HudRefresh(){
		if (difficulty == "Easy") {
			cornerText.color = Color.green;
			score = Mathf.FloorToInt (player.gameObject.transform.position.x) + bonusPoint;
		}
		else if (difficulty == "Medium") {
			cornerText.color = Color.blue;
			score = Mathf.FloorToInt (player.gameObject.transform.position.x) * 1.25f + bonusPoint;
		} else {
			cornerText.color = Color.red;
			score = Mathf.FloorToInt (player.gameObject.transform.position.x) * 1.5f + bonusPoint;
		}
		// Each bar is 500 points, or 1000 points on Hard.
		if (difficulty != "Hard") {
			bonusSlider.value = (score - 500 * barFull) * 100 / 500f;
			if ((score - 500 * barFull) * 100 / 500f >= 100) {
				bonusSlider.value = 0;
				barFull++;
				StartCoroutine (addLife ());
			}
		} else {
			bonusSlider.value = (score - 1000 * barFull) * 100 / 1000f;
			if ((score - 1000 * barFull) * 100 / 1000f >= 100) {
				bonusSlider.value = 0;
				barFull++;
				StartCoroutine (addLife ());
			}
		}
		Bottom.text = "Speed: "+ controls.force.ToString ("F1");
		Bottom.text += "\n";
		Bottom.text += "HighScore: " + record;
		cornerText.text = "Life: " + nbVie.ToString ();
		cornerText.text += "\n";
		cornerText.text += "Score: " + score.ToString ();
	}

	public IEnumerator addLife(){
		scoreAdd.gameObject.SetActive (true);
		anim.Play ("lifeADDanim");
		nbVie++;
		yield return new WaitForSeconds (1.0F);
		scoreAdd.gameObject.SetActive (false);
		yield return null;
	}

	public IEnumerator subLife(){
		// The push back is applied once, and the player is invulnerable for the 4 seconds of
		// waiting that follow.
		playerRB.AddForce (new Vector2 (-8f, 0f));
		invunerable = true;
		anim.Play ("invunerability");
		scoreSub.gameObject.SetActive (true);
		nbVie--;
		yield return new WaitForSeconds (2.0F);
		scoreSub.gameObject.SetActive (false);
		yield return new WaitForSeconds (2.0F);
		invunerable = false;
		yield return null;
	}

	public void setDifficulty(string difficultyGet){
		difficulty = difficultyGet;
		difficultyDisplay.SetActive (false);
		// Easy starts with one extra life. Every other value starts with none.
		if (difficulty == "Easy") {
			nbVie = 1;
		} else if (difficulty == "Medium"){
			nbVie = 0;
		} else {
			nbVie = 0;
		}
		StartCoroutine (Spawn ());
	}

	IEnumerator lose(){
		playerRB.isKinematic = true;
		// The record is saved only when it is beaten. This also adds about 1.4 s of colour
		// flashing before "You lose".
		if (score > record) {
			PlayerPrefs.SetFloat ("record", score);
			fullScreenText.color=Color.red;
			fullScreenText.text = "New HighScore !";
			fullScreenText.gameObject.SetActive (true);
			yield return new WaitForSeconds (0.4F);
			fullScreenText.gameObject.SetActive (true);
			yield return new WaitForSeconds (0.2F);
			fullScreenText.color = Color.yellow;
			yield return new WaitForSeconds (0.2F);
			fullScreenText.color = Color.green;
			yield return new WaitForSeconds (0.2F);
			fullScreenText.color = Color.cyan;
			yield return new WaitForSeconds (0.2F);
			fullScreenText.color = Color.blue;
			yield return new WaitForSeconds (0.2F);
			fullScreenText.color = Color.magenta;
			yield return new WaitForSeconds (0.2F);
			fullScreenText.color = Color.red;
		}
		fullScreenText.color=Color.red;
		fullScreenText.text = "You lose";
		fullScreenText.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.4F);
		fullScreenText.gameObject.SetActive (true);
		yield return new WaitForSeconds (3f);
		fullScreenText.text = "Your score " + score.ToString ();
		yield return new WaitForSeconds (3f);
		fullScreenText.gameObject.SetActive (false);
		cornerText.gameObject.SetActive (false);
		Bottom.gameObject.SetActive (false);
		// After about 6.4 s more, the ad panel takes over the screen.
		adsS.display ();
	}

	public void Hit(Collider2D other){
		float tempScore = 0;
		// Hitting an obstacle only clears its sprite. During invulnerability a hit costs nothing.
		if (other.tag != "Heart") {
			if (!invunerable) {
				if (nbVie == 0) {
						other.GetComponent<SpriteRenderer> ().sprite = null;
						StartCoroutine (lose ());
				} else {
					other.GetComponent<SpriteRenderer> ().sprite = null;
					StartCoroutine (subLife ());
				}
			}
		} else {
			Destroy (other.gameObject);
			// Hearts are worth 5, 15 or 25 points. bonusPoint feeds into HudRefresh's score.
			if (difficulty == "Easy") {
				tempScore = 5;
			} else if(difficulty == "Medium") {
				tempScore = 15;
			}else {
				tempScore = 25;
			}
			bonusPoint += tempScore;
			StartCoroutine (ScoreAdd (tempScore));
		}
	}

	/// <summary>
	/// Uses the same fullScreenText as the countdown and lose, and hides it after about 1.6 s.
	/// </summary>
	public IEnumerator ScoreAdd(float v){
		fullScreenText.gameObject.SetActive (true);
		fullScreenText.text = "+ "+ v;
		yield return new WaitForSeconds(0.2f);
		fullScreenText.color = Color.yellow;
		yield return new WaitForSeconds (0.2F);
		fullScreenText.color = Color.green;
		yield return new WaitForSeconds (0.2F);
		fullScreenText.color = Color.cyan;
		yield return new WaitForSeconds (0.2F);
		fullScreenText.color = Color.blue;
		yield return new WaitForSeconds (0.2F);
		fullScreenText.color = Color.magenta;
		yield return new WaitForSeconds (0.2F);
		fullScreenText.color = Color.red;
		yield return new WaitForSeconds (0.4F);
		fullScreenText.gameObject.SetActive (false);
	}

	public IEnumerator runContinue(){
		// The increment comes first, so a later loss in this run disables Continue. The player
		// stays frozen until the HUD is back.
		nbContinue++;
		yield return new WaitForSeconds (1f);
		StartCoroutine (addLife ());
		yield return new WaitForSeconds (1f);
		cornerText.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.2F);
		Bottom.gameObject.SetActive (true);
		yield return new WaitForSeconds (0.2F);
		playerRB.isKinematic = false;
	}
}
