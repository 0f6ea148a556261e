/*
 * Plays one music track at a time through a single AudioSource and changes tracks by fading the
 * source's current volume out and then back in. Each public Play method starts the FadeInMusic
 * coroutine only when no fade is running. _fading is the shared flag that drops requests made
 * during a fade instead of queuing them. Start begins with the menu track.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake sets this; later instances leave it unchanged.
    /// </summary>
    public static AudioManager Instance;

    public float FadeDuration = 0.5f;
    public AudioSource MusicSource;

    public AudioClip MenuMusic;
    public AudioClip FightMusic;
    public AudioClip VictoryMusic;
    public AudioClip DefeatMusic;

    bool _fading = false;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
    }

    void Start()
    {
        PlayMenuMusic();  
    }

    void Update()
    {

    }

    public void PlayMenuMusic()
    {
        // A request made while another fade runs is ignored, so the track chosen earlier wins.
        if (!_fading) { StartCoroutine(FadeInMusic(MenuMusic)); }
    }

    public void PlayFightMusic()
    {
        if (!_fading) { StartCoroutine(FadeInMusic(FightMusic)); }
    }

    public void PlayVictoryMusic()
    {
        if (!_fading) { StartCoroutine(FadeInMusic(VictoryMusic)); }
    }

    public void PlayDefeatMusic()
    {
        if (!_fading) { StartCoroutine(FadeInMusic(DefeatMusic)); }
    }

    IEnumerator FadeInMusic(AudioClip track)
    {
        _fading = true;
        var t = Time.time + FadeDuration;
        // The volume at call time is both the start of the fade-out and the target of the fade-in,
        // and it is restored exactly at the end.
        var vol = MusicSource.volume;
        float a = 0f;

        if (MusicSource.isPlaying)
        {
            while (Time.time < t)
            {
                // a falls from 1 to 0 over FadeDuration, so Lerp(0, vol, a) drops from vol to 0;
                // with FadeDuration 0.5, 0.25 s left gives a = 0.5 and half volume.
                a = (t - Time.time) / FadeDuration;
                MusicSource.volume = Mathf.Lerp(0f, vol, a);
                yield return null;
            }
            MusicSource.volume = 0f;
            MusicSource.clip = track;
            MusicSource.Play();

            t = Time.time + FadeDuration;

            while (Time.time < t)
            {
                a = (t - Time.time) / FadeDuration;
                // With Lerp's ends swapped, this second pass rises from 0 back to vol.
                MusicSource.volume = Mathf.Lerp(vol, 0f, a);
                yield return null;
            }
            MusicSource.volume = vol;
            _fading = false;
        }
        else
        {
            // With nothing playing there is nothing to fade out, so the new track starts at once
            // and only fades in.
            MusicSource.clip = track;
            MusicSource.Play();

            t = Time.time + FadeDuration;

            while (Time.time < t)
            {
                a = (t - Time.time) / FadeDuration;
                MusicSource.volume = Mathf.Lerp(vol, 0f, a);
                yield return null;
            }

            MusicSource.volume = vol;
            _fading = false;
        }

    }
}
