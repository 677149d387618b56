/*
 * Method-only attribute with four public boolean options, all false unless set through named
 * arguments where the attribute is applied.
 */
using System;

namespace AlsaVia
{
	/// <exclude/>
	[AttributeUsage(AttributeTargets.Method)]
	class MethodPatternAttribute : Attribute
	{
		public bool IgnoreReturnType;
		public bool EventBasedStyle;
		public bool OldStyleOnly;
		public bool BothStyles;

		public MethodPatternAttribute()
		{
			this.IgnoreReturnType = false;
			this.EventBasedStyle = false;
			this.OldStyleOnly = false;
			this.BothStyles = false;
		}
	}
}
