/*
 * Singleton crosshair overlay whose root starts hidden and is shown at kickoff if the controlled
 * player is alive, or when the local player respawns during play. On the local player's death it
 * fades out and destroys itself.
 */
using UnityEngine;

public class Reticle : MonoBehaviour {
	static Reticle mInstance;
	public static Reticle instance { get { return mInstance; } }

	public GameObject root;
	public GameObject crosshair;
	public GameObject aimSupport;

	void Awake () {
		Events.Subscribe<Player>(EventEnum.Death, OnDeath);
		Events.Subscribe(EventEnum.Kickoff, OnKickoff);
		Events.Subscribe<Player>(EventEnum.Respawn, OnRespawn);

		mInstance = this;
		SetVisible(false);
	}
	
	/// <summary>
	/// instance reads null once this object is destroyed.
	/// </summary>
	void OnDestroy () {
		mInstance = null;
	}

	void OnDeath (Player player) {
		if(player.isLocalPlayer) {
			// The 0.4 second fade finishes before the destroy one second later.
			TweenAlpha.Begin(gameObject, 0.4f, 0);
			GameObject.Destroy(gameObject, 1f);
		}
	}

	void OnKickoff() {
		if(Player.controlled.alive)
			SetVisible(true);
	}

	void OnRespawn (Player player) {
		if(player.isLocalPlayer && GameFlow.serverState == GameFlow.ServerState.Playing) {
			SetVisible(true);
		}
	}

	void SetVisible (bool value) {
		root.SetActive(value);
	}
}
