/*
 * Marks methods with four boolean flags, all false unless set where applied.
 */
using System;

namespace AlsaVia
{
	[AttributeUsage(AttributeTargets.Method)]
	class CallingStyleAttribute : Attribute
	{
		public bool IgnoreReturnType = false;
		public bool EventBasedStyle = false;
		public bool OldStyleOnly = false;
		public bool BothStyles = false;
	}
}
