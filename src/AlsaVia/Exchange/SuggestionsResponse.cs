/*
 * Pairs a ResponseBase with an array of SuggestionWeek entries.
 */
namespace AlsaVia.Exchange
{
    internal class SuggestionsResponse
    {
        public ResponseBase               Response;
        public SuggestionWeek[] Weeks;
    }
}
