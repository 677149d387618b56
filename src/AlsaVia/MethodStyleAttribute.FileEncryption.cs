/*
 * Attribute for methods only, with four public boolean flags. They start false and can be set
 * through named arguments where the attribute is applied.
 */
using System;

namespace AlsaVia
{
    [AttributeUsage(AttributeTargets.Method)]
    internal class MethodStyleAttribute : System.Attribute
    {
        public bool IgnoreReturnType;
        public bool EventBasedStyle;
        public bool OldStyleOnly;
        public bool BothStyles;

        public MethodStyleAttribute()
        {
            IgnoreReturnType = false;
            EventBasedStyle = false;
            OldStyleOnly = false;
            BothStyles = false;
        }
    }
}
