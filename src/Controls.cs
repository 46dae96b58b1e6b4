using UnityEngine;

public class Controls : MonoBehaviour {

	public GameObject antifall;
	public GameObject antijump;
	public GameObject camera;
	public GameObject destructor;
	public GameController controller;
	public ParticleEmitter moveParticle;

	public float forwardForce;
	public Rigidbody2D playerRB;
	public float force;
	private Animator anim;

	void Start(){
		controller = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController> ();

		antifall = GameObject.FindGameObjectWithTag ("antifall");
		antijump = GameObject.FindGameObjectWithTag ("antijump");
		camera = GameObject.FindGameObjectWithTag ("MainCamera");
		destructor = GameObject.FindGameObjectWithTag ("Destructor");
		moveParticle = GameObject.Find ("MoveParticle").GetComponent<ParticleEmitter> ();

		playerRB = gameObject.GetComponent<Rigidbody2D> ();
		anim = gameObject.GetComponent<Animator> ();
		force = 0;
	}

	void Update(){
		// The helper objects follow the player on x at fixed heights and offsets: floor at -5,
		// ceiling at 9, camera 3 ahead, destructor 16 behind.
		antifall.transform.position = new Vector3 (transform.position.x, -5f, transform.position.z);
		antijump.transform.position = new Vector3 (transform.position.x, 9f, transform.position.z);
		camera.transform.position = new Vector3 (transform.position.x + 3f, 1.85f, -5f);
		destructor.transform.position = new Vector3 (transform.position.x - 16f, 0f, 0f);
		moveParticle.gameObject.transform.position= new Vector3 (transform.position.x, -3.05f, transform.position.z);

		if (Input.touchCount > 0 || Input.GetKey ("space")) {
			// Holding adds 20 upward and half a unit less forward push; distanceBonus() grows the
			// push with distance. Each push is scaled by this frame's share of a physics step, so it
			// is the same at any frame rate.
			playerRB.AddForce (new Vector2 ((forwardForce - 0.5f + distanceBonus (transform.position.x)), 20f) * (Time.deltaTime / Time.fixedDeltaTime));
			force = (forwardForce - 0.5f + distanceBonus (transform.position.x));
		}else{
			playerRB.AddForce (new Vector2 (forwardForce + distanceBonus (transform.position.x), 0f) * (Time.deltaTime / Time.fixedDeltaTime));
			force = (forwardForce + distanceBonus (transform.position.x));
		}

		// Below y = -1 the player counts as on the ground: it gets an extra forward push and the
		// ground particles are emitted.
		if (transform.position.y < -1f) {
			moveParticle.emit = true;
			anim.Play ("forward");
			playerRB.AddForce (new Vector2 (1f + distanceBonus (transform.position.x), 0f) * (Time.deltaTime / Time.fixedDeltaTime));
			force += (1f + distanceBonus (transform.position.x));
		} else {
			moveParticle.emit = false;
			if(!(playerRB.isKinematic)){anim.Play ("jump");}
		}
	}		

	void FixedUpdate(){
		// Speed is capped at forwardForce plus the distance bonus, so the cap rises as the run
		// goes on; at x = 500 on Easy it is forwardForce + 1.
		playerRB.velocity = Vector2.ClampMagnitude (playerRB.velocity, forwardForce + distanceBonus (transform.position.x));
	}

	/// <summary>
	/// The distance divided by 500, 250 or 150 by difficulty, so x = 300 gives 0.6, 1.2 or 2 on Easy,
	/// Medium or Hard.
	/// </summary>
	public float distanceBonus(float distance){
		if (controller.difficulty == "Easy") {
			return distance / 500;
		} else if(controller.difficulty == "Medium"){
			return distance / 250;
		} else{
			return distance / 150;
		}
	}

}
