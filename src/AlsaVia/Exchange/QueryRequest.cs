/*
 * Extends ResponseBase with one FolderReference named Definition.
 */
namespace AlsaVia.Exchange
{
    internal class QueryRequest : ResponseBase
    {
        public FolderReference Definition;
    }
}
