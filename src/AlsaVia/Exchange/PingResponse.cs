/*
 * ResponseBase subclass with no members of its own.
 */
namespace AlsaVia.Exchange
{
    internal class PingResponse : ResponseBase
    {
    }
}
