using UnityEngine;
using System.Collections.Generic;

// Sound effect clips by name, from the "audio/sfx" bundle; null when absent
public static class SfxLibrary
{
    static Dictionary<string, AudioClip> mClips = new Dictionary<string, AudioClip>();

    public static AudioClip Get(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        AudioClip clip;
        if (!mClips.TryGetValue(name, out clip) || clip == null)
        {
            // A cached clip that Unity has since destroyed compares equal to null, so it is
            // reloaded; failed loads are not cached and retry next call.
            clip = ABM.Load<AudioClip>("audio/sfx", name);
            if (clip != null) mClips[name] = clip;
        }
        return clip;
    }
}
