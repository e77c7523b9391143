/*
 * Plays 2D sounds from AudioSources added to one hidden root object kept across scene loads: one
 * shared source for overlapping one-shots, and a source per channel number created on first use.
 */
using UnityEngine;
using System.Collections.Generic;

// 2D sound effects: one-shots, plus one voice per channel (a new clip on a channel cuts the previous one)
public static class SoundEffect
{
    static GameObject mRoot;
    static AudioSource mOneShots;
    static Dictionary<int, AudioSource> mChannels = new Dictionary<int, AudioSource>();

    static AudioSource NewSource()
    {
        // A missing root (first call, or destroyed) is rebuilt, and the cached sources are dropped
        // because they were components of the old one.
        if (mRoot == null)
        {
            mRoot = new GameObject("_SoundEffect");
            Object.DontDestroyOnLoad(mRoot);
            mOneShots = null;
            mChannels.Clear();
        }
        AudioSource src = mRoot.AddComponent<AudioSource>();
        src.playOnAwake = false;
        return src;
    }

    public static void Play(AudioClip clip)
    {
        if (clip == null) return;
        // PlayOneShot lets clips overlap on this single source instead of cutting each other.
        if (mRoot == null || mOneShots == null) mOneShots = NewSource();
        mOneShots.PlayOneShot(clip);
    }

    public static void Play(AudioClip clip, int channel)
    {
        if (clip == null) return;
        AudioSource src;
        if (mRoot == null || !mChannels.TryGetValue(channel, out src) || src == null)
        {
            src = NewSource();
            mChannels[channel] = src;
        }
        // Stopping first cuts whatever the channel was playing before the new clip starts.
        src.Stop();
        src.clip = clip;
        src.Play();
    }

    public static void Stop(int channel)
    {
        AudioSource src;
        if (mRoot != null && mChannels.TryGetValue(channel, out src) && src != null) src.Stop();
    }

    /// <summary>
    /// Only channel sources stop here; one-shots already playing run to their end.
    /// </summary>
    public static void MuteAllChannel()
    {
        if (mRoot == null) return;
        foreach (AudioSource src in mChannels.Values)
            if (src != null) src.Stop();
    }
}
