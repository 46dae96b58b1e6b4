using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Rewarded-video screen shown after a loss; calls DontDestroyOnLoad on itself, and restart destroys
/// it, as the reloaded scene brings its own Ads that finds the scene objects again in Start.
/// </summary>
public class Ads : MonoBehaviour {

	public GameObject adsScreen;
	public Canvas adsCanvas;
	public GameObject Continue;
	public Text ResultText;
	public GameObject ResultTextObj;
	public GameController controller;

	private GameObject Ad;

	public void displayAd()
	{
		// When no rewarded video is ready, nothing is shown and no callback fires, so the continue
		// button stays as it was.
		if (!Advertisement.IsReady ("rewardedVideo")) {
			Debug.Log (string.Format ("Ads not ready for zone '{0}'", "rewardedVideo"));
			return;
		}

		var options = new ShowOptions { resultCallback = HandleShowResult };
		Advertisement.Show ("rewardedVideo", options);
	}

	public void HandleShowResult (ShowResult result)
	{
		switch (result) {
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			ResultText.text = "Thank you! You can continue !";
			// Only a finished video grants the continue; runContinue raises nbContinue, which
			// makes display() hide the button for the rest of the run.
			StartCoroutine (controller.runContinue ());
			// Start is called again to look up and hide adsScreen, hiding the panel while the
			// continue plays.
			Start ();
			break;
		case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			Continue.SetActive (false);
			ResultText.text = "You skipped the ad ! No continue available !";
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			Continue.SetActive (false);
			ResultText.text = "Error the ad failed to be shown! Look at your internet !";
			break;
		}
	}

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad (this);
		adsScreen = GameObject.Find ("adsScreen");
		adsCanvas = adsScreen.GetComponent<Canvas> ();
		adsCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		adsCanvas.worldCamera = GameObject.Find ("Main Camera").GetComponent<Camera>();
		adsScreen.SetActive (false);
		ResultText = ResultTextObj.GetComponent<Text> ();
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void display(){
		controller = GameObject.Find ("GameController").GetComponent<GameController>();
		adsScreen.SetActive (true);
		// One continue per run: any nbContinue above zero hides the Continue button.
		if (controller.nbContinue > 0) {
			Continue.SetActive (false);
			ResultText.text = "You have already use your continue for this run";
		} else {
			Continue.SetActive (true);
		}
	}

	public void restart(){
		// The panel is reset after LoadScene is requested; this object is destroyed with the old scene,
		// so only the new scene's Ads, with its own panel and camera, is left.
		SceneManager.LoadScene ("Game2");
		Destroy (gameObject);
		Continue.SetActive (true);
		ResultText.text = " ";
		adsScreen.SetActive (false);
	}
}
