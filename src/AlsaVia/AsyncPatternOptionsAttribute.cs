/*
 * Method-level attribute holding four boolean options, all false by default; the attribute itself
 * only stores them.
 */
using System;

namespace AlsaVia
{
    [AttributeUsage(AttributeTargets.Method)]
    internal class AsyncPatternOptionsAttribute : Attribute
    {
        public bool IgnoreReturnType = false;
        public bool EventBasedStyle = false;
        public bool OldStyleOnly = false;
        public bool BothStyles = false;

        public AsyncPatternOptionsAttribute()
        {
        }
    }
}
