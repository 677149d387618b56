using System;


namespace AlsaVia
{
	/// <summary>
	/// Attribute for attaching asynchronous method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal class MethodStyleAttribute : Attribute
	{
		/// <summary>
		/// Method does not contain a return type.
		/// </summary>
		public bool IgnoreReturnType;

		/// <summary>
		/// Async event-based style.
		/// </summary>
		public bool EventBasedStyle;

		/// <summary>
		/// Only old style is available for some components.
		/// </summary>
		public bool OldStyleOnly;

		/// <summary>
		/// Both styles are available.
		/// </summary>
		public bool BothStyles;


		/// <summary>
		/// Constructor.
		/// </summary>
		public MethodStyleAttribute()
		{
			// All style flags default to false; a caller sets them through named attribute
			// arguments.
			IgnoreReturnType = false;
			EventBasedStyle = false;
			OldStyleOnly = false;
			BothStyles = false;
		}
	}
}
