/*
 * Declares an attribute for methods that carries four public boolean flags; the constructor sets
 * each flag to false, which matches their default values.
 */
using System;

namespace AlsaVia
{
    [AttributeUsage(AttributeTargets.Method)]
    internal class CallbackStyleAttribute : Attribute
    {
        #region Fields

        public bool IgnoreReturnType;

        public bool EventBasedStyle;

        public bool OldStyleOnly;

        public bool BothStyles;

        #endregion

        #region Methods

        public CallbackStyleAttribute()
        {
            IgnoreReturnType = false;
            EventBasedStyle = false;
            OldStyleOnly = false;
            BothStyles = false;
        }

        #endregion
    }
}
