/*
 * Marker attribute that is applied with a single boolean argument.
 */
namespace AlsaVia
{
    using System;

    internal class FlagAttribute : Attribute
    {
        public FlagAttribute(bool value)
        {
        }
    }
}
