using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the AudioClips "Sounds/name", each on its own AudioSource that this object keeps. A clip
/// that does not load plays nothing.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private Dictionary<string, AudioSource> m_Sources = new Dictionary<string, AudioSource>();

    static SoundManager m_Instance;
    static SoundManager instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<SoundManager>();
            return m_Instance;
        }
    }

    /// <summary>
    /// With restart off, a sound that is still playing goes on instead of starting over.
    /// </summary>
    public static void Play(string name, bool loop = false, bool restart = true)
    {
        if (instance == null)
            return;
        AudioSource source = instance.GetSource(name);
        if (source == null || (source.isPlaying && !restart))
            return;
        source.loop = loop;
        source.Play();
    }

    public static void Stop(string name)
    {
        if (instance == null)
            return;
        AudioSource source;
        if (instance.m_Sources.TryGetValue(name, out source))
            source.Stop();
    }

    private AudioSource GetSource(string name)
    {
        AudioSource source;
        if (!m_Sources.TryGetValue(name, out source))
        {
            AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
            if (clip == null)
                return null;
            source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            m_Sources.Add(name, source);
        }
        return source;
    }
}
