using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays clips loaded by name from Resources "Audio/": effects as one-shots, music on a looping
/// source whose volume is the track's volume times musicSourceVolume (the music setting).
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    const string ClipsPath = "Audio/";
    const string ButtonClickClip = "ButtonClick";

    private AudioSource musicSource;
    private AudioSource effectsSource;
    private float musicVolume = 1f;
    private float _musicSourceVolume = 1f;

    public float musicSourceVolume
    {
        get { return _musicSourceVolume; }
        set
        {
            _musicSourceVolume = value;
            musicSource.volume = musicVolume * value;
        }
    }

    public override void Awake()
    {
        base.Awake();
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
        effectsSource = gameObject.AddComponent<AudioSource>();
    }

    AudioClip GetClip(string clipName)
    {
        AudioClip clip = Resources.Load<AudioClip>(ClipsPath + clipName);
        if (clip == null)
        {
            Debug.LogWarning("Missing audio clip: " + clipName);
        }
        return clip;
    }

    public void Play(string clip, float volume = 1f)
    {
        AudioClip c = GetClip(clip);
        if (c != null)
        {
            effectsSource.PlayOneShot(c, volume);
        }
    }

    /// <summary>
    /// Plays the clip on the object named objectName (on its own AudioSource, added if missing), or
    /// as a plain effect when there is no such object. stopPrevious cuts what that source plays.
    /// </summary>
    public void PlaySISO(string clip, float volume, string objectName, bool stopPrevious = false)
    {
        AudioClip c = GetClip(clip);
        if (c == null)
        {
            return;
        }
        GameObject target = objectName == null ? null : GameObject.Find(objectName);
        AudioSource source = effectsSource;
        if (target != null)
        {
            source = target.GetComponent<AudioSource>();
            if (source == null)
            {
                source = target.AddComponent<AudioSource>();
            }
        }
        if (stopPrevious)
        {
            source.Stop();
        }
        source.PlayOneShot(c, volume);
    }

    public void PlayMusic(string clip, float volume)
    {
        musicSource.clip = GetClip(clip);
        musicVolume = volume;
        musicSourceVolume = _musicSourceVolume;
        if (musicSource.clip != null)
        {
            musicSource.Play();
        }
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    public void RegisterButton(Button button)
    {
        button.onClick.AddListener(() => Play(ButtonClickClip));
    }
}
