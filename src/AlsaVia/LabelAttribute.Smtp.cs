/*
 * Marker attribute that is applied with a single string label.
 */
namespace AlsaVia
{
    using System;

    internal class LabelAttribute : Attribute
    {
        public LabelAttribute(string label)
        {
        }
    }
}
