using System;

namespace AlsaVia
{
    /// <summary>
    /// Allows a class to instruct a code generator regarding code generation support.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal class AsyncPatternAttribute : Attribute
    {
        /// <summary>
        /// Indicates whether to bypass the return type discovery.
        /// </summary>
        public bool IgnoreReturnType;

        /// <summary>
        /// Indicates whether the member supports the event-based
        /// asynchronous programming model.
        /// </summary>
        public bool EventBasedStyle;

        /// <summary>
        /// Indicates whether the member supports the legacy 'BeginXXX, EndXXX'
        /// async programming model (but not the new event-based async
        /// programming model).
        /// </summary>
        public bool OldStyleOnly;

        /// <summary>
        /// Indicates whether the member supports the new event-based
        /// async programming model and the legacy 'BeginXXX, EndXXX'
        /// async programming model.
        /// </summary>
        public bool BothStyles;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncPatternAttribute"/> class.
        /// </summary>
        public AsyncPatternAttribute()
        {
            // All flags start off, so named arguments on the attribute only set the options they
            // list.
            IgnoreReturnType = false;
            EventBasedStyle = false;
            OldStyleOnly = false;
            BothStyles = false;
        }
    }
}
