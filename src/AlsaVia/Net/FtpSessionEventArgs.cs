using System;

namespace AlsaVia.Net
{
    /// <summary>
    /// Provides data for the <see cref="Ftp.ResponseRead"/> event.
    /// </summary>
    [Serializable]
    public class FtpResponseReadEventArgs : EventArgs
    {
        /// <summary>
        /// The text as received from the server; no copy or checking is done.
        /// </summary>
        private string m_response;

        /// <summary>
        /// Gets the response read from the server.
        /// </summary>
        public string Response
        {
            get { return m_response; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpResponseReadEventArgs"/> class.
        /// </summary>
        /// <param name="response">The response which was read from the server.</param>
        public FtpResponseReadEventArgs(string response)
        {
            // Stored as given; null is not rejected.
            m_response = response;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="Ftp.CommandSent"/> event.
    /// </summary>
    [Serializable]
    public class FtpCommandSentEventArgs : EventArgs
    {
        /// <summary>
        /// The command text as passed in; the constructor does not check or change it.
        /// </summary>
        private string m_command;

        /// <summary>
        /// Gets the command sent to the server.
        /// </summary>
        public string Command
        {
            get { return m_command; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpCommandSentEventArgs"/> class.
        /// </summary>
        /// <param name="command">The command to send to the server.</param>
        public FtpCommandSentEventArgs(string command)
        {
            // Stored as given; null is not rejected.
            m_command = command;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="Ftp.StateChanged"/> event.
    /// </summary>
    [Serializable]
    public class FtpStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Both states are fixed at construction, so a handler sees the transition that raised the
        /// event even if the state changes again later.
        /// </summary>
        private FtpState m_oldState;
        private FtpState m_newState;

        /// <summary>
        /// Gets the previous state.
        /// </summary>
        public FtpState OldState
        {
            get { return m_oldState; }
        }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        public FtpState NewState
        {
            get { return m_newState; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FtpStateChangedEventArgs"/> class.
        /// </summary>
        /// <param name="oldState">The old state.</param>
        /// <param name="newState">The new state.</param>
        public FtpStateChangedEventArgs(FtpState oldState, FtpState newState)
        {
            // Old and new may be equal; the constructor does not check.
            m_oldState = oldState;
            m_newState = newState;
        }
    }
}
