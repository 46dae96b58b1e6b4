/*
 * Title screen: plays the menu animation, plays another one on touch or space, loads a named scene
 * on request, and Reset zeroes the stored high score.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {

	public Animator anim;
	private Text ResetText;


	// Use this for initialization
	void Start () {
		anim.Play ("MainMenu");
		ResetText = GameObject.Find ("ResetText").GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.touchCount > 0 || Input.GetKey ("space")) {
			anim.Play ("Mai");
		}
	}

	public void LoadLevel(string level){
		SceneManager.LoadScene(level);
	}

	public void Reset(){
		// Uses the same "record" key that GameController reads in Start.
		PlayerPrefs.SetFloat ("record", 0);
		ResetText.text = "Done !";
	}
		
	public void Site(){
		Application.OpenURL ("http://studio.example/"); 
	}
}
