/*
 * ItemOperation subclass with no members of its own; Target and Payload come from the base.
 */
namespace AlsaVia.Exchange
{
    internal class CreateItemOperation : ItemOperation
    {
	}
}
