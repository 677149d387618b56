/*
 * Converts "Shallow" or "Deep" into SearchFolderTraversalType by ordinal comparison; anything
 * else, null included, throws InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class SearchFolderTraversalTypeParser
    {
        public static SearchFolderTraversalType ParseSearchFolderTraversalType(string value)
        {
            string text;
            if ((text = value) != null)
            {
                if (text == "Shallow")
                {
                    return SearchFolderTraversalType.Shallow;
                }
                if (text == "Deep")
                {
                    return SearchFolderTraversalType.Deep;
                }
            }
            // Other traversal words, or "deep" in lower case, land here.
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SearchFolderTraversalType'.", value));
        }
    }
}
