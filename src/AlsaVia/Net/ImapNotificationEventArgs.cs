/*
 * Event data for a notification found in a server response, recording the response, which of its
 * lines holds it and whether it was solicited.
 */
using System;

namespace AlsaVia.Net
{
    [Serializable]
    public class ImapNotificationEventArgs : EventArgs
    {
        readonly ImapNotification m_notification;
        readonly ImapResponse m_response;
        readonly int m_line;
        readonly bool m_solicited; 


        public ImapNotification Notification { get { return m_notification; } }
        public ImapResponse Response { get { return m_response; } }
        public int Line { get { return m_line; } }
        public bool Solicited { get { return m_solicited; } }

        public int Number
        {
            get
            {
                // Computed on each access from the Parameters of the line at index Line in the
                // stored response, so that line must still exist when Number is read.
                ImapResponseLine[] lines = m_response.GetLines();
                int number = ImapHelpers.ParseInt(lines[m_line].Parameters, 0);
                return number;
            }
        }

        public ImapNotificationEventArgs( ImapNotification notification, ImapResponse response, int line, bool solicited )
        {
            m_notification = notification;
            m_response = response;
            m_line = line;
            m_solicited = solicited;
        }
    }
}
