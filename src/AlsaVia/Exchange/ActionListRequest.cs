/*
 * Extends ResponseBase with an array of AttachmentBase entries, which stays null until assigned.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ActionListRequest : ResponseBase
    {
        public AttachmentBase[] Actions;
    }
}
