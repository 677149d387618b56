/*
 * Attribute whose constructor accepts a string but stores nothing.
 */
using System;

namespace AssemblyMetadata
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        { return; }
    }
}
