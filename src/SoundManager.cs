/*
 * Plays music and sound effects and applies the player's sound settings to the audio mixer. The
 * first instance to wake becomes the static instance, and later instances destroy their
 * GameObject. Effects alternate between two sources so that a new clip does not cut off the one
 * still playing on the other. Settings are reapplied when player data loads and whenever they
 * change.
 */
using FENRANO.EventsService;
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    public AudioSource sfxSource;
    public AudioSource sfxSource2;

    public AudioSource musicSource;
    public AudioMixer audioMixer;

    public static SoundManager instance = null;
    private bool alternateSources;
    private IEventHandler<PlayerDataLoadedEvent> playerDataLoadedEventHandler;
    private IEventHandler<SoundDataModifiedEvent> soundDataModifiedEventHandler;
    public float lowPitchRange = .95f;
    public float highPitchRange = 1.05f;

    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
        {
            Debug.Log("trying to Awake the same SoundManager twice or more");
            Destroy(gameObject);
        }
        
        // This also runs for a duplicate. Its OnDestroy removes these handlers again when the
        // duplicate's object is destroyed.
        playerDataLoadedEventHandler = EventDispatcher.RegisterEventHandler<PlayerDataLoadedEvent>(HandlePlayerDataLoadedEvent);
        soundDataModifiedEventHandler = EventDispatcher.RegisterEventHandler<SoundDataModifiedEvent>(HandleSoundDataModifiedEvent);
    }

    void OnDestroy()
    {
        EventDispatcher.UnregisterEventHandler(playerDataLoadedEventHandler);
        EventDispatcher.UnregisterEventHandler(soundDataModifiedEventHandler);
    }

    void HandlePlayerDataLoadedEvent(PlayerDataLoadedEvent evt)
    {
        // Passing null works because the settings handler never reads its argument.
        HandleSoundDataModifiedEvent(null);
    }

    void HandleSoundDataModifiedEvent(SoundDataModifiedEvent evt)
    {
        // 0 dB plays the group at full level, and -80 dB is the mixer's silence floor. The names
        // must match parameters exposed on the audio mixer.
        audioMixer.SetFloat("SFXVolume", DataCenter.PlayerData.sfxOn ? 0 : -80);
        audioMixer.SetFloat("MusicVolume", DataCenter.PlayerData.musicOn ? 0 : -80);
    }

    public void PlayMusic(AudioClip music)
    {
        musicSource.clip = music;
        musicSource.Play();
    }

    public void PlaySingle(AudioClip ac)
    {
        // The flag starts false, so the first effect goes to sfxSource2 and later ones alternate
        // between the two sources.
        if(alternateSources)
        {
            alternateSources = !alternateSources;
            sfxSource.clip = ac;
            sfxSource.pitch = 1f;
            sfxSource.Play();
        }
        else
        {
            alternateSources = !alternateSources;
            sfxSource2.clip = ac;
            sfxSource2.pitch = 1f;
            sfxSource2.Play();
        }
    }
    public void RandomizeSFX(params AudioClip[] clips)
    {
        int randomIndex = Random.Range(0, clips.Length);
        // The float Range includes both ends, so the pitch falls between lowPitchRange and
        // highPitchRange. The next PlaySingle on this source sets the pitch back to 1.
        float randomPitch = Random.Range(lowPitchRange, highPitchRange);

        sfxSource.pitch = randomPitch;
        sfxSource.clip = clips[randomIndex];
        sfxSource.Play();
    }
}
