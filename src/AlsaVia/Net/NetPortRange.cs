using System;
using System.Net;
using System.Net.Sockets;

namespace AlsaVia.Net
{
	/// <summary>
	/// A range of local ports to bind to; Any lets the system choose.
	/// </summary>
	public class NetPortRange
	{
		public static readonly NetPortRange Any = new NetPortRange(0, 0);

		private readonly int minimum;
		private readonly int maximum;

		public NetPortRange(int minimum, int maximum)
		{
			if (minimum < 0 || maximum > IPEndPoint.MaxPort || minimum > maximum)
				throw new ArgumentOutOfRangeException("minimum", "Invalid port range.");
			this.minimum = minimum;
			this.maximum = maximum;
		}

		public int Minimum { get { return minimum; } }

		public int Maximum { get { return maximum; } }

		/// <summary>
		/// Binds the socket to the first free port of the range on the given address.
		/// </summary>
		internal void Bind(Socket socket, IPAddress address)
		{
			if (maximum == 0)
			{
				socket.Bind(new IPEndPoint(address, 0));
				return;
			}
			for (int port = minimum; ; port++)
			{
				try
				{
					socket.Bind(new IPEndPoint(address, port));
					return;
				}
				catch (SocketException e)
				{
					if (e.SocketErrorCode != SocketError.AddressAlreadyInUse || port >= maximum)
						throw;
				}
			}
		}
	}
}
