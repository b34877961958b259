using UnityEngine;

/// <summary>
/// Fired by a ship: splashes past the ship's harpoonMaxDistance, and scores for the ship when it
/// hits the monster, which takes the damage itself through the Harpoon tag.
/// </summary>
public class Harpoon : MonoBehaviour {

	public Ship ship;
	Vector2 spawnPosition;

	// Use this for initialization
	void Start() {
		spawnPosition = transform.position;
	}

	// Update is called once per frame
	void Update() {
		if (Vector2.Distance(transform.position, spawnPosition) > ship.stats.harpoonMaxDistance) {
			AudioManager.instance.playHarpoonSplashSound();
			Destroy(gameObject);
		}
	}

	void OnTriggerEnter2D(Collider2D collider) {
		if (collider.GetComponent<CthulhuController>() != null) {
			// Scores are kept by ship index, so the list grows to reach it.
			int index = System.Array.IndexOf(FindObjectOfType<GameplayManager>().ships, ship);
			while (GameManager.ShipScores.Count <= index) {
				GameManager.ShipScores.Add(0);
			}
			GameManager.ShipScores[index] += ship.HarpoonHitScore;
			Destroy(gameObject);
		}
	}
}
