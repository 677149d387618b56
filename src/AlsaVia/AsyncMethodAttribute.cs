/*
 * Method-only attribute with four public boolean fields, all false by default, set as named
 * arguments.
 */
using System;

namespace AlsaVia
{
    /// <summary>
    /// 异步调用控制
    /// </summary>
	[AttributeUsage(AttributeTargets.Method)]
    internal class AsyncMethodAttribute : Attribute
    {
        /// <summary>
        /// Public fields rather than properties.
        /// </summary>
        public bool IgnoreReturnType = false;
        public bool EventBasedStyle = false;
        public bool OldStyleOnly = false;
        public bool BothStyles = false;
        public AsyncMethodAttribute()
        {
        }
    }
}
