/*
 * Extends ResponseBase with a MemberList; the add and remove request types build on it.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class GroupMemberRequest : ResponseBase
    {
        public MemberList Members;
    }
}
