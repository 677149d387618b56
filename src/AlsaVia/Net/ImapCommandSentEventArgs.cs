/*
 * Immutable event data holding a single command string, set once by the constructor and read back
 * through Command.
 */
using System;
using System.Net.Sockets;
using System.Security.Permissions;

namespace AlsaVia.Net
{
    [ Serializable]
    public class ImapCommandSentEventArgs : EventArgs
    {
        String m_command;

        public String Command
        {
            get { return m_command; }
        }

        public ImapCommandSentEventArgs(String command)
        {
            m_command = command;
        }


    }
}
