/*
 * Plays game audio through three serialized sources reached via a static instance. One-shot sounds
 * can overlap, and one of the sound sources keeps playing while the AudioListener is paused; music
 * uses a single looping or one-off track.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    [SerializeField]
    private AudioSource _soundAudioSource;
        
    [SerializeField]
    private AudioSource _unpausedSoundAudioSource;

    [SerializeField]
    private AudioSource _musicSource;

    private void Awake()
    {
        // The last instance to wake overwrites this; GameRunner and GameSequenceManager reach
        // audio only through it.
        instance = this;
    }

    public void PlaySound(AudioClip clip, bool playOnPause = false)
    {
        if (playOnPause)
        {
            _unpausedSoundAudioSource.ignoreListenerPause = true;
            _unpausedSoundAudioSource.PlayOneShot(clip); 
        }
        else
        {
            _soundAudioSource.PlayOneShot(clip);
        }
    }
    
    public void PlayMusic(AudioClip music, bool loop)
    {
        // Asking for the clip that is already assigned returns without restarting it, even if it
        // has stopped.
        if (_musicSource.clip == music)
        {
            return;
        }
        
        _musicSource.loop = loop;
        _musicSource.clip = music;
        _musicSource.Play();
    }

    public void StopMusic()
    {
        _musicSource.Stop();
    }
}
