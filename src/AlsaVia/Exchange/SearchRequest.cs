/*
 * Extends ResponseBase with one ExpressionNode, matching FilterRequest.
 */
namespace AlsaVia.Exchange
{
    internal class SearchRequest : ResponseBase
    {
        public ExpressionNode Expression;
    }
}
