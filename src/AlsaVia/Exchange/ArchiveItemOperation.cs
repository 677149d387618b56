/*
 * Adds nothing to ItemOperation, so only its type sets it apart from the copy, move and other
 * sibling operations.
 */
namespace AlsaVia.Exchange
{
    internal class ArchiveItemOperation : ItemOperation
    {
    }
}
