/*
 * Pairs a base shape value with an array of extended property paths.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class PreviewShape
    {
        public PreviewItemBaseShapeType BaseShape;
        public ExtendedPropertyPath[] Fields;
    }
}
