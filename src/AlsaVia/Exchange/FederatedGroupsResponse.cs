/*
 * Extends ResponseBase with an array of FederatedGroup entries and a domain string.
 */
namespace AlsaVia.Exchange
{
	internal class FederatedGroupsResponse : ResponseBase
    {
        public FederatedGroup[]        Groups;
        public string Domain;
    }
}
