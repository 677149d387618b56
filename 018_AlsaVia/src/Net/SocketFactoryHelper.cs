namespace AlsaVia.Net
{
	/// <summary>
	/// Gives the sockets a client makes the client's logger.
	/// </summary>
	internal static class SocketFactoryHelper
	{
		/// <summary>
		/// A proxy factory is copied with the logger set; other factories are returned as they are.
		/// </summary>
		public static ISocketFactory WithLogger(ISocketFactory factory, IVerboseLogger logger)
		{
			NetProxy proxy = factory as NetProxy;
			if (proxy == null || logger == null)
				return factory;
			proxy = proxy.Clone();
			proxy.LogWriter = logger;
			return proxy;
		}
	}
}
