/*
 * Holds a token string with its type, scope and audience; OAuthRequest.Token carries one.
 */
namespace AlsaVia.Exchange
{
    internal class AccessToken
    {
		public string                         Value;
        public ClientAccessTokenTypeType TokenType;
		public string                         Scope;
		public string                         Audience;
    }
}
