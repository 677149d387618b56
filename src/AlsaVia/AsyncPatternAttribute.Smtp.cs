/*
 * Marks methods with four boolean flags describing their asynchronous calling style; the
 * constructor sets every flag to false, which is already the field default.
 */
using System;

namespace AlsaVia
{
	// Added as information only - doesn't change behavior.
	[AttributeUsage (AttributeTargets.Method)]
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
		} // AsyncPatternAttribute
	} // AsyncPatternAttribute
}
