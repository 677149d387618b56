namespace AlsaVia.Net {

    /// <summary>
    /// Describes transfer states of a Pop3 object.
    /// </summary>
    public enum Pop3State {

        /// <summary>
        /// Not connected to a server.
        /// </summary>
        Disconnected,

        /// <summary>
        /// Connecting to a server.
        /// </summary>
        Connecting,

        /// <summary>
        /// Connected and ready to communicate.
        /// </summary>
        Ready,

        /// <summary>
        /// A request is being sent.
        /// </summary>
        Sending,

        /// <summary>
        /// Reading a response.
        /// </summary>
        Reading,

        /// <summary>
        /// Downloading a file or list.
        /// </summary>
        Downloading = 0x8,

        /// <summary>
        /// The object has been disposed.
        /// </summary>
        Disposed = 6,
    }
}
