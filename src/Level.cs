/*
 * Builds the scenery around the player and keeps it coming. StartUp rolls the weather, lays six
 * ground tiles, and spawns trees, rocks and clouds ahead of the player, with more of each on
 * harder difficulties. Each kind is held in a list whose objects are parented under a folder and
 * named by their list index through the addX helpers. The xUpdate methods replace the entry at a
 * given index and renumber the list. Heart runs as a repeating six-second chance to drop a heart
 * ahead of the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level : MonoBehaviour {

	public GameObject[] grass;
	public GameObject[] trees;
	public GameObject[] rocks;
	public GameObject[] clouds;
	public GameController controller;
	public GameObject player;
	public Transform leveltransform;
	public Transform treesFolder;
	public Transform rocksFolder;
	public Transform cloudsFolder;

	/// <summary>
	/// The list order matches the names "0", "1", … after every renumbering, so a name can be
	/// passed back as toDel.
	/// </summary>
	public List<GameObject> activeGrass;
	public List<GameObject> activeTrees;
	public List<GameObject> activeRocks;
	public List<GameObject> activeClouds;
	public int grassActive;
	public int treesActive;
	public int rocksActive;
	public int cloudsActive;
	/// <summary>
	/// A roll from 0 to 99. Values 0 to 25 make the run rainy, which is 26 out of 100.
	/// </summary>
	public int weatherRan;
	/// <summary>
	/// Set at the top of StartUp, before any clouds are spawned, because spawnClouds reads it.
	/// </summary>
	public bool Rainy;
	public int heartRand;
	public GameObject heartPrefab;
	public List<GameObject> hearts;
	/// <summary>
	/// While true, Update starts one Heart cycle and clears the flag. Heart sets it again after 6
	/// s, so at most one cycle runs at a time.
	/// </summary>
	public bool heartActive;
	public Material rainySky;

	private ParticleEmitter rain;

	public void StartUp () {
		weatherRan = UnityEngine.Random.Range (0,100);
		rain = GameObject.Find ("rain").GetComponent<ParticleEmitter> ();
		if (weatherRan > 25) {
			Rainy = false;
			rain.emit = false;
		} else {
			Rainy = true;
			rain.emit = true;
			RenderSettings.skybox = rainySky;
		}
		// Each Insert at index 0 pushes earlier tiles right, so the list ends in ascending x
		// order: −10.24, −5.12, 0, +5.12, +10.24, +15.36 from the player. The last entry is
		// therefore the rightmost tile.
		grassActive = 0;
		activeGrass.Insert (grassActive, Instantiate (grass [UnityEngine.Random.Range (0, grass.Length)], new Vector3 (player.transform.position.x + 15.36f, player.transform.position.y - 3.8f, 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject);
		activeGrass.Insert (grassActive, Instantiate (grass [UnityEngine.Random.Range (0, grass.Length)], new Vector3 (player.transform.position.x + 10.24f, player.transform.position.y - 3.8f, 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject);
		activeGrass.Insert (grassActive, Instantiate (grass [UnityEngine.Random.Range (0, grass.Length)], new Vector3 (player.transform.position.x + 5.12f, player.transform.position.y - 3.8f, 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject);
		activeGrass.Insert (grassActive, Instantiate (grass [UnityEngine.Random.Range (0, grass.Length)], new Vector3 (player.transform.position.x, player.transform.position.y - 3.8f, 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject);
		activeGrass.Insert (grassActive, Instantiate (grass [UnityEngine.Random.Range (0, grass.Length)], new Vector3 (player.transform.position.x - 5.12f, player.transform.position.y - 3.8f, 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject);
		activeGrass.Insert (grassActive, Instantiate (grass [UnityEngine.Random.Range (0, grass.Length)], new Vector3 (player.transform.position.x - 10.24f, player.transform.position.y - 3.8f, 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject);
		activeGrass.ForEach (addGrass);

		treesActive = 0;
		activeTrees.Insert (treesActive, spawnTree ());
		activeTrees.Insert (treesActive, spawnTree ());
		activeTrees.Insert (treesActive, spawnTree ());
		// Easy gets 3 trees, Medium 4 and Hard 5. Rocks and clouds below follow the same rule.
		if (controller.difficulty == "Medium" || controller.difficulty == "Hard") {
			activeTrees.Insert (treesActive, spawnTree ());
		}
		if (controller.difficulty == "Hard") {
			activeTrees.Insert (treesActive, spawnTree ());
		}
		activeTrees.ForEach (addTrees);

		rocksActive = 0;
		activeRocks.Insert (rocksActive, spawnRocks ());
		activeRocks.Insert (rocksActive, spawnRocks ());
		activeRocks.Insert (rocksActive, spawnRocks ());
		if (controller.difficulty == "Medium" || controller.difficulty == "Hard") {
			activeRocks.Insert (rocksActive, spawnRocks ());
		}
		if (controller.difficulty == "Hard") {
			activeRocks.Insert (rocksActive, spawnRocks ());
		}
		activeRocks.ForEach (addRocks);

		cloudsActive = 0;
		activeClouds.Insert (cloudsActive, spawnClouds ());
		activeClouds.Insert (cloudsActive, spawnClouds ());
		activeClouds.Insert (cloudsActive, spawnClouds ());
		if (controller.difficulty == "Medium" || controller.difficulty == "Hard") {
			activeClouds.Insert (cloudsActive, spawnClouds ());
		}
		if (controller.difficulty == "Hard") {
			activeClouds.Insert (cloudsActive, spawnClouds ());
		}
		activeClouds.ForEach (addClouds);
	}

	void Update () {
		if (heartActive) {
			StartCoroutine (Heart ());
			heartActive = false;
		}
	}

	public IEnumerator Heart(){
		// A heart appears on a roll below 60, 45 or 30 (Easy, Medium, Hard), 15 to 49 units ahead
		// of the player.
		heartRand = UnityEngine.Random.Range (0,100);
		if (controller.difficulty == "Easy") {
			if (heartRand < 60) {
				hearts.Add (Instantiate (heartPrefab, new Vector3 (player.transform.position.x + UnityEngine.Random.Range(15,50), -1.5f, 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject);
			}
		} else if (controller.difficulty == "Medium") {
			if (heartRand < 45) {
				hearts.Add (Instantiate (heartPrefab, new Vector3 (player.transform.position.x + UnityEngine.Random.Range(15,50), -1.5f, 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject);
			}
		} else if (controller.difficulty == "Hard") {
			if (heartRand < 30) {
				hearts.Add (Instantiate (heartPrefab, new Vector3 (player.transform.position.x + UnityEngine.Random.Range(15,50), -1.5f, 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject);
			}
		}
		yield return new WaitForSeconds(6);
		heartActive = true;
	}

	/// <summary>
	/// The addX helpers name each object after the running counter and then increment it. After a
	/// ForEach over the list, the counter equals the list count.
	/// </summary>
	void addGrass (GameObject g) {
		g.transform.SetParent(leveltransform);
		g.name = grassActive.ToString ();
		grassActive++;
	}
	void addTrees (GameObject g) {
		g.transform.SetParent(treesFolder);
		g.name = treesActive.ToString ();
		treesActive++;
	}
	void addRocks (GameObject g) {
		g.transform.SetParent(rocksFolder);
		g.name = rocksActive.ToString ();
		rocksActive++;
	}
	void addClouds (GameObject g) {
		g.transform.SetParent(cloudsFolder);
		g.name = cloudsActive.ToString ();
		cloudsActive++;
	}

	//Grass
	public void GrassUpdate(int toDel){
		Destroy (activeGrass [toDel]);
		activeGrass.RemoveAt(toDel);
		grassActive = 0;
		activeGrass.ForEach (addGrass);
		GameObject g = Instantiate(grass [UnityEngine.Random.Range (0, grass.Length)], new Vector3(activeGrass[activeGrass.Count - 1].transform.position.x + 5.12f, activeGrass[activeGrass.Count - 1].transform.position.y, 0f), new Quaternion (0f,0f,0f,0f)) as GameObject;
		activeGrass.Insert (grassActive, g);
		grassActive = 0;
		activeGrass.ForEach (addGrass);
	}

	//Trees
	public void TreesUpdate(int toDel){
		Destroy (activeTrees [toDel]);
		activeTrees.RemoveAt(toDel);
		treesActive = 0;
		activeTrees.ForEach (addTrees);
		// After renumbering, treesActive equals Count, so this appends. The final pass renames the
		// new tree.
		activeTrees.Insert (treesActive, spawnTree ());
		treesActive = 0;
		activeTrees.ForEach (addTrees);
	}

	//Rock
	public void RocksUpdate(int toDel){
		Destroy (activeRocks [toDel]);
		activeRocks.RemoveAt(toDel);
		rocksActive = 0;
		activeRocks.ForEach (addRocks);
		activeRocks.Insert (rocksActive, spawnRocks ());
		rocksActive = 0;
		activeRocks.ForEach (addRocks);
	}

	//Clouds
	public void CloudsUpdate(int toDel){
		Destroy (activeClouds [toDel]);
		activeClouds.RemoveAt(toDel);
		cloudsActive = 0;
		activeClouds.ForEach (addClouds);
		activeClouds.Insert (cloudsActive, spawnClouds ());
		cloudsActive = 0;
		activeClouds.ForEach (addClouds);
	}

	//Spawn Trees, Rocks, Clouds

	public GameObject spawnTree(){
		// Integer Range excludes its maximum, so trees land 15 to 99 units ahead of the player.
		return Instantiate(trees [UnityEngine.Random.Range(0, trees.Length)], new Vector3 (player.transform.position.x + UnityEngine.Random.Range(15,100), -3f, 0f), new Quaternion (0f,0f,0f,0f)) as GameObject;
	}

	public GameObject spawnRocks(){
		return Instantiate(rocks [UnityEngine.Random.Range(0, rocks.Length)], new Vector3 (player.transform.position.x + UnityEngine.Random.Range(15,50), -2.6f, 0f), new Quaternion (0f,0f,0f,0f)) as GameObject;
	}

	public GameObject spawnClouds(){
		if (!Rainy) {
			return Instantiate (clouds [UnityEngine.Random.Range (0, clouds.Length)], new Vector3 (player.transform.position.x + UnityEngine.Random.Range (15, 75), UnityEngine.Random.Range (4f, 8f), 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject;
		} else {
			// Rainy runs always use the same entry instead of a random one, so clouds needs at
			// least four prefabs whenever rain can occur.
			return Instantiate (clouds [3], new Vector3 (player.transform.position.x + UnityEngine.Random.Range (15, 75), UnityEngine.Random.Range (4f, 8f), 0f), new Quaternion (0f, 0f, 0f, 0f)) as GameObject;
		}
	}
}
