/*
 * Bundles an AliasEntry message, an owner, raw content bytes and a CreateActionType with two
 * switches; references start null.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class CreateActionRequest
    {
        public AliasEntry          Message;
        public EmailAddress        Owner;
        public byte[]           Content;
        public CreateActionType ActionType;
		public bool             IsSaved;
		public bool             IsSilent;
    }
}
