namespace AlsaVia.Net
{
    /// <summary>
    /// Protocol kinds, with only Default, which is zero.
    /// </summary>
    internal enum ProtocolKind
    {
        Default = 0
    }
}
