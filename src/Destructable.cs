/*
 * Any trigger entry or collision plays a ram effect at the object's pose, plays an attached
 * AudioSource if there is one, then deactivates the object.
 */
using UnityEngine;

public class Destructable : MonoBehaviour
{
	private const float sqrRadius = 36f;

	private void OnTriggerEnter(Collider other)
	{
		Destruct();
	}

	private void OnCollisionEnter(Collision other)
	{
		Destruct();
	}

	public void Destruct()
	{
		Effects.Play("UBRES_EFFECT_TH_TANK_RAM_OBSTACLE", base.transform.position, base.transform.rotation, 0.5f);
		AudioSource component = GetComponent<AudioSource>();
		if (component)
		{
			component.Play();
		}
		base.gameObject.SetActive(false);
	}
}
