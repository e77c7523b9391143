/*
 * Toggles a local physics test for the controlled player from a UI button whose alpha and sprung
 * position show the state. Turning it on disables the player's interpolation, makes cached
 * colliders solid and lets a snapshot mark the synchronizer in sync; turning it off re-subscribes
 * the synchronizer, freezes the rigidbody and restores interpolation.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimulationTestPanel : MonoBehaviour
{
    public Synchronizer synchronizer;

    public UISprite buttonSprite;

    public float testForce = 100f;
    public float testTorque = 100f;

    static public bool simulate;

    Player mPlayer;

    List<Collider> mVehicleColliders = new List<Collider>();

    void Start()
    {
        buttonSprite.alpha = 0.7f;

        simulate = false;
    }

    public void OnButtonSimulate()
    {
        simulate = !simulate;
        if(simulate)
        {
            buttonSprite.alpha = 1f;
            // Slides the button 30 units right of its resting x of -200 while simulation runs.
            SpringPosition.Begin(buttonSprite.gameObject, new Vector3(-170f, 100f, 0f), 10f);

            BeginSimulation();
        }
        else
        {
            SpringPosition.Begin(buttonSprite.gameObject, new Vector3(-200f, 100f, 0f), 10f);
            buttonSprite.alpha = 0.7f;
            
            EndSimulation();
        }
    }

    void BeginSimulation()
    {
        Servers.Forward.Subscribe(UserMessage.Snapshot, OnMsgSnapshot);

        // Kept for EndSimulation, which runs only on the toggle after this one.
        mPlayer = Player.controlled;

        InterpolateTransform interp = mPlayer.GetComponent<InterpolateTransform>();
        interp.enabled = false;

        // Filled once, from players present at the first simulation; later runs reuse it.
        if(mVehicleColliders.Count == 0)
        {
            CollectColliders();
        }

        foreach(var collider in mVehicleColliders)
        {
            collider.isTrigger = false;
        }
    }

    void EndSimulation()
    {
        synchronizer.SubscribeAll();

        Rigidbody rb = mPlayer.GetComponent<Rigidbody>();
        // Kinematic and gravity-free so physics stops moving the player once interpolation
        // resumes.
        rb.isKinematic = true;
        rb.useGravity = false;

        InterpolateTransform interp = mPlayer.GetComponent<InterpolateTransform>();
        interp.enabled = true;
    }

    void CollectColliders()
    {
        foreach(Player player in Player.map.Values)
        {           
            player.transform.CollectComponents<Collider>(mVehicleColliders);
        }
    }

    public void OnMsgSnapshot(System.IO.BinaryReader br)
    {
        synchronizer.SetInSync();
    }
}
