/*
 * Holds a particle reference; both button handlers do nothing.
 */
using UnityEngine;

public class TestParticles : MonoBehaviour
{
    public UIParticles particles;

    public void     OnButtonPlay()
    {
    }

    public void     OnButtonPause()
    {
    }
}
