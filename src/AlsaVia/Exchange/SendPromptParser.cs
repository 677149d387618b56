/*
 * Converts "None", "Send" or "VotingOption" to SendPromptType with an exact, case-sensitive switch
 * and no stored state.
 */
using System;

namespace AlsaVia.Exchange
{
    // Parses strings to SendPromptType enums
    internal class SendPromptParser
    {
        public SendPromptParser() { }

        public static SendPromptType ParseSendPrompt(string value)
        {
            switch (value)
            {
                // Null and empty input do not become None; they reach the default branch and
                // throw.
                case "None":
                    return SendPromptType.None;
                case "Send":
                    return SendPromptType.Send;
                case "VotingOption":
                    return SendPromptType.VotingOption;
                default:
                    throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'SendPromptType'.", value));
            }
        }
    }
}
