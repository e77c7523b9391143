/*
 * Binds an AudioClip asset to the sibling AudioSource. The source is emptied and disabled while
 * loading, and it is re-enabled when the clip arrives only if playOnBindFinished is set.
 */
using UnityEngine;

public class AssetBinderAudio : AssetBinder {
    public bool playOnBindFinished = true;

    protected override void OnBeginRequest() {
        mSrc = GetComponent<AudioSource>();
        mSrc.clip = null;
        mSrc.enabled = false;
    }

    protected override void Bind(Object asset) {
        mSrc.clip = asset as AudioClip;

        if (playOnBindFinished) {
            mSrc.enabled = true;
        }
    }

    // private

    private AudioSource mSrc;

    private void Refresh() {
    }
}
