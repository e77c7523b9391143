/*
 * Drives one weapon button for the local player's tank: it shows reload progress, turns press
 * input (touch, Space or the "Fire" axis) into shots, sends a Shoot packet to the server and
 * spawns the predicted shells locally. OnRespawn fills the cached player, tank data and ammo type;
 * until then mWeapon is null, so Update skips the reload display and TryFire returns at once.
 * OnPress sets mPressing, automatic weapons fire from Update on every frame while it holds, and
 * single-shot weapons fire on release. Death and OnDisable hand any bound touch back from the
 * camera gesture.
 */
using UnityEngine;


using static Table;

public class WeaponControl : MonoBehaviour
{
	const short doubleBarrelTankKind = 12; // 双联装火炮
	const float doubleBarrelDistance = 0.6f; // 双联装炮管间隔
	public UISprite reload;
	public UILabel reloadTime;
	public UIWidget weaponIcon;
	public UIButton2 weaponButton;
	public int weaponIndex;
	/// <summary>
	/// Slots indexed by weaponIndex, filled in Awake and cleared in OnDestroy, so weaponIndex must
	/// be 0 or 1.
	/// </summary>
	public static GameObject[] buttons = new GameObject[2];
	public GameObject keyboardTips;
	/// <summary>
	/// Touch that began the current press; on touch screens only this touch can end it.
	/// </summary>
	UICamera.MouseOrTouch mCurrentTouch;
	/// <summary>
	/// Last value written to the label, so the text is rebuilt only when the time moves by more
	/// than 0.1 s.
	/// </summary>
	float mLastReloadTime;
	TankTable.Data mTankData;
	AmmoTable.Data mWeapon;
	bool mAutomatic;
	bool mDoubleBarrel;
	bool mPressing;
	Player mControlledPlayer;
	bool mKeyboardPressed;

	void Awake ()
	{
		buttons [weaponIndex] = gameObject;
		// Subscribed in Awake, so these handlers run even while the button is disabled.
		Events.Subscribe<Player> (EventEnum.Death, OnDeath);
		Events.Subscribe<Player> (EventEnum.Respawn, OnRespawn);
		keyboardTips.SetActive (!Defines.TouchControl);
	}
	
	void OnDestroy ()
	{
		buttons [weaponIndex] = null;
	}

	void OnDisable ()
	{
		if (mCurrentTouch != null && CameraController.main != null)
			CameraController.main.UnbindExternalGesture (mCurrentTouch);
		mCurrentTouch = null;
	}

	void Update ()
	{
		if (mWeapon != null) { // Internally, mWeapon means "ammo type"
			bool longReload = mControlledPlayer.longReload[weaponIndex];
			// The sprite empties as reloadRatio climbs to 1, e.g. ratio 0.25 gives fill 0.75;
			// short reloads show no overlay.
			reload.fillAmount = longReload ? 1.0f - mControlledPlayer.reloadRatio [weaponIndex] : 0;
			if (mControlledPlayer.reloadRatio [weaponIndex] < 1.0f && longReload) {
				if (!reloadTime.enabled) {
					weaponIcon.alpha = 0.2f;
					reloadTime.enabled = true;
				}
				// Remaining seconds, e.g. ReloadTime 4 and ratio 0.25 give 3.0.
				float t = mControlledPlayer.ReloadTime (weaponIndex) * (1.0f - mControlledPlayer.reloadRatio [weaponIndex]);
				if (Mathf.Abs (mLastReloadTime - t) > 0.1f) {
					mLastReloadTime = t;
					reloadTime.text = t.ToString ("0.0");
				}
			} else if (reloadTime.enabled) {
				reloadTime.enabled = false;
				weaponIcon.alpha = 1.0f;
			}
			// Space drives only the first weapon slot.
			if (weaponIndex == 0) {
				if (Input.GetKeyDown (KeyCode.Space))
					OnPress (true);
				if (Input.GetKeyUp (KeyCode.Space))
					OnPress (false);
			}
		}
		if (mPressing) {
			if (mAutomatic)
				TryFire ();
			// A held touch that has moved more than 1 (squared) is handed to the camera, so the
			// player can aim while holding fire.
			if (mCurrentTouch != null && mCurrentTouch.totalDelta.sqrMagnitude > 1.0f)
				CameraController.main.BindExternalGesture (mCurrentTouch);
		}
		if (!Defines.TouchControl) {
			// The axis is edge-detected through mKeyboardPressed, so OnPress runs once per press
			// and once per release; BlockAllInput counts as a release.
			if (Input.GetAxis ("Fire") > 0.0f && !GameFlow.BlockAllInput) {
				if (!mKeyboardPressed) {
					mKeyboardPressed = true;
					OnPress (true);
				}
			} else {
				if (mKeyboardPressed) {
					mKeyboardPressed = false;
					OnPress (false);
				}
			}
		}
	}

	// Shoot bullet.
	void TryFire ()
	{
		// No shot without ammo type, rounds in the magazine, an idle weapon and freedom from both
		// ailments.
		if (mWeapon == null)
			return;
		if (mControlledPlayer.magazine [weaponIndex] <= 0)
			return;
		if (mControlledPlayer.WeaponInDowntime (weaponIndex))
			return;
		if (mControlledPlayer.HasAilment (AilmentType.Malfunctioning) || mControlledPlayer.HasAilment (AilmentType.CantAttack))
			return;
		short cameraIndex = (CameraController.firstPerson ? (short)1 : (short)0);
		NetPacket packet = NetPacket.Create (UserMessage.Shoot, true);
		packet.Push ((short)weaponIndex);
		packet.Push (cameraIndex);
		Vector3 targetPosition = AimingController.aimedCenter;
		// The push order sets the packet layout: slot, camera, then either the locked target's ID,
		// or a 0 ID followed by the aimed point.
		if (Defines.TouchControl && AimingController.lockon != null && AimingController.lockonComplete) {
			packet.Push (AimingController.lockon.playerID);
			targetPosition = AimingController.lockon.tank.centerPosition;
		} else {
			packet.Push ((short)0); // dummy
			packet.Push (targetPosition.x);
			packet.Push (targetPosition.y);
			packet.Push (targetPosition.z);
		}
		Servers.Forward.Send (packet);
		mControlledPlayer.FireOnClient (weaponIndex);
		Vector3 shootDirection;
		// Both barrels share this direction, so twin shells fly parallel.
		shootDirection = (targetPosition - mControlledPlayer.tank.cannonPosition).normalized;
		float shootSpeed = mControlledPlayer.weapons[weaponIndex].mDispatchSpeed;
		shootSpeed = mControlledPlayer.modifier.ModifyAttribute (AugmentType.ShellSpeed, shootSpeed);
		AbilityWeapon abilityWeapon = mControlledPlayer.GetWeaponAbility ();
		if (mDoubleBarrel) {
			Quaternion barrelRotation = mControlledPlayer.tank.cannonRotation;
			// Barrels sit 0.6 left and right along the cannon's local X axis, rotated into world
			// space.
			Vector3 barrelShift = barrelRotation * new Vector3 (-doubleBarrelDistance, 0, 0) +
				mControlledPlayer.tank.cannonPosition;
			Vector3 barrelShiftEx = barrelRotation * new Vector3 (doubleBarrelDistance, 0, 0) +
				mControlledPlayer.tank.cannonPosition;
			Shell shell = Synchronizer.DispatchShell (-1, mControlledPlayer, (short)weaponIndex, null, barrelShift, shootDirection, shootSpeed, WeaponType.MainGun);
			if (shell != null)
				shell.SetTarget (null, targetPosition);
			Events.Invoke<Shell, short> (EventEnum.FireLocal, shell, (short)0);
			Shell shell2 = Synchronizer.DispatchShell (-1, mControlledPlayer, (short)weaponIndex, null, barrelShiftEx, shootDirection, shootSpeed, WeaponType.MainGun);
			if (shell2 != null)
				shell2.SetTarget (null, targetPosition);
			Events.Invoke<Shell, short> (EventEnum.FireLocal, shell2, (short)0);
		} else {
			Shell shell = Synchronizer.DispatchShell (-1, mControlledPlayer, (short)weaponIndex, null,
				mControlledPlayer.tank.cannonPosition, shootDirection, shootSpeed, WeaponType.MainGun);
			if (shell != null) {
				shell.SetTarget (null, targetPosition);
				// Range comes from tank data scaled by the Range augment; grenade launcher shells
				// keep their own.
				if (shell.weaponType != WeaponType.GrenadeLauncher) {
					shell.SetRange (mControlledPlayer.modifier.ModifyAttribute (AugmentType.Range, mTankData.mRange));
				}
			}
			Events.Invoke<Shell, short> (EventEnum.FireLocal, shell, (short)0);
		}
	}

	void OnPress (bool state)
	{
		if (state) {
			// Only the first touch starts a press; more fingers are ignored until it ends.
			if (Defines.TouchControl) {
				if (mCurrentTouch == null) {
					mCurrentTouch = UICamera.currentTouch;
					mPressing = true;
				}
			} else {
				mPressing = true;
			}
		} else {
			if (Defines.TouchControl) {
				// A release counts only for the touch that began the press.
				if (mCurrentTouch == UICamera.currentTouch) {
					if (!mAutomatic)
						TryFire ();
					CameraController.main.UnbindExternalGesture (mCurrentTouch);
					mCurrentTouch = null;
					mPressing = false;
				}
			} else {
				if (!mAutomatic)
					TryFire ();
				mPressing = false;
			}
		}
	}

	void OnDrag (Vector2 drag)
	{
		// Dragging hands the touch to the camera at a larger threshold (5) than the one checked in
		// Update.
		if (mCurrentTouch == UICamera.currentTouch && mCurrentTouch.totalDelta.sqrMagnitude > 5.0f)
			CameraController.main.BindExternalGesture (mCurrentTouch);
	}

	void OnDeath (Player player)
	{
		if (player.isLocalPlayer) {
			if (mCurrentTouch != null)
				CameraController.main.UnbindExternalGesture (mCurrentTouch);
			mCurrentTouch = null;
			mPressing = false;
		}
	}

	void OnRespawn (Player player)
	{
		if (player.isLocalPlayer) {
			mTankData = TankTable.Get (player.lastVehicleKind);
			mWeapon = player.weapons [weaponIndex];
			mControlledPlayer = player;
			if (mWeapon != null) {
				// More than one round per magazine makes the weapon automatic; a single-round
				// magazine fires once on release.
				mAutomatic = mWeapon.mAmmoPerMagazine > 1;
			}
			mPressing = false;
			// E.g. kind 24 gives true, 25 gives false, and 5004, though a multiple of 12, gives
			// false.
			mDoubleBarrel = (mTankData.mKind % doubleBarrelTankKind == 0) && (mTankData.mKind < 5000);
			// An empty slot disables the button and clears the reload display.
			weaponButton.isEnabled = (mWeapon != null);
			if (mWeapon == null) {
				reloadTime.text = string.Empty;
				reload.fillAmount = 0;
			}
		}
	}
}
