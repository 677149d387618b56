/*
 * Method-only attribute with four boolean options, each false unless set where it is applied.
 */
namespace AlsaVia
{
	using System;

	[AttributeUsage(AttributeTargets.Method)]
	class MethodStyleAttribute : Attribute
	{
		// Fields
		public bool IgnoreReturnType = false;
		public bool EventBasedStyle = false;
		public bool OldStyleOnly = false;
		public bool BothStyles = false;
	}
}
