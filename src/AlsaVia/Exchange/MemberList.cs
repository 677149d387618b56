/*
 * Wraps an array of ItemBase entries; GroupMemberRequest and ResultGroup hold one.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class MemberList
    {
        public ItemBase[] Entries;
    }
}
