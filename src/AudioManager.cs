/*
 * Plays sound through AudioSource components that all sit on one GameObject, which Instance
 * creates on first use and keeps across scene loads. Effects share a pool of sources, each
 * reserved until its delay plus the clip length has passed. Music keeps one source per Resources
 * path, and these are never removed. The background track has one source, made on first use, which
 * only swaps its clip.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent player for one-shot sound effects, music keyed by Resources path and one background
/// track.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;
    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("[AudioManager]");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioManager>();
            }
            return _instance;
        }
    }

    private readonly Dictionary<string, AudioSource> musicSources = new Dictionary<string, AudioSource>();
    // Effect sources and the game time each one is free again (covers the PlayDelayed wait).
    private readonly Dictionary<AudioSource, float> effectSources = new Dictionary<AudioSource, float>();
    private AudioSource bgSource;

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        // A path with no clip is ignored without any message.
        if (clip == null)
        {
            return;
        }
        AudioSource source = null;
        foreach (KeyValuePair<AudioSource, float> pair in effectSources)
        {
            if (pair.Value <= Time.time && !pair.Key.isPlaying)
            {
                source = pair.Key;
                break;
            }
        }
        if (source == null)
        {
            // With no free source another one is added; sources are never removed, so the pool
            // grows to the most effects that have ever overlapped.
            source = gameObject.AddComponent<AudioSource>();
        }
        // Reserves the source: at Time.time 10 with delay 0.5 and a 2-second clip, it stays taken
        // until 12.5.
        effectSources[source] = Time.time + delay + clip.length;
        source.clip = clip;
        source.volume = volume;
        source.loop = false;
        source.PlayDelayed(delay);
    }

    /// <summary>
    /// A path still playing goes on unless restart is true, so this can be called on every scroll
    /// event.
    /// </summary>
    public void PlayMusic(string path, float volume, bool loop, bool restart)
    {
        AudioSource source;
        if (!musicSources.TryGetValue(path, out source))
        {
            AudioClip clip = Resources.Load<AudioClip>(path);
            // A missing clip is not stored, so each later call for that path tries the load again.
            if (clip == null)
            {
                return;
            }
            source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            musicSources[path] = source;
        }
        source.volume = volume;
        source.loop = loop;
        // A track that is still playing carries on with the new volume and loop setting instead of
        // starting over.
        if (restart || !source.isPlaying)
        {
            source.Play();
        }
    }

    public void StopMusicByPath(string path)
    {
        AudioSource source;
        if (musicSources.TryGetValue(path, out source))
        {
            source.Stop();
        }
    }

    public void StopAllMusic()
    {
        foreach (AudioSource source in musicSources.Values)
        {
            source.Stop();
        }
    }

    public void PlayBgMusic(AudioClip clip, bool loop)
    {
        if (bgSource == null)
        {
            bgSource = gameObject.AddComponent<AudioSource>();
        }
        bgSource.loop = loop;
        // The source stops before its clip changes, so a null clip leaves the background silent.
        bgSource.Stop();
        bgSource.clip = clip;
        if (clip != null)
        {
            bgSource.Play();
        }
    }

    public void StopBgMusic()
    {
        if (bgSource != null)
        {
            bgSource.Stop();
        }
    }
}
