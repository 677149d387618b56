/*
 * Defines a method-only attribute holding four boolean style flags. The constructor sets all four
 * to false, so a bare [AsyncStyle] usage sets none of them.
 */
using System;

namespace AlsaVia
{
    [AttributeUsage(AttributeTargets.Method)]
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
