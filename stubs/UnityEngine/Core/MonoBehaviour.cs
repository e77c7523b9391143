// Stand-in for UnityEngine.MonoBehaviour, coroutines, Invoke and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enableCalled, started;

		internal override void EnabledChanged()
		{
			if (!awoken || destroyed || go == null || !go.activeInHierarchy) return;
			if (mEnabled && !enableCalled) EngineLoop.CallEnable(this);
			else if (!mEnabled && enableCalled) EngineLoop.CallDisable(this);
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator r = EngineLoop.CallNamed(this, methodName, value, true) as IEnumerator;
			return r != null ? EngineLoop.StartCoroutine(this, r, methodName) : null;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.root == routine); }
		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.method == methodName); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { EngineLoop.invokes.ForEach(i => { if (i.owner == this) i.done = true; }); }
		public void CancelInvoke(string methodName) { EngineLoop.invokes.ForEach(i => { if (i.owner == this && i.method == methodName) i.done = true; }); }
		public bool IsInvoking() { return EngineLoop.invokes.Exists(i => !i.done && i.owner == this); }
		public bool IsInvoking(string methodName) { return EngineLoop.invokes.Exists(i => !i.done && i.owner == this && i.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	/// <summary>
	/// Unity's WaitForSecondsRealtime is a CustomYieldInstruction that can be driven like an
	/// enumerator; here it is a plain YieldInstruction that only holds the seconds.
	/// </summary>
	public sealed class WaitForSecondsRealtime : YieldInstruction { internal readonly float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool allow = true;
		/// <summary>
		/// The base isDone is fixed at true and progress at 1, where a Unity AsyncOperation reports
		/// the state of its real operation; only the scene operations override them.
		/// </summary>
		public virtual bool isDone { get { return true; } }
		public virtual float progress { get { return isDone ? 1f : 0f; } }
		public int priority { get; set; }
		public virtual bool allowSceneActivation { get { return allow; } set { allow = value; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done, waitedAtEnd;
		internal Coroutine(MonoBehaviour owner, IEnumerator root, string method) { this.owner = owner; this.root = root; this.method = method; stack.Push(root); }
	}
}
