/*
 * Immutable event data carrying one response string, set by the constructor and exposed unchanged
 * through Response.
 */
using System;
using System.Net.Sockets;
using System.Security.Permissions;

namespace AlsaVia.Net
{
    [Serializable]
    public class ImapResponseReadEventArgs : EventArgs
    {
        string m_response;

        public string Response
        {
            get { return m_response; }
        }

        public ImapResponseReadEventArgs( string response )
        {
            m_response = response;
        }

    }
}
