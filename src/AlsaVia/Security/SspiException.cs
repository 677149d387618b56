/*
 * SspiException is an ExternalException whose ErrorCode holds the code given to the constructor.
 */
using System.Runtime.InteropServices;

namespace AlsaVia.Security
{
    public class SspiException : ExternalException
    {
        internal SspiException(string message, int errorCode)
            : base(message, errorCode)
        {
        }
    }
}
