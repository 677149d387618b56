namespace AlsaVia.Net {
    /// <summary>
    /// Command sent event.
    /// </summary>
    public delegate void ImapCommandSentEventHandler(object sender, ImapCommandSentEventArgs e);

    /// <summary>
    /// Server alert.  Message sent back by server.
    /// </summary>
    public delegate void ImapNotificationEventHandler(object sender, ImapNotificationEventArgs e);

    /// <summary>
    /// Fires when a response is received from the server.
    /// </summary>
    public delegate void ImapResponseReadEventHandler(object sender, ImapResponseReadEventArgs e);

    /// <summary>
    /// Fires when the state has changed.
    /// </summary>
    public delegate void ImapStateChangedEventHandler(object sender, ImapStateChangedEventArgs e);

    /// <summary>
    /// Fires when data has been sent or recieved.
    /// </summary>
    public delegate void ImapTransferProgressEventHandler(object sender, ImapTransferProgressEventArgs e);
}
