using UnityEngine;
using InControl;

/// <summary>
/// One ship of a pair: its index in GameplayManager's ships picks its device, and even ships steer
/// with the left stick and bumper, odd ones with the right.
/// </summary>
public class Ship : MonoBehaviour {

	public ShipStats stats;
	public GameObject harpoon;
	public int health;

	InputDevice device;
	InputControlType turnLeft, turnRight, ahead, fire;
	Rigidbody2D rb;
	GameplayManager gm;

	public int HarpoonHitScore { get; set; }

	void Awake() {
		health = stats.health;
		rb = GetComponent<Rigidbody2D>();
		rb.mass = stats.mass;
		rb.drag = stats.linearDrag;
		rb.angularDrag = stats.angularDrag;
		gm = FindObjectOfType<GameplayManager>();
	}

	void Start() {
		int index = System.Array.IndexOf(gm.ships, this);
		if (index < GameManager.ShipDevices.Count) {
			device = GameManager.ShipDevices[index];
		}
		// A null slot or a slot past the joined ships leaves play.
		if (device == null) {
			gameObject.SetActive(false);
			return;
		}

		bool left = index % 2 == 0;
		turnLeft = left ? InputControlType.LeftStickLeft : InputControlType.RightStickLeft;
		turnRight = left ? InputControlType.LeftStickRight : InputControlType.RightStickRight;
		ahead = left ? InputControlType.LeftStickUp : InputControlType.RightStickUp;
		fire = left ? InputControlType.LeftBumper : InputControlType.RightBumper;
	}

	// Update is called once per frame
	void Update() {
		if (!gm.IsGameStarted || gm.IsGameOver || health <= 0) {
			return;
		}

		float turn = device.GetControl(turnLeft).Value - device.GetControl(turnRight).Value;
		transform.eulerAngles += new Vector3(0, 0, turn * stats.rotationSpeed * Time.deltaTime);
		rb.AddForce(transform.up * stats.movementForce * device.GetControl(ahead).Value);

		if (device.GetControl(fire).WasPressed) {
			var shot = Instantiate(harpoon, transform.position, transform.rotation);
			shot.GetComponent<Harpoon>().ship = this;
			shot.GetComponent<Rigidbody2D>().AddForce(shot.transform.up * stats.harpoonForce);
			AudioManager.instance.playHarpoonFlightSound();
		}
	}

	void OnTriggerEnter2D(Collider2D collider) {
		int damage;
		if (collider.CompareTag("Wave")) {
			damage = stats.waveDamage;
		} else if (collider.CompareTag("Whirlpool")) {
			damage = stats.whirlpoolDamage;
		} else if (collider.CompareTag("Wrath")) {
			damage = stats.wrathDamage;
		} else {
			return;
		}

		// Clamped at zero; at zero the ship sinks and leaves play.
		health = Mathf.Max(health - damage, 0);
		AudioManager.instance.playShipHitSound();
		if (health == 0) {
			gameObject.SetActive(false);
		}
	}
}
