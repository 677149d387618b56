namespace AlsaVia.Net {

    /// <summary>
    /// Represents the method that will handle the OnStateChanged event.
    /// </summary>
    public delegate void Pop3StateChangedEventHandler(object sender, Pop3StateChangedEventArgs e);
}
