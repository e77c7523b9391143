/*
 * Panel that counts mTimer down in real time while active and hides itself when it passes zero or
 * when the controlled player respawns, and destroys itself at game end. While active it plays two
 * sprite animations in turn through a coroutine and offers a button that sends a respawn request
 * to the server.
 */
using UnityEngine;
using System.Collections;

public class RespawnTimer : MonoBehaviour {
	public UILabel timer;
	public UIButton2 respawnButton;
	public UISprite anim0;
	public UISprite anim1;

	float mTimer;
	// Use this for initialization
	void Start() {
		// The subscriptions below are still made after the object is deactivated, since the method
		// keeps running.
		gameObject.SetActive(false);

		Events.Subscribe<Player>(EventEnum.Respawn, OnRespawn);
		Events.Subscribe(EventEnum.GameEnd, OnGameEnd);
	}

	void OnEnable() {
		// The respawn-now button is enabled only when the account's gold is above zero.
		respawnButton.isEnabled = LocalAccount.Data.mGold > 0;

		Coroutines.Append(gameObject, Animation(), "Anim");
	}

	void OnDisable() {
		// Pairs with the Append in OnEnable, clearing coroutines queued on this object.
		Coroutines.Clear(gameObject, false);
	}

	void Update() {
		mTimer -= RealTime.deltaTime;
		// Two decimals, so 3.456 shows "3.46".
		timer.text = GameUtility.Bold(mTimer.ToString("0.00"));
		if(mTimer < 0f)
			gameObject.SetActive(false);

	}

	void OnRespawn( Player player ) {
		if(player == Player.controlled) {
			gameObject.SetActive(false);
		}
	}

	void OnGameEnd() {
		GameObject.Destroy(gameObject);
	}

	public void OnButtonResapwnNow() {
		// Disabled at once so further clicks send no more requests until the next OnEnable.
		respawnButton.isEnabled = false;
		NetPacket respawnNow = NetPacket.Create(UserMessage.Respawn);
		Servers.Forward.Send(respawnNow);
	}

	/// <summary>
	/// Starts with anim0 visible and swaps to the other sprite, restarted from its beginning, each
	/// time the current one stops playing; checks once per frame.
	/// </summary>
	IEnumerable Animation() {
		anim0.enabled = true;
		anim1.enabled = false;

		UISpriteAnimation sa0 = anim0.GetComponent<UISpriteAnimation>();
		UISpriteAnimation sa1 = anim1.GetComponent<UISpriteAnimation>();

		int playing = 0;

		while(true) {
			if(playing == 0 && !sa0.isPlaying) {
				anim0.enabled = false;
				anim1.enabled = true;
				sa1.ResetToBeginning();
				sa1.Play();
				playing = 1;
			}

			if(playing == 1 && !sa1.isPlaying) {
				anim1.enabled = false;
				anim0.enabled = true;
				sa0.ResetToBeginning();
				sa0.Play();
				playing = 0;
			}

			yield return 0;
		}
	}
}
