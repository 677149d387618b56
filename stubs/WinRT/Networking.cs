// Stand-in for the WinRT sockets (Windows.Networking.HostName, Windows.Networking.Sockets
// DatagramSocket and StreamSocket), which exist only on Windows; built over System.Net.Sockets
// with only the members the parts call. As in WinRT, a socket failure surfaces as an exception
// whose HResult is HRESULT_FROM_WIN32 of the Winsock code (0x80070000 | code).
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Networking
{
	internal sealed class HostName
	{
		public HostName(string hostName)
		{
			RawName = hostName;
		}

		public string RawName { get; }
	}
}

namespace Windows.Networking.Sockets
{
	/// <summary>
	/// The socket under either WinRT socket: connects it (a datagram socket connects to its one
	/// peer) and reads and writes it as the WinRT streams do.
	/// </summary>
	internal sealed class SocketStream : IInputStream, IOutputStream
	{
		internal readonly Socket Socket;

		internal SocketStream(SocketType type, ProtocolType protocol)
		{
			Socket = new Socket(type, protocol);
		}

		internal static Exception WinRtError(SocketException e)
		{
			return new COMException(e.Message, unchecked((int)0x80070000) | (int)e.SocketErrorCode);
		}

		internal async Task ConnectAsync(HostName remoteHostName, string remoteServiceName)
		{
			try
			{
				await Socket.ConnectAsync(remoteHostName.RawName, int.Parse(remoteServiceName));
			}
			catch (SocketException e)
			{
				throw WinRtError(e);
			}
		}

		public async Task<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options)
		{
			int total = 0;
			try
			{
				int read;
				do
				{
					read = await Socket.ReceiveAsync(buffer.Bytes().AsMemory(total, (int)count - total), SocketFlags.None);
					total += read;
				}
				while (read > 0 && total < count && options == InputStreamOptions.None);
			}
			catch (SocketException e)
			{
				throw WinRtError(e);
			}
			buffer.Length = (uint)total;
			return buffer;
		}

		public async Task<uint> WriteAsync(IBuffer buffer)
		{
			try
			{
				return (uint)await Socket.SendAsync(buffer.Bytes().AsMemory(0, (int)buffer.Length), SocketFlags.None);
			}
			catch (SocketException e)
			{
				throw WinRtError(e);
			}
		}

		/// <summary>Closing a stream leaves its socket open, as in WinRT; the socket closes it.</summary>
		public void Dispose()
		{
		}
	}

	internal sealed class StreamSocket : IDisposable
	{
		private readonly SocketStream stream = new SocketStream(SocketType.Stream, ProtocolType.Tcp);

		public IInputStream InputStream
		{
			get { return stream; }
		}

		public IOutputStream OutputStream
		{
			get { return stream; }
		}

		public Task ConnectAsync(HostName remoteHostName, string remoteServiceName)
		{
			return stream.ConnectAsync(remoteHostName, remoteServiceName);
		}

		public void Dispose()
		{
			stream.Socket.Dispose();
		}
	}

	internal sealed class DatagramSocketMessageReceivedEventArgs
	{
		private readonly byte[] message;

		internal DatagramSocketMessageReceivedEventArgs(byte[] message)
		{
			this.message = message;
		}

		public DataReader GetDataReader()
		{
			return new DataReader(message);
		}
	}

	/// <summary>
	/// Once connected, each datagram from the peer raises MessageReceived. A receive error (the
	/// socket closed, or an ICMP error from an unreachable peer) ends the receiving, so the
	/// caller sees no message, as with WinRT's lost event errors.
	/// </summary>
	internal sealed class DatagramSocket : IDisposable
	{
		private readonly SocketStream stream = new SocketStream(SocketType.Dgram, ProtocolType.Udp);

		public event TypedEventHandler<DatagramSocket, DatagramSocketMessageReceivedEventArgs> MessageReceived;

		public async Task ConnectAsync(HostName remoteHostName, string remoteServiceName)
		{
			await stream.ConnectAsync(remoteHostName, remoteServiceName);
			_ = ReceiveMessages();
		}

		private async Task ReceiveMessages()
		{
			byte[] data = new byte[65536];
			try
			{
				while (true)
				{
					int length = await stream.Socket.ReceiveAsync(data, SocketFlags.None);
					MessageReceived?.Invoke(this, new DatagramSocketMessageReceivedEventArgs(data.AsSpan(0, length).ToArray()));
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>The socket is connected to its one peer, so the output stream sends to it.</summary>
		public Task<IOutputStream> GetOutputStreamAsync(HostName remoteHostName, string remoteServiceName)
		{
			return Task.FromResult<IOutputStream>(stream);
		}

		public void Dispose()
		{
			stream.Socket.Dispose();
		}
	}
}
