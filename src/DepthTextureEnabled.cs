/*
 * Requires a Camera on the same object; its Awake does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DepthTextureEnabled : MonoBehaviour {
	void Awake () {
	}
}
