/*
 * Method-only attribute carrying four style flags, each false unless set as a named argument.
 */
using System;

namespace AlsaVia
{
	[AttributeUsage(AttributeTargets.Method)]
	class PropertyStyleAttribute : Attribute
	{
		public bool IgnoreReturnType;

		public bool EventBasedStyle;

		public bool OldStyleOnly;

		public bool BothStyles;

		/// <summary>
		/// Each flag is cleared explicitly, which matches the fields' default values.
		/// </summary>
		public PropertyStyleAttribute()
		{
			this.IgnoreReturnType = false;
			this.EventBasedStyle = false;
			this.OldStyleOnly = false;
			this.BothStyles = false;
		}
	}
}
