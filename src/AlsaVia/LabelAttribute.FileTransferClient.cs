/*
 * Attribute that takes one string label; the constructor keeps no field for it.
 */
using System;

namespace AlsaVia
{
    internal class LabelAttribute : Attribute
    {
        public LabelAttribute(string label)
        {
        }
    }
}
