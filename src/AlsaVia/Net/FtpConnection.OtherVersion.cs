/*
 * Tells the control connection (1) apart from the data connection (2).
 */
namespace AlsaVia.Net
{
    public enum FtpConnection
    {
        Control = 1,
        Data = 2
    }
}
