/*
 * Extends ResponseBase with expression nodes, identifier strings, a connection status and a
 * completeness switch.
 */
namespace AlsaVia.Exchange
{
    internal class ResultSetResponse : ResponseBase
    {
        public ExpressionNode[]       Expressions;
		public string[]            Identifiers;
		public ConnectionStatusType ConnectionState;
		public bool                         IsComplete;
    }
}
