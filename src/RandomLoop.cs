/*
 * Picks one random clip name from pool on Start and requests it. Update then waits for the load
 * and, for battle loops, for the server to reach Playing, plays the clip once, and disables
 * itself.
 */
using UnityEngine;

public class RandomLoop : MonoBehaviour
{
    public string[] pool;
    public bool battleLoop = true;

    AudioSource        mSrc;
    bool               mPlaying;
    int                mIndex;
    ABM.Request        mRequest;
    
    private void Start()
    {
        mSrc = GetComponent<AudioSource>();
        // With a null pool nothing is requested, and Update never plays anything.
        if (pool != null)
        {
            mIndex = Random.Range(0, pool.Length);
            mRequest = ABM.Prepare("audio/loops", pool[mIndex]);
        }
    }

    private void Update()
    {
        if (!mPlaying && mRequest != null && mRequest.finished)
        {
            if(!battleLoop || GameFlow.serverState == GameFlow.ServerState.Playing)
            {
                mSrc.clip = mRequest.asset as AudioClip;
                mSrc.Play();
                mPlaying = true;
                // Disabling the component stops further Update calls after playback starts.
                enabled = false;
            }
        }
    }
}
