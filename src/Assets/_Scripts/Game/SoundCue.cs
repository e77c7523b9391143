/*
 * Spawns the sound cue prefab at a position, binds the named asset from the audio/sfx group to its
 * AudioSource through ABM, sets looping and schedules the object for destruction after duration
 * seconds.
 */
using UnityEngine;

public class SoundCue : MonoBehaviour
{
    AudioSource mSrc;

    public void Setup()
    {
        mSrc = GetComponent<AudioSource>();
    }

    public static SoundCue Play(string assetname, Vector3 position, bool isLooping, float duration)
    {
        GameObject go = (GameObject) Instantiate(Resources.Load<GameObject>("Templates/Game/SoundCue"));
        go.transform.position = position;

        AudioSource source = go.GetComponent<AudioSource>();
        ABM.Bind("audio/sfx", assetname, source);
        source.loop = isLooping;

        Destroy(go, duration);

        SoundCue cue = go.GetComponent<SoundCue>();
        cue.Setup();
        return cue;
    }
}
