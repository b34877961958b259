/*
 * Runs the Cthulhu player's boss. Each frame it reads CthulhuInput to pick one of eight tentacles,
 * swing it within a clamped angle and start attacks, while harpoon triggers drain health and feed
 * a wrath counter. Attacks happen in two phases. checkTentacleAttack only starts a Spine animation
 * and sets isAttacking; an event inside that animation reaches AnimEvent, which spawns the
 * projectile; the animation's End callback, FinishAttack, then clears isAttacking so input
 * resumes. Tentacles left alone drift back to 90 degrees, and the head plays a random idle
 * animation every two to five seconds.
 */
using DG.Tweening;
using InControl;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CthulhuController : MonoBehaviour {
    [Header("Attack Prefabs")]
    public GameObject wave;
    public GameObject whirlpool;
    public GameObject wrathWave;

    [Header("Objects")]
    public GameObject[] tentacles;
    public GameObject[] attackSpawnPoints;

    [Header("Sprites")]
    public SpriteRenderer[] tentacleSprites;
    public SkeletonAnimation[] tentacleSkeleton;
    public SkeletonAnimation headSkeleton;
    /// <summary>
    /// One Outline per entry in tentacleSkeleton, filled in Start with matching indices; Update,
    /// HighLightTentacle, checkTentacleAttack and Die all index it by tentacle.
    /// </summary>
    Outline[] tentacleOutline;
    bool isAlive = true;

    [Header("Wrath Particles")]
    public ParticleSystem wrathEmitter;
    public ParticleSystem wrathEmitter2;

    [Header("HealthBar")]
    public Slider healthBar;

    [Header("Variables")]
    public int cthulhuLifePoints = 1000;
    public int harpoonHitPoints = 20;
    public float rot = 5;
    public float tentacleRotMax = 112.5f;
    public float tentacleRotMin = 67.5f;
    public float waveForce = 20;
    public float whirlpoolForce = 10;
    public float wrathWaveForce = 40;
    public int maxWrathWaves = 120;
    public float wrathDistance = 3;
    public int hitsToWrath = 10;
    public float tentaclePositionResetDuration = 3f;
    public float tentaclePositionResetThreshold = 3f;

    /// <summary>
    /// Per-tentacle time of the last rotation input, plus a flag saying the tentacle has moved
    /// since its last return tween. Both are sized for exactly eight tentacles, matching the
    /// hard-coded 8 in checkTentacleSwitch and resetTentaclesRotation.
    /// </summary>
    private float[] lastMovingTentacleInputTime = new float[] { -1f, -1f, -1f, -1f, -1f, -1f, -1f, -1f };
    private bool[] tentacleRotationToBeReset = new bool[8];

    GameObject activeTentacle;
    int activeTentacleIndex;

    /// <summary>
    /// isAttacking blocks all tentacle input from the moment an attack animation starts until
    /// FinishAttack. activeWrath makes the wrath ring spawn once, even though every tentacle's
    /// wrath animation raises the spawn event.
    /// </summary>
    bool isAttacking, activeWrath;
    CthulhuInput input;
    AudioManager audioManager;

    /// <summary>
    /// wrath means the wrath attack is armed and can be fired; inWrath stops checkWrath from
    /// restarting the particles every frame while armed. Both clear when wrath is fired.
    /// </summary>
    bool wrath, inWrath;
    int currentWrathHits;

    float animDelay;
    GameplayManager gm;

    // Use this for initialization
    void Awake () {
        gm = FindObjectOfType<GameplayManager>();
        // Health scales with the number of ship players, at least one: 1000 with three devices
        // becomes 3000. The bar takes the scaled value so it starts full.
        cthulhuLifePoints *= Mathf.Max(1, GameManager.ShipDevices.Count);
        healthBar.maxValue = cthulhuLifePoints;
        healthBar.value = cthulhuLifePoints;
        input = new CthulhuInput(GameManager.CthulhuDevice);
        tentacleOutline = new Outline[tentacleSkeleton.Length];
        audioManager = FindObjectOfType<AudioManager>();

        animDelay = Random.Range(2f, 5f);
    }

    void Start(){
        for (int i = 0; i < tentacleOutline.Length; i++) {
            // Start runs after every Awake, so tentacleOutline already exists here. Outlines start
            // hidden, and Update then shows the active one.
            tentacleOutline[i] = tentacleSkeleton[i].GetComponent<Outline>();
            tentacleOutline[i].enabled = false;

            // Each tentacle's Spine events feed AnimEvent, which spawns projectiles, and its End
            // callbacks feed FinishAttack, which unlocks input.
            tentacleSkeleton[i].state.Event += AnimEvent;
            tentacleSkeleton[i].state.End += FinishAttack;
        }

        activeTentacle = tentacles[0];
    }

    // Update is called once per frame
    void Update () {
        // Outside live play, all outlines are hidden and no input is read.
        if(!isAlive || !gm.IsGameStarted || gm.IsGameOver) {

            for (int i = 0; i < tentacleSkeleton.Length; i++) {
                tentacleOutline[i].enabled = false;
            }
            return;
        }
        HighLightTentacle(activeTentacleIndex);

        animDelay -= Time.deltaTime;
        if (animDelay <= 0) {
            // A roughly even split between a blink on track 2 and an ear shake on track 1; neither
            // queues idle afterwards.
            if (Random.Range(0f, 100f) > 50)
                Animate(headSkeleton, "blink", 2, false, 0, false);
            else
                Animate(headSkeleton, "ears_shake", 1, false, 0, false);

            animDelay = Random.Range(2f, 5f);
        }

        // While an attack animation plays, switching, swinging, firing, wrath arming and the
        // return-to-rest check all pause.
        if (!isAttacking){
            checkTentacleSwitch();
            checkTentacleRotation();
            checkTentacleAttack();
            checkWrath();
            resetTentaclesRotation();
        }
    }

    void checkWrath(){
        // Arms once the harpoon hits since the last wrath reach hitsToWrath, for example on the
        // 10th surviving hit with the default.
        if (!inWrath && currentWrathHits >= hitsToWrath) {
            wrath = true;
            inWrath = true;
            wrathEmitter.Play();
            wrathEmitter2.Play();
        }
    }

    void checkTentacleSwitch(){
        if (input.PrevTentacle.WasPressed) {
            // PrevTentacle steps the index up and NextTentacle steps it down, each wrapping within
            // 0–7: up from 7 gives 0, and down from 0 gives 7. The tentacles array must hold at
            // least eight entries.
            activeTentacleIndex = (activeTentacleIndex + 1) % 8;
            activeTentacle = tentacles[activeTentacleIndex];
        } else if (input.NextTentacle.WasPressed) {
            activeTentacleIndex--;
            if (activeTentacleIndex < 0)
                activeTentacleIndex = 7;
            activeTentacle = tentacles[activeTentacleIndex];
        }
    }

    void checkCthulhuRotation(){
        if (input.MoveCthulhu.Value < 0) {
            transform.eulerAngles += Quaternion.Euler(Vector3.forward * rot * Time.deltaTime).eulerAngles;
        } else if (input.MoveCthulhu.Value > 0) {
            transform.eulerAngles -= Quaternion.Euler(Vector3.forward * rot * Time.deltaTime).eulerAngles;
        }
    }

    void checkTentacleRotation(){
        // Euler z is read back in 0–360; the range lies 22.5 either side of the rest angle 90, so
        // it does not cross 0.
        if (activeTentacle.transform.localEulerAngles.z < tentacleRotMax && input.MoveTentacle.Value < 0) {
            // A negative axis (the left binding in CthulhuInput) raises z and a positive one
            // lowers it, each clamped to the range; at rot 5 and a 0.02 s frame, that is 0.1
            // degree per frame. Each move stamps the time and marks the tentacle for a later
            // return.
            activeTentacle.transform.localEulerAngles = new Vector3(0, 0, Mathf.Min(activeTentacle.transform.localEulerAngles.z + rot * Time.deltaTime, tentacleRotMax));
            lastMovingTentacleInputTime[activeTentacleIndex] = Time.time;
            tentacleRotationToBeReset[activeTentacleIndex] = true;
        } else if (activeTentacle.transform.localEulerAngles.z > tentacleRotMin && input.MoveTentacle.Value > 0) {
            activeTentacle.transform.localEulerAngles = new Vector3(0, 0, Mathf.Max(activeTentacle.transform.localEulerAngles.z - rot * Time.deltaTime, tentacleRotMin));
            lastMovingTentacleInputTime[activeTentacleIndex] = Time.time;
            tentacleRotationToBeReset[activeTentacleIndex] = true;
        }
    }


    void resetTentaclesRotation() {
        for (var tentacleIndex = 0; tentacleIndex < 8; tentacleIndex++) {
            // A tentacle untouched for more than tentaclePositionResetThreshold seconds tweens
            // back to 90 degrees over tentaclePositionResetDuration. For example, last moved at
            // t=10 with the default 3, it starts on the first frame after t=13. Clearing the flag
            // starts the tween once per burst of movement.
            if(tentacleRotationToBeReset[tentacleIndex] && Time.time - lastMovingTentacleInputTime[tentacleIndex] > tentaclePositionResetThreshold) {
                tentacles[tentacleIndex].transform.DOLocalRotate(new Vector3(0, 0, 90), tentaclePositionResetDuration);
                tentacleRotationToBeReset[tentacleIndex] = false;
            }
        }
    }

    void checkTentacleAttack(){
        // These calls only start an animation and lock input; the projectile appears later, when
        // the animation raises its event in AnimEvent.
        if (input.Wave.WasPressed) {
            isAttacking = true;
            Animate(tentacleSkeleton[activeTentacleIndex], "tentacle_wave", 0, false);
        } else if (input.Whirlpool.WasPressed) {
            isAttacking = true;
            Animate(tentacleSkeleton[activeTentacleIndex], "tentacle_whirpool", 0, false);
        } else if (wrath && input.Wrath.WasPressed) {
            // Firing wrath disarms it, zeroes the hit counter, stops the particles and lets
            // feelTheWrath spawn again. Every tentacle plays the wrath animation with its outline
            // hidden until FinishAttack restores the active one.
            wrath = false;
            inWrath = false;
            currentWrathHits = 0;
            isAttacking = true;
            activeWrath = false;
            wrathEmitter.Stop();
            wrathEmitter2.Stop();

            for (int i = 0; i < tentacleSkeleton.Length; i++) {
                tentacleOutline[i].enabled = false;
                Animate(tentacleSkeleton[i], "tentacle_wrath", 0, false);
            }
        }
    }

    void spawnWave(){
        // Spawned at the active tentacle's spawn point, rotated a quarter turn clockwise from it.
        // The index cannot change mid-attack, because switching pauses while isAttacking is set.
        var bullet = Instantiate(wave, attackSpawnPoints[activeTentacleIndex].transform.position, attackSpawnPoints[activeTentacleIndex].transform.rotation * Quaternion.Euler(0,0,-90));

        bullet.transform.SetParent(null);
        // Pushed outward along the line from Cthulhu's centre to the spawn point; the direction is
        // normalised, so only waveForce sets the strength.
        bullet.GetComponent<Rigidbody2D>().AddForce(Vector3.Normalize(bullet.transform.position - transform.position) * waveForce);
        audioManager.playCthulhuWaveSpawnSound();
    }

    void spawnWhirlpool(){
        var bullet = Instantiate(whirlpool, attackSpawnPoints[activeTentacleIndex].transform.position, attackSpawnPoints[activeTentacleIndex].transform.rotation * Quaternion.Euler(0, 0, -90));

        bullet.transform.SetParent(null);
        bullet.GetComponent<Rigidbody2D>().AddForce(Vector3.Normalize(bullet.transform.position - transform.position) * whirlpoolForce);
        audioManager.playCthulhuWaveSpawnSound();
    }

    void feelTheWrath(){
        if (!activeWrath) {
            // Set before spawning, so the attack_wrath events from the other tentacles' animations
            // find it true and spawn nothing.
            activeWrath = true;
            for (int i = 0; i < maxWrathWaves; i++) {
                // With 120 waves they sit 3 degrees apart on a circle of radius wrathDistance. The
                // rotation's integer i*360/maxWrathWaves drops fractions when 360 is not a multiple
                // of the count; the position works in float.
                Vector2 v = new Vector2(transform.position.x + wrathDistance * Mathf.Cos(Mathf.Deg2Rad * i*360/maxWrathWaves), transform.position.y + wrathDistance * Mathf.Sin(Mathf.Deg2Rad * i * 360 / maxWrathWaves));
                var bullet = Instantiate(wrathWave, v, Quaternion.Euler(0, 0, i*360/maxWrathWaves));
                bullet.transform.SetParent(null);
                // Each wave is pushed radially outward from the centre with wrathWaveForce.
                bullet.GetComponent<Rigidbody2D>().AddForce(Vector3.Normalize(bullet.transform.position - transform.position) * wrathWaveForce);
            }
        }
    }

    void HighLightTentacle(int index){
        for (int i = 0; i < tentacleOutline.Length; i++) {
            // Only the outline at index shows; all others are hidden.
            tentacleOutline[i].enabled = index == i;
        }
    }

    public bool IsAlive => isAlive;

    void HarpoonHit(){
        if(isAlive) {
            // Health never goes below zero: 10 left minus 20 gives 0. The bar tweens to the new
            // value over 0.3 s with snapping on.
            cthulhuLifePoints = Mathf.Max(cthulhuLifePoints - harpoonHitPoints, 0);
            healthBar.DOValue(cthulhuLifePoints, 0.3f, true);

            // Only surviving hits count toward wrath. The killing hit instead marks death and runs
            // Die; later hits fail the isAlive check.
            if (cthulhuLifePoints > 0){
                currentWrathHits++;
            } else {
                isAlive = false;
                Die();
            }
        }
    }

    [ContextMenu("DIE")]
    void Die(){
        // Shakes for 10 s while shrinking to 0.3 scale over 5 s.
        transform.DOShakePosition(10, 0.2f, 50, 90);
        transform.DOScale(Vector3.one * 0.3f, 5);

        // Moves the health bar's parent to the scene root, so it no longer follows its former
        // parent's transform.
        healthBar.transform.parent.transform.SetParent(null);

        //Tentacles
        for (int i = 0; i < tentacleSkeleton.Length; i++) {
            tentacleOutline[i].enabled = false;
        }
    }

    void OnTriggerEnter2D(Collider2D collider){
        if(collider.CompareTag("Harpoon")){
            HarpoonHit();
            // The hit sound plays on every harpoon contact, including after death.
            audioManager.playHarpoonHitSound();
        }
    }

    void Animate(SkeletonAnimation spine, string anim, int track, bool loop, float time = 0, bool toIdle = true) {
        if (spine != null && spine.skeleton != null) {
            // Does nothing when the requested animation is already the current one. With toIdle
            // set, a looping idle is queued after it.
            if (anim != spine.AnimationName) {
                spine.AnimationState.SetAnimation(track, anim, loop);
                if (toIdle)
                    spine.AnimationState.AddAnimation(track, "idle", true, 0);
                // time is a 0–1 fraction of the animation's length: 0 starts at the beginning, and
                // 0.5 starts halfway.
                spine.AnimationState.GetCurrent(track).TrackTime = spine.AnimationState.GetCurrent(track).AnimationEnd * time;
            }
        }
    }

    public virtual void AnimEvent(Spine.TrackEntry track, Spine.Event e) {
        // Event names come from the Spine animation data. The wave and whirlpool events spawn at
        // the active tentacle, and the wrath event spawns the ring.
        if (e.Data.Name == "attack_wave") {
            spawnWave();
        } else if (e.Data.Name == "attack_whirlpool") {
            spawnWhirlpool();
        } else if (e.Data.Name == "attack_wrath") {
            feelTheWrath();
        }
    }


    void FinishAttack(Spine.TrackEntry track) {
        // Only the three attack animations unlock input; idle endings are ignored. These names
        // must match the strings passed to Animate in checkTentacleAttack exactly. During wrath,
        // the first tentacle to finish unlocks input.
        if (track.Animation.Name == "tentacle_wave" ||
            track.Animation.Name == "tentacle_whirpool" ||
            track.Animation.Name == "tentacle_wrath") {
            HighLightTentacle(activeTentacleIndex);
            isAttacking = false;
        }
    }

}
