/*
 * Holds an immutable snapshot of whether an SFTP connection is up, plus a native error code.
 * Instances can be created only inside the library.
 */
using AlsaVia.FileSystem;
using AlsaVia.Net;

namespace AlsaVia.Net
{
	/// <summary>
	/// Current state of connection to an SFTP server.
	/// </summary>
	public class SftpConnectionState
	{
		internal SftpConnectionState(bool connected, int nativeErrorCode)
		{
			this.connected = connected;
			this.nativeErrorCode = nativeErrorCode;
		}

		public bool Connected
		{
			get
			{
				return connected;
			}
		}

		public int NativeErrorCode
		{
			get
			{
				return nativeErrorCode;
			}
		}

		/// <summary>
		/// This shared instance covers the connected case, with native error code 0.
		/// </summary>
		internal static readonly SftpConnectionState ConnectedState = new SftpConnectionState(true, 0);

		private readonly bool connected;

		private readonly int nativeErrorCode;
	}
}
