/*
 * Holds a label reference and a short grade number.
 */
using UnityEngine;

public class TechGradeMark : MonoBehaviour
{
	public UILabel label;

	public short grade;
}
