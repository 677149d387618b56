/*
 * Attribute taking a bool in its constructor; the value is not stored.
 */
using System;

namespace AlsaVia
{
    internal class BoolArgumentAttribute : Attribute
    {
        public BoolArgumentAttribute(bool value)
        {
        }
    }
}
