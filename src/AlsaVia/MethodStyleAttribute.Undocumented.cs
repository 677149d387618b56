/*
 * Method-only attribute with four public boolean flags, all false after construction and settable
 * through named arguments.
 */
namespace AlsaVia
{
	[System.AttributeUsage(System.AttributeTargets.Method)]
	internal class MethodStyleAttribute : System.Attribute
	{
		public bool IgnoreReturnType;

		public bool EventBasedStyle;

		public bool OldStyleOnly;

		public bool BothStyles;

		public MethodStyleAttribute() : base()
		{
			this.IgnoreReturnType = false;
			this.EventBasedStyle = false;
			this.OldStyleOnly = false;
			this.BothStyles = false;
		}
	}
}
