/*
 * Base expression piece carrying one text string; TypedExpressionPart extends it.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
	internal class ExpressionPart
    {
        public string Text;
    }
}
