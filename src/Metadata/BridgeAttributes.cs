/*
 * Declares marker attributes whose constructors discard their arguments, so the values survive
 * only as attribute arguments in metadata; the method-only options attribute instead carries four
 * public boolean flags.
 */
using System;

#pragma warning disable CS1591
#pragma warning disable CS1574

namespace Metadata {
    internal class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) { }
    }
}



namespace AlsaVia {
    internal class ToggleAttribute : Attribute {
        public ToggleAttribute(bool value) { }
    }

    internal class LabelAttribute : Attribute {
        public LabelAttribute(string text) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    internal class MethodOptionsAttribute : Attribute {
        public bool IgnoreReturnType;

        public bool EventBasedStyle;

        public bool OldStyleOnly;

        public bool BothStyles;

        /// <summary>
        /// All four flags start false, the same as their field defaults, so a flag changes only
        /// when a named argument sets it where the attribute is applied.
        /// </summary>
        public MethodOptionsAttribute() {
            IgnoreReturnType = false;
            EventBasedStyle = false;
            OldStyleOnly = false;
            BothStyles = false;
        }
    }
}
