/*
 * Subscribes recording listeners to Events and checks dispatch by parameter signature, the
 * per-event block switch, skipping of destroyed listeners, and removal by the handler that
 * Subscribe returns. Each test uses its own event, so handlers left by other tests do not
 * interfere.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EventsTests
{
	class Listener : MonoBehaviour
	{
		public List<string> got = new List<string>();
		public void OnInt(int v) { got.Add("int " + v); }
		public void OnString(string v) { got.Add("string " + v); }
		public void OnPair(int a, string b) { got.Add(a + b); }
	}

	static Listener NewListener()
	{
		return new GameObject("listener").AddComponent<Listener>();
	}

	[Fact]
	public void TypedSubscribersGetOnlyTheirParameterType()
	{
		Listener l = NewListener();
		Events.Subscribe<int>(EventEnum.AmmoBoxUpdate, l.OnInt);
		Events.Subscribe<string>(EventEnum.AmmoBoxUpdate, l.OnString);
		Events.Subscribe<int, string>(EventEnum.AmmoBoxUpdate, l.OnPair);

		Events.Invoke<int>(EventEnum.AmmoBoxUpdate, 7);
		Events.Invoke<int, string>(EventEnum.AmmoBoxUpdate, 3, "x");

		// The int invoke reaches only the int handler and the pair invoke only the pair handler,
		// so the string handler never runs.
		Assert.Equal(new[] { "int 7", "int 3", "3x" }, l.got);
	}

	[Fact]
	public void BlockedHandlersAreSkippedUntilUnblocked()
	{
		Listener l = NewListener();
		Events.Subscribe<int>(EventEnum.BadgeUpdate, l.OnInt);

		Events.Block(EventEnum.BadgeUpdate, true);
		Events.Invoke<int>(EventEnum.BadgeUpdate, 1);
		Events.Block(EventEnum.BadgeUpdate, false);
		Events.Invoke<int>(EventEnum.BadgeUpdate, 2);

		Assert.Equal(new[] { "int 2" }, l.got);
	}

	[Fact]
	public void HandlersOfDestroyedObjectsAreSweptAndUnsubscribeStops()
	{
		Listener dead = NewListener();
		Listener live = NewListener();
		Events.Subscribe<int>(EventEnum.PieceUpdate, dead.OnInt);
		Events.Handler h = Events.Subscribe<int>(EventEnum.PieceUpdate, live.OnInt);

		// Destroyed before the invoke, so its handler must be skipped rather than called on a dead
		// object.
		Object.DestroyImmediate(dead.gameObject);
		Events.Invoke<int>(EventEnum.PieceUpdate, 5);
		// Removing the returned handler is why 6 never arrives.
		Events.Unsubscribe(EventEnum.PieceUpdate, h);
		Events.Invoke<int>(EventEnum.PieceUpdate, 6);

		Assert.Empty(dead.got);
		Assert.Equal(new[] { "int 5" }, live.got);
	}
}
