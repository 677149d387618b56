/*
 * Pairs an ItemIdentity source with an array of GroupingBase entries of any subclass.
 */
namespace AlsaVia.Exchange
{
	internal class GroupingSpec
    {
        public ItemIdentity                 Source;
        public GroupingBase[] Groupings;
    }
}
