/*
 * Defines an attribute whose constructor takes a string and stores nothing.
 */
using System;

namespace AlsaVia.Info.FileTransfer
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
