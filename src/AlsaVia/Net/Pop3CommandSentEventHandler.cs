namespace AlsaVia.Net {

    /// <summary>
    /// Represents the method that will handle the OnCommandSent event.
    /// </summary>
    public delegate void Pop3CommandSentEventHandler(object sender, Pop3CommandSentEventArgs e);
}
