/*
 * Sends each tagged object that enters this trigger to the Level found in Awake, using the
 * object's name as an index; hearts are destroyed instead.
 */
using UnityEngine;

public class destructor : MonoBehaviour {
	public Level controller;
	public void Awake() {
		controller = GameObject.FindGameObjectWithTag("level").GetComponent<Level>();
	}
	void OnTriggerEnter2D (Collider2D other) {
		if(other.tag == "Background") {
			// The object's name must parse as an integer, so an object named "3" calls
			// GrassUpdate(3).
			controller.GrassUpdate(int.Parse(other.name));
		}
		else if(other.tag == "Trees") {
			controller.TreesUpdate(int.Parse(other.name));
		}
		else if(other.tag == "Rocks") {
			controller.RocksUpdate(int.Parse(other.name));
		}
		else if(other.tag == "Clouds") {
			controller.CloudsUpdate(int.Parse(other.name));
		}
		if (other.tag == "Heart") {
			Destroy (other.gameObject);
		}
	}
}
