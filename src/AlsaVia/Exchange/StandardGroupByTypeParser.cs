/*
 * Accepts only the exact text "ConversationTopic" and returns
 * StandardGroupByType.ConversationTopic; every other value, null included, throws
 * InvalidOperationException.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class StandardGroupByTypeParser
    {
        public static StandardGroupByType ParseStandardGroupByType(string value)
        {
            string text = value;
            string key = text;
            // Both tests must pass; null fails the first and goes to the throw.
            if (key != null && key == "ConversationTopic")
            {
                return StandardGroupByType.ConversationTopic;
            }
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'StandardGroupByType'.", value));
        }
    }
}
