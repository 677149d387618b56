using System;

namespace AlsaVia.Net
{
    /// <summary>
    /// Provides data for <see cref="Pop3.ResponseReceived"/> event.
    /// </summary>
    [Serializable]
    public class Pop3ResponseReadEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Gets an actual response sent by POP3 server after receiving of a command.
        /// </summary>
        public string Response { get; private set; }
        #endregion
        #region Instance Constructor
        /// <summary>
        /// Initializes an instance of <see cref="Pop3ResponseReadEventArgs"/> class with initial commend value.
        /// </summary>
        /// <param name="response">An actual response sent by POP3 server after receiving of a command.</param>
        public Pop3ResponseReadEventArgs(string response)
        {
            // Stored as given, and null is accepted.
            Response = response;
        }
        #endregion
    }

    /// <summary>
    /// Provides data for <see cref="Pop3.CommandSent"/> event.
    /// </summary>
    [Serializable]
    public class Pop3CommandSentEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Gets an actual command sent to POP3 server.
        /// </summary>
        public string Command { get; private set; }
        #endregion
        #region Instance Constructor
        /// <summary>
        /// Initializes an instance of <see cref="Pop3CommandSentEventArgs"/> class with initial commend value.
        /// </summary>
        /// <param name="command">An actual command sent to POP3 server.</param>
        public Pop3CommandSentEventArgs(string command)
        {
            Command = command;
        }
        #endregion
    }

    /// <summary>
    /// Provides data for <see cref="Pop3.StateChanged"/> event.
    /// </summary>
    [Serializable]
    public class Pop3StateChangedEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Gets value of old state of the POP3 component.
        /// </summary>
        public Pop3State OldState { get; private set; }
        /// <summary>
        /// Gets value of new state of the POP3 component.
        /// </summary>
        public Pop3State NewState { get; private set; }
        #endregion
        #region Instance Constructor
        /// <summary>
        /// Initializes an instance of <see cref="Pop3StateChangedEventArgs"/> class with initial state values.
        /// </summary>
        /// <param name="oldState">Old state of the POP3 component.</param>
        /// <param name="newState">New state of the POP3 component.</param>
        public Pop3StateChangedEventArgs(Pop3State oldState, Pop3State newState)
        {
            // Both states are stored without checking that they differ.
            OldState = oldState;
            NewState = newState;
        }
        #endregion
    }

    /// <summary>
    /// Provides data for <see cref="Pop3.TransferProgress"/> event.
    /// </summary>
    [Serializable]
    public class Pop3TransferProgressEventArgs : EventArgs
    {
        #region Properties
        /// <summary>
        /// Gets an actual POP3 operation state.
        /// </summary>
        public Pop3TransferState State { get; private set; }

        /// <summary>
        /// Gets a value representing amount of bytes transferred socket since the start of the operation.
        /// </summary>
        public long BytesTransferred { get; private set; }

        /// <summary>
        /// Gets a value representing amount of bytes transferred since the last event notification.
        /// </summary>
        public long BytesSinceLastEvent { get; private set; }
        #endregion
        #region Instance Constructor
        /// <summary>
        /// Initializes an instance of <see cref="Pop3TransferProgressEventArgs"/> class with specified parameters.
        /// </summary>
        /// <param name="state"><see cref="Pop3TransferState"/> operation state constant.</param>
        /// <param name="bytesTransferred">A value representing amount of bytes transferred socket since the start of the operation.</param>
        /// <param name="bytesSinceLastEvent">Amount of bytes transferred since the last event notification.</param>
        public Pop3TransferProgressEventArgs(Pop3TransferState state, long bytesTransferred, int bytesSinceLastEvent)
        {
            State = state;
            // For the None state the byte counts are left at zero, whatever values were passed.
            if (state != Pop3TransferState.None)
            {
                BytesTransferred = bytesTransferred;
                // The per-event count is widened from int to the long property.
                BytesSinceLastEvent = bytesSinceLastEvent;
            }
        }
        #endregion
    }
}
