/*
 * Places the object 10 units below the given position, facing orientation, then springs it up into
 * place; Remove destroys it.
 */
using UnityEngine;

public class ParticleScreen : MonoBehaviour
{	
	public void Setup(Vector3 position, Vector3 orientation)
	{
		Vector3 p = position;
		p.y -= 10f;
		transform.localPosition = p;
		transform.localRotation = Quaternion.FromToRotation(Vector3.forward, orientation);
		SpringPosition.Begin(gameObject, position, 10f);
	}

	public void Remove()
	{
		Destroy(gameObject);
	}
}
