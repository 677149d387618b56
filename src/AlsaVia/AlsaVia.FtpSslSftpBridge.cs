/*
 * Provides an abstract stream base that calls a cleanup hook when it is disposed explicitly, and
 * an attribute, usable only on methods, that carries four boolean flags about asynchronous call
 * styles.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.IO;


namespace AlsaVia {
	abstract class CleanupStream : System.IO.Stream, IDisposable
	{
	  protected CleanupStream () {}
	  
        protected virtual void OnDisposing () {}


        protected override void Dispose (bool disposing) {
            // OnDisposing runs only when disposing is true, meaning an explicit Dispose rather
            // than a finalizer, and it runs before base.Dispose.
            if (disposing) {
                OnDisposing ();
            }
            base.Dispose (disposing);
        }
	}
}

namespace AlsaVia  {
	[AttributeUsage (AttributeTargets.Method)]
	class AsyncStyleAttribute : System.Attribute
	{
	  public bool IgnoreReturnType, EventBasedStyle, OldStyleOnly, BothStyles;
	  
	  public AsyncStyleAttribute ()
	  {
	    IgnoreReturnType = EventBasedStyle = OldStyleOnly = BothStyles = false;
	  }
	}
}
