/*
 * Attribute taking a string in its constructor; the value is not stored.
 */
using System;

namespace AlsaVia
{
    internal class StringArgumentAttribute : Attribute
    {
        public StringArgumentAttribute(string value)
        {
        }
    }
}
