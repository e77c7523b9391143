/*
 * Keeps a shared pool of prefab-built audio emitters that move toward a host transform and play
 * one-shot clips. Attach reuses a pooled emitter that has no host and whose last clip has run out,
 * or instantiates and registers a new one. Detach only drops the host, so the emitter stops
 * following and becomes reusable once its clip time falls below zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShellSfx : MonoBehaviour
{
    static List<ShellSfx> mSources = new List<ShellSfx>();

    public float maxSpeed = 200.0f;
    Transform mHost;
    Vector3 mTargetPosition;
    AudioSource mAudio;
    float mClipLength;
    
    void Update()
    {
        if (mHost)
        {
            mTargetPosition = mHost.position;
        }

        Vector3 position = transform.position;
        Vector3 direction = mTargetPosition - position;
        float distance = direction.magnitude;
        if (!Mathf.Approximately(distance, 0.0f))
        {
            direction /= distance;
            // MoveTowards from zero caps each step at maxSpeed * deltaTime without passing the
            // target, e.g. 200 * 0.016 = 3.2 units per frame.
            position += Mathf.MoveTowards(0.0f, distance, Time.deltaTime * maxSpeed) * direction;
            transform.position = position;
        }

        // Counts down every frame, including after the clip ends; Attach reuses an emitter only
        // once this is negative.
        mClipLength -= Time.deltaTime;
    }

    void Begin(Transform host, Vector3 direction)
    {
        this.mHost = host;
        transform.position = host.position;
        transform.rotation = Quaternion.FromToRotation(Vector3.forward, direction);
    }

    void End()
    {
        this.mHost = null;
    }

    public void Play(AudioClip clip, float volume = 1.0f)
    {
        mClipLength = clip.length;
        mAudio.PlayOneShot(clip, volume);
    }

    public static ShellSfx Attach(Transform transform, Vector3 direction)
    {
        ShellSfx src = null;
        foreach (ShellSfx v in mSources)
        {
            // The loop does not break, so the last free emitter in the list is taken, not the
            // first.
            if (!v.mHost && v.mClipLength < 0.0f)
            {
                src = v;
            }
        }

        if (!src)
        {
            src = ((GameObject)Instantiate(Resources.Load("Templates/Game/ShellSfx"))).GetComponent<ShellSfx>();
            src.mAudio = src.GetComponent<AudioSource>();
            mSources.Add(src);
        }

        src.Begin(transform, direction);
        return src;
    }

    public static void Detach(ShellSfx src)
    {
        src.End();
    }
}
