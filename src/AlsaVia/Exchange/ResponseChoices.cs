/*
 * Parallel arrays of responses and their kinds; no code here checks that the two lengths match.
 */
namespace AlsaVia.Exchange
{
	internal class ResponseChoices
	{
		public ResponseBase[]     Responses;
        public ItemsChoiceType4[] ResponseKinds;
    }
}
