/*
 * Shape name with property paths, identical in layout to ShapeBundle.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ShapeSet
    {
        public DefaultShapeNamesType ShapeName;
        public PropertyPath[] Items;
    }
}
