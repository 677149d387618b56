/*
 * Declares an attribute for methods only, with four boolean style flags that stay false unless set
 * by name where it is applied.
 */
using System;

namespace AlsaVia
{
    [AttributeUsage(AttributeTargets.Method)]
    internal class MethodStyleAttribute : Attribute
    {
        public bool IgnoreReturnType;

        public bool EventBasedStyle;

        public bool OldStyleOnly;

        public bool BothStyles;

        public MethodStyleAttribute()
        {
            this.IgnoreReturnType = false;
            this.EventBasedStyle = false;
            this.OldStyleOnly = false;
            this.BothStyles = false;
        }
    }
}
