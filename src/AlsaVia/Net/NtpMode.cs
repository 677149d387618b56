namespace AlsaVia.Net
{
    /// <summary>
    /// Names NTP association modes as byte values from one to five.
    /// </summary>
    public enum NtpMode : byte
    {
        SymmetricActive = 1,
        SymmetricPassive,
        Client,
        Server,
        Broadcast
    }
}
