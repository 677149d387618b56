/*
 * Attribute for methods only, with four public boolean flags that are set through named arguments
 * where it is applied.
 */
namespace AlsaVia
{
    using System;

    [AttributeUsage(AttributeTargets.Method)]
    internal class MethodStyleAttribute : Attribute
    {
        public bool IgnoreReturnType;
        public bool EventBasedStyle;
        public bool OldStyleOnly;
        public bool BothStyles;

        /// <summary>
        /// Sets each flag to false, the same as the field defaults, so a flag is true only when it
        /// is named at the point of use.
        /// </summary>
        public MethodStyleAttribute()
        {
            this.IgnoreReturnType = false;
            this.EventBasedStyle = false;
            this.OldStyleOnly = false;
            this.BothStyles = false;
        }
    }
}
