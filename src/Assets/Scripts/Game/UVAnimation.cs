/*
 * Each frame scrolls the main texture offset of every shared material on the renderer; writing to
 * shared materials changes them for every renderer that uses them.
 */
using UnityEngine;

// Scrolls the main texture of the renderer's materials
public class UVAnimation : MonoBehaviour
{
	public Vector2 velocity;

	private Vector2 mOffset;
	private Renderer mRenderer;

	void Update()
	{
		// Wrapped into 0..1: an offset of 0.9 plus 0.5 per second over 0.4 s gives 1.1, which is
		// stored as 0.1.
		mOffset.x = Mathf.Repeat(mOffset.x + velocity.x * Time.deltaTime, 1f);
		mOffset.y = Mathf.Repeat(mOffset.y + velocity.y * Time.deltaTime, 1f);

		if (mRenderer == null)
			mRenderer = GetComponent<Renderer>();
		if (mRenderer == null)
			return;

		Material[] materials = mRenderer.sharedMaterials;
		if (materials == null)
			return;
		foreach (Material m in materials)
		{
			if (m != null)
				m.SetTextureOffset("_MainTex", mOffset);
		}
	}
}
