/*
 * Defines a method-only attribute with four public boolean flags, which can be set with named
 * arguments where the attribute is applied; the constructor starts each flag at false.
 */
using System;

namespace AlsaVia
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    internal class AsyncStyleAttribute : Attribute
    {
        public bool IgnoreReturnType;
        public bool EventBasedStyle;
        public bool OldStyleOnly;
        public bool BothStyles;

        public AsyncStyleAttribute()
        {
            this.IgnoreReturnType = false;
            this.EventBasedStyle = false;
            this.OldStyleOnly = false;
            this.BothStyles = false;
        }
    }
}
