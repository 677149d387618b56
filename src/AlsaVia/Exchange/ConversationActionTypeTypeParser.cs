/*
 * Maps nine exact action names, such as "AlwaysMove", "Copy" or "SetReadState", onto
 * ConversationActionTypeType through a string switch. Matching is ordinal and case-sensitive. The
 * error path throws InvalidOperationException, naming the enum and the rejected input.
 */
using System;

namespace AlsaVia.Exchange
{
    internal class ConversationActionTypeTypeParser
    {
        public static ConversationActionTypeType ParseConversationActionTypeType(string value)
        {
            string text = value;
            string key = text;
            // Null bypasses the switch; a non-null value that matches no label leaves the switch
            // and also reaches the throw.
            if (key != null)
            {
                switch (key)
                {
                    case "AlwaysCategorize":
                        return ConversationActionTypeType.AlwaysCategorize;
                    // The "Always..." names are labels separate from "Delete" and "Move";
                    // "AlwaysDelete" returns AlwaysDelete, not Delete, because each case compares
                    // the whole string.
                    case "AlwaysDelete":
                        return ConversationActionTypeType.AlwaysDelete;
                    case "AlwaysMove":
                        return ConversationActionTypeType.AlwaysMove;
                    case "Delete":
                        return ConversationActionTypeType.Delete;
                    case "Move":
                        return ConversationActionTypeType.Move;
                    case "Copy":
                        return ConversationActionTypeType.Copy;
                    case "SetReadState":
                        return ConversationActionTypeType.SetReadState;
                    case "SetRetentionPolicy":
                        return ConversationActionTypeType.SetRetentionPolicy;
                    case "Flag":
                        return ConversationActionTypeType.Flag;
                }
            }
            throw new InvalidOperationException(string.Format("Could not parse string enum value '{0}' to enum type 'ConversationActionTypeType'.", value));
        }
    }
}
