namespace AlsaVia.Net
{
	/// <summary>
	/// Lets the sockets a client creates write to the client's log.
	/// </summary>
	internal static class SocketLogging
	{
		/// <summary>
		/// A proxy factory without a log writer of its own gets a copy that writes to logWriter;
		/// any other factory is returned as it is.
		/// </summary>
		public static ISocketFactory AttachLogWriter(ISocketFactory socketFactory, IVerboseLogger logWriter)
		{
			NetProxy proxy = socketFactory as NetProxy;
			if (proxy == null || logWriter == null || proxy.LogWriter != null)
			{
				return socketFactory;
			}
			NetProxy copy = proxy.Clone();
			copy.LogWriter = logWriter;
			return copy;
		}
	}
}
