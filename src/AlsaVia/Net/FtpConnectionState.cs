/*
 * Serializable, immutable outcome of a connection attempt: a connected flag plus a native error
 * code, with Successful as the shared connected, code-zero instance.
 */
using System;

namespace AlsaVia.Net;

[Serializable]
public class FtpConnectionState
{
  private readonly bool _connected;
  private readonly int _errorCode;
  internal static readonly FtpConnectionState Successful = new FtpConnectionState(true, 0);

  internal FtpConnectionState(bool connected, int errorCode)
  {
    this._connected = connected;
    this._errorCode = errorCode;
  }

  public bool Connected => this._connected;

  public int NativeErrorCode => this._errorCode;
}
