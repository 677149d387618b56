namespace AlsaVia.Net {

    /// <summary>
    /// Represents the method that will handle the OnResponseRead event.
    /// </summary>
    public delegate void Pop3ResponseReadEventHandler(object sender, Pop3ResponseReadEventArgs e);
}
