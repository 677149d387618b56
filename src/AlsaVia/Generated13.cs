/*
 * Two attributes whose constructors take a bool or a string and ignore it, so the applied value is
 * not stored in any field.
 */
namespace AlsaVia
{
    using System;

    internal class BoolValueAttribute : Attribute
    {
        public BoolValueAttribute(bool value)
        {
        }
    }

    internal class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
        }
    }
}
