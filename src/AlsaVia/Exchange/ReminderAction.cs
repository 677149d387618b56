/*
 * Links a ReminderActionType to an owner address and a text string.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ReminderAction
    {
        public ReminderActionType ActionType;
        public EmailAddress        Owner;
        public string           Text;
    }
}
