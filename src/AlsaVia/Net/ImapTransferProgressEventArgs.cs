/*
 * Event data reporting a transfer's state with three byte counters: bytes so far, bytes since the
 * previous event and the expected total.
 */
using System;
using System.Net.Sockets;
using System.Security.Permissions;

namespace AlsaVia.Net
{
    [ Serializable]
    public class ImapTransferProgressEventArgs : EventArgs
    {
        ImapTransferState m_state;
        Int64 m_transferred;
        Int64 m_sinceLastEvent;
        Int64 m_bytesTotal;

        public ImapTransferState State
        {
            get{ return m_state; }
        }

        public Int64 BytesTransferred
        {
            get{ return m_transferred; }
        }

        public Int64 BytesSinceLastEvent
        {
            get{ return m_sinceLastEvent; }
        }

        public Int64 BytesTotal
        {
            get{ return m_bytesTotal;}
        }

        public ImapTransferProgressEventArgs( ImapTransferState state, Int64 bytesTransferred, Int64 bytesSinceLastEvent, Int64 bytesTotal)
        {
            m_state = state;
            // For the enum's default state the byte arguments are ignored and all three counters
            // stay 0, whatever the caller passed.
            if( state != default(ImapTransferState))
            {
                m_transferred = bytesTransferred;
                m_bytesTotal = bytesTotal;
                m_sinceLastEvent = bytesSinceLastEvent;
            }
        }
    }
}
