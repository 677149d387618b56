/*
 * Defines an attribute whose constructor discards its string argument, and applies it to this
 * assembly.
 */
using System;
using System.Runtime.CompilerServices;

[assembly: Metadata.AssemblyInfoAttribute("")]


namespace Metadata {
    internal class AssemblyInfoAttribute : global::System.Attribute {
        public AssemblyInfoAttribute(string str) {
        }
    }
}
