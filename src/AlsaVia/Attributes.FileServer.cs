/*
 * Declares marker attributes whose constructors ignore their arguments, a Stream base that calls
 * an overridable hook when disposed, and a method attribute carrying four boolean flags that all
 * start false.
 */
using System;
using System.IO;

namespace AlsaVia
{
	#pragma warning disable 1591

	internal class FlagAttribute : Attribute
	{
	    public FlagAttribute(bool first)
	    {
	    }
	}

	internal class LabelAttribute : Attribute
	{
		public LabelAttribute(string category)
		{
		}
	}

	/// <summary>
	/// Base class for a stream that runs a hook when disposed.
	/// </summary>
	internal abstract class HookedStream : Stream
	{
	    protected HookedStream() { }

	    protected override void Dispose(bool disposing)
	    {
		// The hook runs only on explicit disposal, not from a finalizer, and before the base
		// stream releases its state.
		if (disposing)
		{
		    OnDispose();
		}
		base.Dispose(disposing);
	    }

	    protected virtual void OnDispose()
	    {
	    }
	}

	[AttributeUsage(AttributeTargets.Method)]
	internal class AsyncPatternAttribute : Attribute
	{
		public bool IgnoreReturnType;
		public bool EventBasedStyle;
		public bool OldStyleOnly;
		public bool BothStyles;

		public AsyncPatternAttribute()
		{
			IgnoreReturnType = false;
			EventBasedStyle = false;
			OldStyleOnly = false;
			BothStyles = false;
		}
	}

	#pragma warning restore 1591
} // AlsaVia
