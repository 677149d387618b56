/*
 * Attribute whose constructor takes a string and stores no field or property.
 */
using System;

namespace AlsaVia
{
	internal class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
        }
    }
}
