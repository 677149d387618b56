/*
 * Attribute whose constructor takes a bool and stores no field or property.
 */
using System;

namespace AlsaVia
{
	internal class BoolFlagAttribute : Attribute
    {
        public BoolFlagAttribute(bool value)
        {
        }
    }
}
