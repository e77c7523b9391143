/*
 * Grenade flies as a ballistic shell under constant downward gravity, advancing its own velocity
 * each step. The gravity constant is also read by Shell.SetTarget for aiming. The lifetime
 * override returns the radius constant, 10.
 */
using UnityEngine;

public class Grenade : Shell {
	public const float gravity = -100f;
	public const float radius = 10f;
	private GameObject mEffect;

	Vector3 mVelocity;
	

	//---------------------------------------------------------------------
	protected override float lifetime { get { return radius; } }

	//---------------------------------------------------------------------
	protected override void Initialize() {
		base.Initialize();
		mVelocity = mDirection * mSpeed;
	}

	//---------------------------------------------------------------------
	protected override Vector3 Advance(float dt) {
		var move = mVelocity * dt;
		// Displacement uses v*dt + 0.5*g*dt² for exact constant-acceleration motion, and vertical
		// velocity is updated only afterwards.
		move.y += (0.5f * gravity) * dt * dt;
		var prev = transform.localPosition;
		var pos = prev + move;
		mVelocity.y += gravity * dt;

		transform.localPosition = pos;	  
		return pos;
	}
}
