/*
 * Plays one-shot sound effects through a pool of AudioSource components that Start attaches to
 * this GameObject. Awake publishes the component through the static instance field and OnDestroy
 * clears it, so callers reach it as AudioManager.instance between those two points. Each play
 * method takes an idle source from the pool, sets its volume, a randomized pitch and a random clip
 * from its own array, then starts it. When every pooled source is busy, the request is dropped
 * without playing anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; if several instances wake, the last one's Awake
    /// leaves its reference here.
    /// </summary>
    public static AudioManager instance;
    public List<AudioSource> audioSources;
    /// <summary>
    /// Number of AudioSource components Start appends to audioSources, which limits how many
    /// effects can sound at the same time.
    /// </summary>
    public int audioSourcePoolSize = 20;
    /// <summary>
    /// Each play method picks one clip at random from its matching array below.
    /// </summary>
    public AudioClip[] cthulhuWaveSpawnSounds;
    public AudioClip[] harpoonFlightSounds;
    public AudioClip[] harpoonHitSounds;
    public AudioClip[] harpoonSplashSounds;
    public AudioClip[] shipHitSounds;
    public AudioClip[] waveHitSounds;
    public AudioClip[] cthulhuRoarSounds;


    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        for (int i = 0; i < audioSourcePoolSize; i++)
        {
            audioSources.Add(gameObject.AddComponent<AudioSource>());
        }
    }

    void Update()
    {
        
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Linear scan that returns the first source not currently playing, or null when all are busy;
    /// a source that finished its clip counts as free again, so pooled sources are reused without
    /// being released.
    /// </summary>
    AudioSource getFreeAudioSource()
    {
        foreach (AudioSource audio in audioSources)
        {
            if (!audio.isPlaying)
            {
                return audio;
            }
        }
        return null;
    }

    public void playCthulhuWaveSpawnSound()
    {
        AudioSource source = getFreeAudioSource();
        if (source != null)
        {
            source.volume = 0.6f;
            // Pitch is 1 plus a random offset of up to ±0.15, whatever the source played before.
            source.pitch = 1 + Random.Range(-0.15f, 0.15f);
            // The integer overload of Random.Range excludes its upper bound, so with 3 clips the
            // index is 0, 1 or 2.
            source.clip = cthulhuWaveSpawnSounds[Random.Range(0, cthulhuWaveSpawnSounds.Length)];
            source.Play();
        }
    }
    public void playHarpoonFlightSound()
    {
        AudioSource source = getFreeAudioSource();
        if (source != null)
        {
            source.volume = 0.6f;
            source.pitch = 1 + Random.Range(-0.15f, 0.15f);
            source.clip = harpoonFlightSounds[Random.Range(0, harpoonFlightSounds.Length)];
            source.Play();
        }
    }
    public void playHarpoonHitSound()
    {
        AudioSource source = getFreeAudioSource();
        if (source != null)
        {
            source.volume = 0.75f;
            source.pitch = 1 + Random.Range(-0.15f, 0.15f);
            source.clip = harpoonHitSounds[Random.Range(0, harpoonHitSounds.Length)];
            source.Play();
        }
    }
    public void playHarpoonSplashSound()
    {
        AudioSource source = getFreeAudioSource();
        if (source != null)
        {
            // Splash is the quietest effect, at a quarter of full volume.
            source.volume = 0.25f;
            source.pitch = 1 + Random.Range(-0.15f, 0.15f);
            source.clip = harpoonSplashSounds[Random.Range(0, harpoonSplashSounds.Length)];
            source.Play();
        }
    }
    public void playShipHitSound()
    {
        AudioSource source = getFreeAudioSource();
        if (source != null)
        {
            // Ship hits and roars play at full volume, the loudest in the set.
            source.volume = 1;
            source.pitch = 1 + Random.Range(-0.15f, 0.15f);
            source.clip = shipHitSounds[Random.Range(0, shipHitSounds.Length)];
            source.Play();
        }
    }
    public void playWaveHitSound()
    {
        AudioSource source = getFreeAudioSource();
        if (source != null)
        {
            source.volume = 0.75f;
            source.pitch = 1 + Random.Range(-0.15f, 0.15f);
            source.clip = waveHitSounds[Random.Range(0, waveHitSounds.Length)];
            source.Play();
        }
    }
    public void playCthulhuRoarSound()
    {
        AudioSource source = getFreeAudioSource();
        if (source != null)
        {
            source.volume = 1;
            source.pitch = 1 + Random.Range(-0.15f, 0.15f);
            source.clip = cthulhuRoarSounds[Random.Range(0, cthulhuRoarSounds.Length)];
            source.Play();
        }
    }

}
