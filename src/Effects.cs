/*
 * Caches effect prefabs by name on first load; Instantiate clones one, and Play also places the
 * clone and destroys it after lifetime seconds. A name that fails to load gives null throughout.
 */
using System.Collections.Generic;
using UnityEngine;

// Visual effects by name, from the "effects" bundle
public static class Effects
{
	private static Dictionary<string, GameObject> mTemplates = new Dictionary<string, GameObject>();

	private static GameObject Template(string name)
	{
		GameObject template;
		// A cached prefab that was destroyed compares equal to null, so it is loaded again; failed
		// loads are not cached.
		if (!mTemplates.TryGetValue(name, out template) || template == null)
		{
			template = ABM.Load<GameObject>("effects", name);
			if (template != null)
			{
				mTemplates[name] = template;
			}
		}
		return template;
	}

	public static GameObject Instantiate(string name)
	{
		GameObject template = Template(name);
		return (template != null) ? Object.Instantiate(template) : null;
	}

	public static GameObject Play(string name, Vector3 position, Quaternion rotation, float lifetime)
	{
		GameObject effect = Instantiate(name);
		if (effect != null)
		{
			effect.transform.position = position;
			effect.transform.rotation = rotation;
			Object.Destroy(effect, lifetime);
		}
		return effect;
	}
}
