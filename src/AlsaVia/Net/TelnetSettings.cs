using System;
using System.Linq;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace AlsaVia.Net
{
  /// <summary>
  /// Represents SSL/TLS settings for telnet connection.
  /// </summary>
  [Serializable]
  public class TelnetSettings : SslSettings
  {
    /// <summary>
    /// Gets or sets a value that indicates whether events should be raised directly from the current thread (true) or passed to the thread that started the asynchronous operation (false).
    /// </summary>
    public bool RaiseEventsFromCurrentThread { get; set; }

    /// <summary>
    /// Initializes a new TelnetSettings object.
    /// </summary>
    public TelnetSettings()
    {
      // By default, TLS 1.0 through 1.2 are allowed.
      SslAllowedVersions = TlsVersion.TLS10 |
        TlsVersion.TLS11 |
        TlsVersion.TLS12;
    }

    internal TlsParameters ToTlsParameters()
    {
      return base.ToParameters();
    }
  }
}
