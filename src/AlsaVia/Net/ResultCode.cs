namespace AlsaVia.Net
{
    /// <summary>
    /// Result codes, with only Success, which is zero.
    /// </summary>
    internal enum ResultCode
    {
        Success = 0
    }
}
