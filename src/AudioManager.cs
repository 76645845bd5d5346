/*
 * Holds the game's music and sound-effect sources behind a static Instance set in Awake, and keeps
 * one on/off setting in PlayerPrefs under "Music". Both sources are muted together from that
 * setting, at Awake and on each SetMusic, so the effects follow the music switch.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    private const string MUSIC_KEY = "Music";

    public static AudioManager Instance { get; private set; }

    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource effectsSource;
    [SerializeField] private AudioClip circleMovedClip;
    [SerializeField] private AudioClip circleHitClip;

    void Awake()
    {
        Instance = this;
        musicSource.mute = effectsSource.mute = !HasMusic();
    }

    // Music is on at the first start.
    public static bool HasMusic()
    {
        return PlayerPrefs.GetInt(MUSIC_KEY, 1) == 1;
    }

    public static void SetMusic(bool on)
    {
        PlayerPrefs.SetInt(MUSIC_KEY, on ? 1 : 0);
        PlayerPrefs.Save();
        // SetMusic goes through Instance, so it needs an AudioManager that has already run Awake;
        // the setting is saved before the sources are muted.
        Instance.musicSource.mute = Instance.effectsSource.mute = !on;
    }

    // Plays the music from its start.
    public void RePlayGameMusic()
    {
        musicSource.Stop();
        musicSource.Play();
    }

    public void StopGameMusic()
    {
        musicSource.Stop();
    }

    public void PlayCircleMoved()
    {
        effectsSource.PlayOneShot(circleMovedClip);
    }

    public void PlayCircleHit()
    {
        effectsSource.PlayOneShot(circleHitClip);
    }
}
