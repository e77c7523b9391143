/*
 * Schedules IEnumerable routines per GameObject: Add wraps each one in a Routine with an
 * enumerator stack and queues it on a numbered Channel of the object's Runner component. Unity's
 * Update and LateUpdate on the Runner call Tick, which calls Step on every channel; Step runs the
 * head of the queue until it waits and starts the next routine when one ends. A static set of
 * runners and one persistent Driver keep ticking runners whose object is inactive. Clear, Busy and
 * GetOutput only look up an existing Runner and never create one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Per-GameObject scheduler of IEnumerable routines, run by a hidden component on the object.
// Channels run side by side; the routines appended to one channel run one after another.
// A routine may yield: null/0/OnEnter/OnUpdate (next frame), CoroutineUtils.Wait (seconds),
// a nested IEnumerable/IEnumerator (runs inside it), OnExit (the state stays until a next one is
// appended or it is cleared; the code after it is its exit part), or any other object, which
// becomes the channel's output (GetOutput) and takes a frame.
public static class Coroutines
{
    /// <summary>
    /// Picks the callback that advances a routine; Step leaves a head routine of the other mode
    /// alone, so the routines queued behind it on that channel wait as well.
    /// </summary>
    public enum UpdateMode { LateUpdate, Update }
    public enum Option { canIterate = 1 }   // the first step runs at once, inside Append

    /// <summary>
    /// Value that Wait yields; Step copies its seconds into the routine's wait counter.
    /// </summary>
    internal sealed class Delay { public readonly float seconds; public Delay(float s) { seconds = s; } }

    /// <summary>
    /// One queued routine; the top of the stack is the innermost running enumerator, wait holds the
    /// seconds still to pass, exiting marks a stop at OnExit and dead marks a routine that was
    /// removed, even while it runs.
    /// </summary>
    sealed class Routine
    {
        public string name;
        public UpdateMode mode;
        public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        public float wait;
        public bool exiting, dead;
    }

    /// <summary>
    /// A queue in which only the head routine runs, plus the last value yielded as output.
    /// </summary>
    sealed class Channel
    {
        public int id;
        public object output;
        public readonly List<Routine> queue = new List<Routine>();
    }

    sealed class Runner : MonoBehaviour
    {
        /// <summary>
        /// Channels in order of first use; Tick steps them in this order.
        /// </summary>
        readonly List<Channel> mChannels = new List<Channel>();

        /// <summary>
        /// Linear search by id; with create, an unknown id gets a new channel appended.
        /// </summary>
        public Channel Get(int id, bool create)
        {
            foreach (Channel c in mChannels)
                if (c.id == id)
                    return c;
            if (!create)
                return null;
            Channel n = new Channel();
            n.id = id;
            mChannels.Add(n);
            return n;
        }

        /// <summary>
        /// True while any channel holds a routine, including one parked at OnExit.
        /// </summary>
        public bool busy
        {
            get
            {
                foreach (Channel c in mChannels)
                    if (c.queue.Count > 0)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Each queue is emptied from a copy, so exit parts run by Finish can append fresh routines
        /// to it; marking each routine dead lets a Step that is inside that routine's MoveNext drop
        /// it afterwards.
        /// </summary>
        public void Clear(bool runExit)
        {
            foreach (Channel c in mChannels)
            {
                List<Routine> routines = new List<Routine>(c.queue);
                c.queue.Clear();
                c.output = null;
                foreach (Routine r in routines)
                {
                    r.dead = true;
                    if (runExit && r.exiting)
                        Finish(r);
                }
            }
        }

        /// <summary>
        /// Unity calls these only while the component is active and enabled; the Driver ticks it
        /// otherwise.
        /// </summary>
        void Update() { Tick(UpdateMode.Update); }
        void LateUpdate() { Tick(UpdateMode.LateUpdate); }

        /// <summary>
        /// The count is read on every pass, so a channel that a routine opens during this tick is
        /// stepped too; a false from Step means the runner was destroyed, and the loop stops.
        /// </summary>
        public void Tick(UpdateMode mode)
        {
            for (int i = 0; i < mChannels.Count; ++i)
            {
                if (!Step(mChannels[i], mode, Time.deltaTime))
                    return;
            }
        }

        // Runs the channel until its routine waits; false when this runner was destroyed meanwhile.
        public bool Step(Channel c, UpdateMode mode, float dt)
        {
            // Loops so that a finished routine hands over to the next queued one, and a finished
            // nested routine to its parent, within the same call.
            while (c.queue.Count > 0)
            {
                Routine r = c.queue[0];
                if (r.mode != mode)
                    return true;
                // Counts the wait down by frame time: Wait(0.5) with 0.2 s frames leaves 0.3, then
                // 0.1, then -0.1, so the routine resumes on the third frame.
                if (r.wait > 0f)
                {
                    r.wait -= dt;
                    if (r.wait > 0f)
                        return true;
                }
                // Frame time is charged once; a routine that starts later in this same call does
                // not spend it again.
                dt = 0f;
                // A routine parked at OnExit resumes into its exit part only once another routine
                // is queued behind it.
                if (r.exiting)
                {
                    if (c.queue.Count < 2)
                        return true;
                    r.exiting = false;
                }

                IEnumerator e = r.stack.Peek();
                bool more = false;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    // A routine that throws is logged and its stack emptied, so the code below
                    // removes it as finished.
                    Debug.LogError("Coroutine '" + r.name + "' on " + name + " failed");
                    Debug.LogException(ex);
                    r.stack.Clear();
                }
                // Unity's null check: the routine may have destroyed this object, and the caller
                // must stop using it.
                if (this == null)
                    return false;
                // Cleared while it ran: Clear has already taken it off the queue, so the loop
                // moves on to whatever is queued now.
                if (r.dead)
                    continue;
                // An ended enumerator pops back to its parent; an empty stack ends the routine and
                // takes it off the queue.
                if (!more)
                {
                    if (r.stack.Count > 0)
                        r.stack.Pop();
                    if (r.stack.Count == 0)
                    {
                        r.dead = true;
                        c.queue.Remove(r);
                    }
                    continue;
                }

                object y = e.Current;
                // Any int, not just 0, waits one frame.
                if (y == null || y is int || y == CoroutineUtils.OnEnter || y == CoroutineUtils.OnUpdate)
                    return true;
                // The loop returns to the exiting check above, which parks the routine while
                // nothing is queued behind it.
                if (y == CoroutineUtils.OnExit)
                {
                    r.exiting = true;
                    continue;
                }
                Delay d = y as Delay;
                if (d != null)
                {
                    r.wait = d.seconds;
                    return true;
                }
                // Strings are enumerable, so without this test a yielded string would run as a
                // nested routine instead of becoming output.
                if (!(y is UnityEngine.Object) && !(y is string))
                {
                    IEnumerable nested = y as IEnumerable;
                    IEnumerator inner = nested != null ? nested.GetEnumerator() : y as IEnumerator;
                    if (inner != null)
                    {
                        r.stack.Push(inner);
                        // Output is cleared on entering a nested routine, so readers don't see a
                        // value from before it.
                        c.output = null;
                        continue;
                    }
                }
                // Any other value becomes the channel's output and pauses the routine for a frame;
                // for example, yielding "done" makes GetOutput<string> return "done".
                c.output = y;
                return true;
            }
            return true;
        }

        // The exit part of a routine cleared while waiting at OnExit runs at once, to its end.
        static void Finish(Routine r)
        {
            // Ended enumerators pop and yielded IEnumerables are pushed and run; waits and other
            // yields pause nothing here, and an exception is logged and ends the exit part.
            try
            {
                while (r.stack.Count > 0)
                {
                    IEnumerator e = r.stack.Peek();
                    if (!e.MoveNext())
                    {
                        r.stack.Pop();
                        continue;
                    }
                    object y = e.Current;
                    IEnumerable nested = y as IEnumerable;
                    if (nested != null && !(y is string) && !(y is UnityEngine.Object))
                        r.stack.Push(nested.GetEnumerator());
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }

    // Routines of an inactive object run on too (GuidePanel hides itself, then appends the step that shows it).
    sealed class Driver : MonoBehaviour
    {
        void Update() { Tick(UpdateMode.Update); }
        void LateUpdate() { Tick(UpdateMode.LateUpdate); }
        /// <summary>
        /// Purges destroyed runners, then steps only those that are not active and enabled, since
        /// the others tick themselves; it loops over a copy because a routine may register new
        /// runners. The one Driver calls this from both callbacks.
        /// </summary>
        static void Tick(UpdateMode mode)
        {
            mRunners.RemoveWhere(r => r == null);
            foreach (Runner r in new List<Runner>(mRunners))
                if (r != null && !r.isActiveAndEnabled)
                    r.Tick(mode);
        }
    }

    /// <summary>
    /// Every runner that was ever given a routine; destroyed ones compare equal to null and are
    /// purged by the Driver.
    /// </summary>
    static readonly HashSet<Runner> mRunners = new HashSet<Runner>();
    /// <summary>
    /// One driver object, kept across scene loads, created when a runner is registered and none
    /// exists.
    /// </summary>
    static Driver mDriver;

    /// <summary>
    /// Returns null for a null object; with create, adds a Runner if it is missing and registers
    /// it, creating the Driver when none exists.
    /// </summary>
    static Runner Find(GameObject go, bool create)
    {
        if (go == null)
            return null;
        Runner r = go.GetComponent<Runner>();
        if (r == null && create)
            r = go.AddComponent<Runner>();
        if (create && mRunners.Add(r) && mDriver == null)
        {
            GameObject d = new GameObject("Coroutines");
            UnityEngine.Object.DontDestroyOnLoad(d);
            mDriver = d.AddComponent<Driver>();
        }
        return r;
    }

    /// <summary>
    /// The routine is only wrapped here; its body first runs on a later tick, or at once when now
    /// is set and the routine sits at the channel head, because a routine queued behind another
    /// must wait its turn. A null routine is ignored, though the Runner is still created.
    /// </summary>
    static void Add(GameObject go, IEnumerable routine, string name, int channel, UpdateMode mode, bool now)
    {
        Runner runner = Find(go, true);
        if (runner == null || routine == null)
            return;
        Routine r = new Routine();
        r.name = name;
        r.mode = mode;
        r.stack.Push(routine.GetEnumerator());
        Channel c = runner.Get(channel, true);
        c.queue.Add(r);
        // A queue going from empty to one starts a fresh run, so stale output is dropped.
        if (c.queue.Count == 1)
            c.output = null;
        if (now && c.queue[0] == r)
            runner.Step(c, mode, 0f);
    }

    /// <summary>
    /// Default form: the given channel, advanced in LateUpdate.
    /// </summary>
    public static void Append(this GameObject go, IEnumerable routine, string name = null, int channel = 0)
    {
        Add(go, routine, name, channel, UpdateMode.LateUpdate, false);
    }

    /// <summary>
    /// Channel 0 with a chosen update mode.
    /// </summary>
    public static void Append(this GameObject go, IEnumerable routine, string name, UpdateMode mode)
    {
        Add(go, routine, name, 0, mode, false);
    }

    public static void Append(this GameObject go, IEnumerable routine, string name, Option option)
    {
        Add(go, routine, name, 0, UpdateMode.LateUpdate, (option & Option.canIterate) != 0);
    }

    // Stops every routine of the object; with runExit, a state waiting at OnExit runs its exit part first.
    public static void Clear(this GameObject go, bool runExit = true)
    {
        // An object that never had a routine has no Runner and is left as it is.
        Runner r = Find(go, false);
        if (r != null)
            r.Clear(runExit);
    }

    /// <summary>
    /// False for an object that never had a routine.
    /// </summary>
    public static bool Busy(GameObject go)
    {
        Runner r = Find(go, false);
        return r != null && r.busy;
    }

    /// <summary>
    /// Returns default(T) when there is no runner or channel, or when the output is not a T.
    /// </summary>
    public static T GetOutput<T>(GameObject go, int channel = 0)
    {
        Runner r = Find(go, false);
        Channel c = r != null ? r.Get(channel, false) : null;
        return c != null && c.output is T ? (T)c.output : default(T);
    }
}

/// <summary>
/// Markers compared by reference in Step; only these instances count.
/// </summary>
public static class CoroutineUtils
{
    public static readonly object OnEnter = new object();
    public static readonly object OnUpdate = new object();
    public static readonly object OnExit = new object();

    public static object Wait(float seconds)
    {
        return new Coroutines.Delay(seconds);
    }

    // waits, unless told to jump past the wait (then only to the next frame)
    public static object WaitOrJump(float seconds, bool jump)
    {
        return jump ? null : Wait(seconds);
    }
}
