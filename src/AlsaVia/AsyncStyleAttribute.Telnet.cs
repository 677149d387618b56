/*
 * Declares a method-only attribute carrying four boolean style flags, all set false by its
 * parameterless constructor.
 */
using System;

namespace AlsaVia
{
	[AttributeUsage(AttributeTargets.Method)]
	internal class AsyncStyleAttribute:Attribute
	{
		public bool IgnoreReturnType;

		public bool EventBasedStyle;

		public bool OldStyleOnly;

		public bool BothStyles;

		public AsyncStyleAttribute()
		{
			IgnoreReturnType=false;
			EventBasedStyle=false;
			OldStyleOnly=false;
			BothStyles=false;
		}
	}
}
