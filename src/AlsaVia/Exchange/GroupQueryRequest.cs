/*
 * Extends ResponseBase with paging options and an array of alias entries.
 */
namespace AlsaVia.Exchange
{
	internal class GroupQueryRequest : ResponseBase
	{
        public PagingOptions      Paging;
        public NameEntry2[] Aliases;
    }
}
