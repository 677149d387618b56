/*
 * ResponseBase subclass with no fields of its own; its type is the only thing it adds.
 */
namespace AlsaVia.Exchange
{
	internal class CloseResponse : ResponseBase
    {
    }
}
