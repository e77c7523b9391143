/*
 * Drives the lobby background particles through two stages, each triggered by a button click.
 * Start freezes the particles and queues Process. A click while Process runs sets mReturned, which
 * moves Process forward. The first stage unfreezes the particles, leashes them and pauses emission
 * at 0.3 s steps. The next click pulls them toward pullPosition and toward black. A click when
 * nothing is running resets the particles and queues Process again.
 */
using UnityEngine;
using System.Collections;

public class LobbyOverhaul : MonoBehaviour 
{
    public UIParticles bgParticles;
    public Vector3 pullPosition;
    public float pullCushion;
    public float pullStrength;

    public GameObject lfTemplate;
    public UIParticles tapParticles;

    bool mReturned;

    void Start()
    {
        if (bgParticles)
        {
            bgParticles.Freeze();
        }
        Coroutines.Append(gameObject, Process(), "Process");
    }

    void Update()
    {
    }

    IEnumerable Process()
    {
        while (!mReturned)
        {
            yield return 0;
        }
        // Cleared here so the second stage waits for a fresh click.
        mReturned = false;
        if (bgParticles != null)
        {
            bgParticles.Unfreeze();
        }
        yield return CoroutineUtils.Wait(0.3f);
        if (bgParticles != null)
        {
            bgParticles.Leash();
        }
        yield return CoroutineUtils.Wait(0.3f);
        if (bgParticles != null)
        {
            bgParticles.PauseEmitting();
        }

        while (!mReturned)
        {
            yield return 0;
        }
        mReturned = false;
        bgParticles.Pull(pullPosition, pullStrength, pullCushion);
        bgParticles.PullColor(Color.black);
    }

    public void OnButtonClick()
    {
        // While Process is running, a click only advances it; otherwise the click starts a new
        // run.
        if (Coroutines.Busy(gameObject))
        {
            mReturned = true;
        }
        else
        {
            bgParticles.Reset();
            bgParticles.MarkAsChanged();
            Coroutines.Append(gameObject, Process(), "Process");
            mReturned = false;
        }
    }

    public void OnTap()
    {
        if (tapParticles)
        {
            tapParticles.Reset();
            tapParticles.MarkAsChanged();
            tapParticles.Play();
            tapParticles.Unfreeze();
        }
    }
}
