using System;

namespace AlsaVia.Net {
	/// <summary>
	/// Immutable after construction; Ok is a shared instance for a connected state with error code
	/// 0.
	/// </summary>
	[Serializable]
	public class FtpConnectionState {

		/// <summary>
		/// Gets a flag indicating whether the client is connected to the server.
		/// </summary>
		public Boolean Connected { get { return connected; } }
		/// <summary>
		/// Gets the native error code.
		/// </summary>
		public Int32 NativeErrorCode { get { return nativeErrorCode; } }

		private readonly Boolean connected;
		private readonly Int32 nativeErrorCode;

		static internal readonly FtpConnectionState Ok = new FtpConnectionState(true, 0);

		internal FtpConnectionState(Boolean connected, Int32 nativeErrorCode) {
			this.connected = connected;
			this.nativeErrorCode = nativeErrorCode;
		}

	}

}
