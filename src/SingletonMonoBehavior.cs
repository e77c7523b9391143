/*
 * Generic MonoBehaviour base whose type argument must be the deriving class; it declares no
 * members.
 */
using UnityEngine;

public class SingletonMonoBehavior<T> : MonoBehaviour where T : SingletonMonoBehavior<T>
{
}
