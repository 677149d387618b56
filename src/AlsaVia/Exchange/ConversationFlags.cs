/*
 * Six boolean message-state switches plus a free-text label; all switches start false and Label
 * starts null.
 */
using System.Xml.Serialization;

namespace AlsaVia.Exchange
{
    internal class ConversationFlags
    {
		public bool   IsRead;
		public bool   IsFlagged;
		public bool   IsReplied;
		public bool   IsForwarded;
		public bool   IsUrgent;
		public bool   IsArchived;
		public string Label;
	}
}
