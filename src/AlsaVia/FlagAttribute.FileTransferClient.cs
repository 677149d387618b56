/*
 * Attribute that takes one boolean argument; the constructor keeps no field for it.
 */
using System;

namespace AlsaVia
{
    internal class FlagAttribute : Attribute
    {
        public FlagAttribute(bool value)
        {
        }
    }
}
