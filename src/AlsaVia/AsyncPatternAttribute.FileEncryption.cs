/*
 * Marks methods with four boolean flags, all false unless set by named arguments where the
 * attribute is applied.
 */
using System;

namespace AlsaVia
{

	[AttributeUsage(AttributeTargets.Method)]
	class AsyncPatternAttribute : Attribute
	{
		public bool IgnoreReturnType;

		public bool EventBasedStyle;

		public bool OldStyleOnly;

		public bool BothStyles;

		public AsyncPatternAttribute()
		{
			this.IgnoreReturnType = false;
			this.EventBasedStyle = false;
			this.OldStyleOnly = false;
			this.BothStyles = false;
		}
	}
}
