/*
 * Immutable event data pairing the state before a transition with the state after it, both fixed
 * by the constructor and exposed through OldState and NewState.
 */
using System;
using System.Net.Sockets;

namespace AlsaVia.Net
{
    [Serializable]
    public class ImapStateChangedEventArgs : EventArgs
    {
        private ImapState m_oldState;
        private ImapState m_newState;

        public ImapState OldState
        {
            get{ return m_oldState; }
        }

        public ImapState NewState
        {
            get{ return m_newState; }
        }

        public ImapStateChangedEventArgs( ImapState oldState, ImapState newState)
        {
            m_oldState = oldState;
            m_newState = newState;
        }


    }
}
