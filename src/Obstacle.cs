using UnityEngine;

/// <summary>
/// Each scenery piece's GameObject name must parse as an int; that index is passed to Level, and a
/// non-numeric name throws FormatException.
/// </summary>
public class Obstacle : MonoBehaviour {
	public GameController controller;
	public Level lvlController;
	// Use this for initialization
	void Start () {
		controller = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		lvlController = GameObject.FindGameObjectWithTag("level").GetComponent<Level>();
	}
	
	void OnTriggerEnter2D (Collider2D other) {
		if (other.tag == "Player") {
			controller.Hit(GetComponent<Collider2D>());
		}
		else if (other.tag == "Trees" || other.tag == "Rocks" || other.tag == "Clouds") {
			// Branches on this obstacle's own tag and name, so the piece being repositioned is
			// this one, not the one it overlapped.
			if (tag == "Trees") {
				lvlController.TreesUpdate(int.Parse(name));
			}
			if (tag == "Rocks") {
				lvlController.RocksUpdate(int.Parse(name));
			}
			if (tag == "Clouds") {
				lvlController.CloudsUpdate(int.Parse(name));
			}
		}
		else if (other.tag == "Heart") {
			// The heart is removed, then Heart runs only up to its wait: one more spawn try, without
			// arming a second heart loop.
			Destroy (other.gameObject);
			lvlController.Heart().MoveNext();
		}
	}
}
