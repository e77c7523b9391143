/*
 * Holds a reference to one UILabel and nothing else.
 */
using UnityEngine;

public class TechNationMark : MonoBehaviour
{
	public UILabel label;
}
