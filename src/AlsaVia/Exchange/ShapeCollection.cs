/*
 * Same two fields as ShapeBundle and ShapeSet, but a separate type.
 */
namespace AlsaVia.Exchange
{
    internal class ShapeCollection
    {
        public DefaultShapeNamesType ShapeName;
        public PropertyPath[] Items;
    }
}
