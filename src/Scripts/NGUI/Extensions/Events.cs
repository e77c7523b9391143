/*
 * A static publish/subscribe registry keyed by EventEnum. For each event it keeps a list of
 * handlers, and each handler wraps a delegate taking zero to three typed parameters. Subscribe
 * adds a handler and returns it, so the caller can later pass it to Unsubscribe. Invoke first
 * sweeps out handlers whose delegate target is gone, then stores the arguments in each remaining
 * handler and calls it. Block sets a flag on every handler of one event, and Invoke checks that
 * flag before calling.
 */
using UnityEngine;
using System.Collections.Generic;

public class Events : MonoBehaviour
{
	
	// 하나의 이벤트에 하나의 템플릿 메소드 허용
	public abstract class Handler
	{
		/// <summary>
		/// When this is true, the Invoke of every subclass skips the call. Events.Block sets it for
		/// all handlers of one event.
		/// </summary>
		protected bool mBlocked = false;
		
		public bool blocked
		{
			get { return mBlocked; }
			set { mBlocked = value; }
		}
		
		// Invoke 할때 템플릿 메소드로 이벤트 정보 해석해서 차단하냐 마냐 확인
		public abstract void Invoke();
		/// <summary>
		/// False means the handler should be dropped; Sweep removes such handlers before each
		/// dispatch.
		/// </summary>
		public abstract bool valid { get; }
		
		/// <summary>
		/// These do nothing in the base class. Each subclass overrides only the positions it has,
		/// so arguments beyond its arity are ignored.
		/// </summary>
		public virtual void SetParam1<T>( T param ) { }
		public virtual void SetParam2<T>( T param ) { }
		public virtual void SetParam3<T>( T param ) { }
	}
	
	public class HandlerImpl0 : Handler
	{
		public delegate void Method();
		public Method method;
		
		public override bool valid
		{
			// When the target is a destroyed Unity object, its Equals override reports it equal to
			// null, so handlers bound to destroyed components become invalid.
			get { return ( method != null && method.Target.Equals( null ) == false ); }
		}
		
		public override void Invoke()
		{
			if( method != null && mBlocked == false )
				method();
		}
	}
		
	public class HandlerImpl1<T> : Handler
	{
		public delegate void Method( T param );
		public Method method;
		/// <summary>
		/// The argument is held as object. Null means nothing was stored, and Invoke then skips the
		/// call.
		/// </summary>
		private object mParam = null;
		
		public override bool valid
		{
			get { return ( method != null && method.Target.Equals( null ) == false ); }
		}
		
		public override void Invoke()
		{
			// A null argument, including a null reference passed to Events.Invoke, suppresses the
			// call.
			if( method != null && mBlocked == false && mParam != null )
				method( (T)mParam );
		}		
		public override void SetParam1<P1>(P1 param)
		{
			// The argument is stored only when its static type matches T exactly. For example,
			// Invoke<object> on a HandlerImpl1<string> stores nothing.
			if( typeof( P1 ) == typeof( T ) )
				mParam = param;
		}
	}

	public class HandlerImpl2<T1,T2> : Handler
	{
		public delegate void Method( T1 param1, T2 param2 );
		public Method method;
		private object mParam1 = null;
		private object mParam2 = null;
		
		public override bool valid
		{
			get { return ( method != null && method.Target.Equals( null ) == false ); }
		}
		
		public override void Invoke()
		{
			// All arguments must have been stored and be non-null; otherwise the call is skipped.
			if( mBlocked == false && method != null && mParam1 != null && mParam2 != null )
				method( (T1)mParam1, (T2)mParam2 );				
		}		
		public override void SetParam1<P1>(P1 param)
		{
			if( typeof( P1 ) == typeof( T1 ) )
				mParam1 = param;
		}
		public override void SetParam2<P2>(P2 param)
		{
			if( typeof( P2 ) == typeof( T2 ) )
				mParam2 = param;
		}
	}
		
	public class HandlerImpl3<T1,T2,T3> : Handler
	{
		public delegate void Method( T1 param1, T2 param2, T3 param3 );
		public Method method;
		private object mParam1 = null;
		private object mParam2 = null;
		private object mParam3 = null;

		public override bool valid
		{
			get { return ( method != null && method.Target.Equals( null ) == false ); }
		}
		
		public override void Invoke()
		{
			if( mBlocked == false && method != null && mParam1 != null && mParam2 != null && mParam3 != null )
				method( (T1)mParam1, (T2)mParam2, (T3)mParam3 );				
		}		
		
	    public override void SetParam1<P1>(P1 param)
		{
			if( typeof( P1 ) == typeof( T1 ) )
				mParam1 = param;
		}
		public override void SetParam2<P2>(P2 param)
		{
			if( typeof( P2 ) == typeof( T2 ) )
				mParam2 = param;
		}
		public override void SetParam3<P3>(P3 param)
		{
			if( typeof( P3 ) == typeof( T3 ) )
				mParam3 = param;
		}
	}

	/// <summary>
	/// Maps each event to its handler list. A list is created on the first Subscribe and is never
	/// removed. Subscribing the same delegate twice creates two separate handlers.
	/// </summary>
	protected static Dictionary< EventEnum, List<Handler> > mHandlers = new Dictionary<EventEnum, List<Handler>>();
	/// <summary>
	/// Keep the returned handler for Unsubscribe, because removal works by handler reference, not
	/// by delegate.
	/// </summary>
	public static Handler Subscribe( EventEnum type, HandlerImpl0.Method method )
	{
		List<Handler> handlers = null;
		
		if( mHandlers.TryGetValue( type, out handlers ) == false )
		{
			handlers = new List<Handler>();
			mHandlers.Add( type, handlers );
		}
		
		HandlerImpl0 handler = new HandlerImpl0();
		handler.method = method;
		
		handlers.Add( handler );
		
		return handler;
	}
	
	/// <summary>
	/// Removes the first occurrence of this handler. An unknown event or handler is ignored.
	/// </summary>
	public static void Unsubscribe( EventEnum type, Handler handler )
	{
		List<Handler> handlers = null;
		
		if( mHandlers.TryGetValue( type, out handlers ) )
		{
			handlers.Remove( handler );
		}
	}
	
	/// <summary>
	/// Works like the parameterless overload, but the handler receives one argument. It only fires
	/// for Invoke calls whose T is exactly this T.
	/// </summary>
	public static Handler Subscribe<T>( EventEnum type, HandlerImpl1<T>.Method method )
	{
		List<Handler> handlers = null;
		
		if( mHandlers.TryGetValue( type, out handlers ) == false )
		{
			handlers = new List<Handler>();
			mHandlers.Add( type, handlers );
		}
		
		HandlerImpl1<T> handler = new HandlerImpl1<T>();
		handler.method = method;
				
		handlers.Add( handler );
				
		return handler;
	}
	
	public static Handler Subscribe<T1,T2>( EventEnum type, HandlerImpl2<T1,T2>.Method method )
	{
		List<Handler> handlers = null;
		
		if( mHandlers.TryGetValue( type, out handlers ) == false )
		{
			handlers = new List<Handler>();
			mHandlers.Add( type, handlers );
		}
		
		HandlerImpl2<T1,T2> handler = new HandlerImpl2<T1,T2>();
		handler.method = method;
		
		handlers.Add( handler );
				
		return handler;
	}
	
	public static Handler Subscribe<T1,T2,T3>( EventEnum type, HandlerImpl3<T1,T2,T3>.Method method )
	{
		List<Handler> handlers = null;
		
		if( mHandlers.TryGetValue( type, out handlers ) == false )
		{
			handlers = new List<Handler>();
			mHandlers.Add( type, handlers );
		}
		
		HandlerImpl3<T1,T2,T3> handler = new HandlerImpl3<T1,T2,T3>();
		handler.method = method;
		
		handlers.Add( handler );
				
		return handler;
	}
	
	/// <summary>
	/// Invalid handlers are collected first and removed afterwards, because removing items from a
	/// list inside its own foreach would throw.
	/// </summary>
	private static void Sweep( List<Handler> targets )
	{
		List<Handler> removeTargets = new List<Handler>();
				
		foreach( Handler h in targets )
		{
		    if( h.valid == false )
				removeTargets.Add( h );
		}
		
		foreach( Handler h in removeTargets )
		{
		    targets.Remove( h );		
		}	
	}
	
	public static void Invoke( EventEnum type )
	{
		List<Handler> handlers = null;
		
		if( mHandlers.TryGetValue( type, out handlers ) )
		{
			Sweep(handlers);
			// If a handler subscribes or unsubscribes for this same event during the loop, the
			// list changes while it is being enumerated, and foreach throws.
			foreach( Handler h in handlers )
			{
				h.Invoke();
			}
		}
	}
	
	public static void Invoke<T>( EventEnum type, T param )
	{
		List<Handler> handlers = null;
		
		if( mHandlers.TryGetValue( type, out handlers ) )
		{
			Sweep(handlers);
			foreach( Handler h in handlers )
			{
				// Every handler receives the argument. Handlers with a different arity or a
				// mismatched type ignore it, through the base no-op or the exact-type check.
				h.SetParam1<T>( param );
				h.Invoke();
			}
		}
	}
	
	public static void Invoke<T1,T2>( EventEnum type, T1 param1, T2 param2 )
	{
		List<Handler> handlers = null;
		
		if( mHandlers.TryGetValue( type, out handlers ) )
		{
			Sweep(handlers);
			foreach( Handler h in handlers )
			{
				h.SetParam1<T1>( param1 );
				h.SetParam2<T2>( param2 );
				h.Invoke();
			}
		}
	}
	
	public static void Invoke<T1,T2,T3>( EventEnum type, T1 param1, T2 param2, T3 param3 )
	{
		List<Handler> handlers = null;
		
		if( mHandlers.TryGetValue( type, out handlers ) )
		{
			Sweep(handlers);
			foreach( Handler h in handlers )
			{
				h.SetParam1<T1>( param1 );
				h.SetParam2<T2>( param2 );
				h.SetParam3<T3>( param3 );
				h.Invoke();
			}
		}
	}

	/// <summary>
	/// Affects only handlers that are already subscribed; handlers added later start unblocked.
	/// </summary>
	public static void Block( EventEnum type, bool status )
	{
		List<Handler> handlers = null;
		
		if( mHandlers.TryGetValue( type, out handlers ) )
		{
			foreach( Handler h in handlers )
			{
				h.blocked = status;
			}
		}
	}
}
