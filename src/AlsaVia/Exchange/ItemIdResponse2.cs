/*
 * Extends ResponseBase with a single RuleFolder; ItemIdListResponse holds an array of the same
 * type.
 */
namespace AlsaVia.Exchange
{
    internal class ItemIdResponse2 : ResponseBase
    {
        public RuleFolder ItemId;
    }
}
