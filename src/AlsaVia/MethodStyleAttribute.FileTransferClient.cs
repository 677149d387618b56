/*
 * Attribute allowed only on methods, with four public boolean fields that all start false and can
 * be set by named arguments where it is applied.
 */
using System;

namespace AlsaVia
{
    [AttributeUsage(AttributeTargets.Method)]
    internal class MethodStyleAttribute : Attribute
    {
        public MethodStyleAttribute()
        {
            IgnoreReturnType = false;
            EventBasedStyle = false;
            OldStyleOnly = false;
            BothStyles = false;
        }

        public bool IgnoreReturnType;

        public bool EventBasedStyle;

        public bool OldStyleOnly;

        public bool BothStyles;
    }
}
