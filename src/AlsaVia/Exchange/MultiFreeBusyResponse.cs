/*
 * Holds an array of FreeBusyResponse entries together with one SuggestionsResponse.
 */
namespace AlsaVia.Exchange
{
    internal class MultiFreeBusyResponse
    {
        public FreeBusyResponse[] Responses;
        public SuggestionsResponse Suggestions;
    }
}
