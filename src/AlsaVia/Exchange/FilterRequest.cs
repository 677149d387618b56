/*
 * Extends ResponseBase with one ExpressionNode; SearchRequest has the same shape.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class FilterRequest : ResponseBase
    {
        public ExpressionNode Expression;
    }
}
