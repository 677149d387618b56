/*
 * Declares marker attributes whose only state is AsyncPatternAttribute's four public flags.
 * BooleanSettingAttribute and StringValueAttribute take a constructor argument but do not keep it.
 */
using System;

namespace AlsaVia
{
    internal class BooleanSettingAttribute : Attribute
    {
        public BooleanSettingAttribute(bool value)
        {
        }
    }

    internal class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    internal class AsyncPatternAttribute : Attribute
    {
        public bool IgnoreReturnType;
        public bool EventBasedStyle;
        public bool OldStyleOnly;
        public bool BothStyles;

        public AsyncPatternAttribute()
        {
            // All four flags start false. Named arguments where the attribute is applied can set
            // any of them.
            IgnoreReturnType = false;
            EventBasedStyle = false;
            OldStyleOnly = false;
            BothStyles = false;
        }
    }
}
