/*
 * Wave that grows every frame and is destroyed once it travels more than lifeDistance from its
 * spawn point; on its first trigger contact it stops, shrinks, plays a splash animation and sound,
 * fades, and is removed after half a second.
 */
using UnityEngine;
using DG.Tweening;

public class waveScript : MonoBehaviour
{
	Vector2 spawnPosition;

	public SpriteAnimator spriteAnimator;
	public SpriteRenderer[] sRenderer;
	private Rigidbody2D rb;
	private bool hit;

	public ParticleSystem ps;
	public float lifeDistance = 10f;
	public float growthRate = 5f;

	// Use this for initialization
	void Start() {
		// Distance is measured from where the wave sits when Start runs.
		spawnPosition = transform.position;
		sRenderer = GetComponentsInChildren<SpriteRenderer>();
	}

	void Awake() {
		rb = GetComponent<Rigidbody2D>();
	}

	// Update is called once per frame
	void Update () {
		if (Vector2.Distance(transform.position, spawnPosition) > lifeDistance) {
			Destroy (gameObject);
		}

		// With growthRate 5, each axis gains 1 every 0.2 seconds.
		transform.localScale += Vector3.one*Time.deltaTime*growthRate;
	}

	// Collision
	void OnTriggerEnter2D(Collider2D collider) {
		// Splashes once, though another collider may touch it before it is removed.
		if (hit) {
			return;
		}
		hit = true;

		if (ps != null) {
			ps.Stop();

		}

		rb.velocity = Vector2.zero;
		transform.localScale = transform.localScale - new Vector3(0.75f,0.75f,0.75f);
		spriteAnimator.Play("WaveSplash", true, false);
		transform.DOScale(0.5f, 0.5f);
		sRenderer[0].DOColor(Color.clear, 1f);
		AudioManager.instance.playWaveHitSound();

		// Removal comes after the 0.5 second scale tween.
		Destroy(gameObject, 0.5f);
	}
}
