/*
 * Describes one group with identity and contact strings, a ModernGroupTypeType and a public
 * switch; FederatedGroup has a similar but separate shape.
 */
namespace AlsaVia.Exchange
{
    internal class GroupInfo
    {
		public string                      Id;
		public string      DisplayName;
		public string      Email;
		public string      Alias;
        public ModernGroupTypeType GroupType;
		public bool                     IsPublic;
		public string      Description;
		public string      Owner;
		public string      Location;
		public string      Website;
		public string      Phone;
		public string      Language;
    }
}
