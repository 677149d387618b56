/*
 * Declares internal attribute types for marking code, and an abstract Stream base that lets
 * subclasses run a hook during disposal.
 */
using System;
using System.IO;

namespace AlsaVia
{

    internal class BoolValueAttribute: Attribute
    {
        public BoolValueAttribute(bool ignoreTypeSymbol)
        {
        }
    }

    internal class StringValueAttribute: Attribute
    {
        public StringValueAttribute(string pointerTypeSymbol)
        {
        }
    }

    internal abstract class HookedDisposeStream : Stream, IDisposable
    {
        protected HookedDisposeStream()
        {
        }

        protected virtual void OnDisposing()
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The hook runs only for an explicit Dispose (disposing true), not for a finalizer
            // call, and it runs before base.Dispose.
            if (disposing) OnDisposing();
            base.Dispose(disposing);
        }

    }

    /// <summary>
    /// Applies only to methods. All four flags start false and are set through named arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal class MethodStyleAttribute: Attribute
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
