/*
 * Token value, type and scope, as in AccessToken but without an audience.
 */
namespace AlsaVia.Exchange
{
    internal class TokenRequest
    {
		public string               Value;
        public ClientAccessTokenTypeType TokenType;
		public string               Scope;
    }
}
