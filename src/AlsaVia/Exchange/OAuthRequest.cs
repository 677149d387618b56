/*
 * Extends ResponseBase with one AccessToken, which carries an audience that TokenRequest lacks.
 */
namespace AlsaVia.Exchange
{
    internal class OAuthRequest : ResponseBase
    {
        public AccessToken Token;
    }
}
