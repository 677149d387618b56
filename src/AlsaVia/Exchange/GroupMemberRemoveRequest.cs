/*
 * Adds only an OptionSet to the Members list inherited from GroupMemberRequest.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class GroupMemberRemoveRequest : GroupMemberRequest
    {
        public OptionSet Options;
    }
}
