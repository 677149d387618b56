/*
 * Adds an AttachmentBase array and an OptionSet to the Members list inherited from
 * GroupMemberRequest.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class GroupMemberAddRequest : GroupMemberRequest
    {
        public AttachmentBase[] Additions;
        public OptionSet Options;
    }
}
