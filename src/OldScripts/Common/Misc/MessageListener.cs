using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Used by the Messenger utility class for broadcasting messages.
/// </summary>

public class MessageListener : MonoBehaviour
{
	public string identity;

	/// <summary>
	/// Register this instance of the listener.
	/// </summary>
	
	void OnEnable () { mList.Add(this); }

	/// <summary>
	/// Remove this instance of the listener.
	/// </summary>

	void OnDisable () { mList.Remove(this); }

	/// <summary>
	/// Broadcast a remote message by sending it in turn to all registered listeners.
	/// </summary>

	static public void Broadcast (string methodName, SendMessageOptions options)
	{
		// Iterates a copy, so receivers that enable or disable listeners during the broadcast do
		// not break the loop.
		foreach (MessageListener listener in mList.ToArray())
		{
			// BroadcastMessage also reaches every child of the listener's object.
			listener.gameObject.BroadcastMessage(methodName, options);
		}
	}

	static public void Broadcast (string methodName, object parameter, SendMessageOptions options)
	{
		foreach (MessageListener listener in mList.ToArray())
		{
			listener.gameObject.BroadcastMessage(methodName, parameter, options);
		}
	}

	static public void Broadcast (string receiver, string methodName, object parameter, SendMessageOptions options)
	{
		foreach (MessageListener listener in mList.ToArray())
		{
			// Only listeners whose identity matches exactly receive the message.
			if (listener.identity == receiver)
			{
				listener.gameObject.BroadcastMessage(methodName, parameter, options);
			}
		}
	}
	static List<MessageListener> mList = new List<MessageListener>();
}
