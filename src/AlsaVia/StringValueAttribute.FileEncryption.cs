/*
 * Attribute that takes a string argument but keeps nothing from it.
 */
using System;

namespace AlsaVia
{
    internal class StringValueAttribute : System.Attribute
    {
        public StringValueAttribute(string value)
        {
        }
    }
}
