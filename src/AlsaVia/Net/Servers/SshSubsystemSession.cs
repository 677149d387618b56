using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AlsaVia.Commands;
using AlsaVia.Net.Protocols;
using AlsaVia.Net.Protocols.Ssh;
using AlsaVia.Net.Servers.Core;
using global::FileSystem;

namespace AlsaVia.Net.Servers
{
	/// <summary>
	/// What one subsystem channel (SFTP, shell, SCP) knows of its session: the user, the user's
	/// file system under the root folder (path checks and transfer events through the file
	/// server), the shell texts and commands, the encoding, and logging under a channel id.
	/// </summary>
	internal class SshSubsystemSession : IProtocolSession
	{
		private static int lastId;

		private readonly Server server;
		private readonly SshSubsystemModule module;
		private readonly SshSubsystemHost host;
		private readonly ServerUser user;
		private readonly int id;

		public SshSubsystemSession(Server server, SshSubsystemModule module, SshSubsystemHost host, ServerUser user)
		{
			this.server = server;
			this.module = module;
			this.host = host;
			this.user = user;
			id = NextId();
		}

		/// <summary>The next channel id.</summary>
		internal static int NextId()
		{
			return Interlocked.Increment(ref lastId);
		}

		internal int Id
		{
			get { return id; }
		}

		internal SshSubsystemModule Module
		{
			get { return module; }
		}

		internal ServerUser User
		{
			get { return user; }
		}

		object IProtocolSession.Tag
		{
			get { return user; }
		}

		string IProtocolSession.UserName
		{
			get { return user.Name; }
		}

		string IProtocolSession.Localize(ShellInfoField field, string value)
		{
			FileServer fileServer = server as FileServer;
			string text = fileServer != null ? fileServer.GetShellInfo(field) : null;
			return text ?? value;
		}

		/// <summary>The user's file system, or null when the user has no root folder.</summary>
		IFileSystem IProtocolSession.GetFileSystem()
		{
			FileServer fileServer = server as FileServer;
			FileServerUser fileServerUser = user as FileServerUser;
			if (fileServer == null || fileServerUser == null || fileServerUser.PhysicalRootPath == null)
				return null;
			IFileSystem inner = fileServer.CreateFileSystem();
			((FileSystemBase)inner).RootPath = fileServerUser.PhysicalRootPath;
			return new AuthorizedFileSystem(fileServer, inner, fileServerUser.PhysicalRootPath, fileServerUser, this);
		}

		string IProtocolSession.GetCurrentDirectory()
		{
			FileServerUser fileServerUser = user as FileServerUser;
			return fileServerUser != null ? fileServerUser.InitialVirtualPath : "/";
		}

		/// <summary>
		/// Offers a shell command to the ShellCommand handlers: a handler may give an action to run
		/// (a command), or write the output itself (an exit code). False when no handler took it.
		/// </summary>
		bool IProtocolSession.TryExecuteCommand(ICommandContext context, ILogOutput output, string commandName, CommandLineSplitter arguments, out int exitCode, out ICommand command)
		{
			exitCode = 0;
			command = null;
			FileServer fileServer = server as FileServer;
			if (fileServer == null)
				return false;
			string[] args = arguments != null ? arguments.Arguments.ToArray() : new string[0];
			ShellCommandEventArgs e = new ShellCommandEventArgs(user, commandName, args, null, output);
			fileServer.OnShellCommand(e);
			if (e.Action != null)
			{
				command = new SshCommandRunner(context, commandName, args, e.Action);
				return true;
			}
			if (e.HasWritten)
			{
				exitCode = e.ExitCode;
				return true;
			}
			return false;
		}

		Encoding IProtocolSession.GetEncoding()
		{
			FileServer fileServer = server as FileServer;
			return fileServer != null ? fileServer.GetEncoding(module.Protocol) : Encoding.UTF8;
		}

		void IProtocolSession.ReportException(ISshStream stream, Exception exception)
		{
			server.LogSession(LogLevel.Error, module.GetType(), id, "Error: {0}", exception);
		}

		void IProtocolSession.Log(LogLevel level, string format, params object[] args)
		{
			server.LogSession(level, module.GetType(), id, format, args);
		}
	}

	/// <summary>
	/// A tunnel ("direct-tcpip" channel): after the TunnelRequested handlers allow it, connects to
	/// the target and relays bytes between the socket and the SSH channel.
	/// </summary>
	internal class TunnelChannel : ISshChannel
	{
		private const int WindowSize = 131072;

		private readonly Server server;
		private readonly int id;
		private readonly Socket socket;
		private ISshStream channel;
		private int closed;

		private TunnelChannel(Server server, int id, Socket socket)
		{
			this.server = server;
			this.id = id;
			this.socket = socket;
		}

		/// <summary>
		/// Starts connecting to host:port; the callback gets the tunnel, or null when the
		/// connection fails. False when the tunnel is refused.
		/// </summary>
		internal static bool Open(Server server, ServerUser user, ISshServer session, int id, string host, int port, Action<ISshChannel> callback)
		{
			TunnelRequestedEventArgs e = new TunnelRequestedEventArgs(user, host, port);
			FileServer fileServer = server as FileServer;
			if (fileServer != null)
			{
				try
				{
					fileServer.OnTunnelRequested(e);
				}
				catch (Exception x)
				{
					server.LogSession(LogLevel.Error, typeof(TunnelingModule), id, "Error inside custom event handler: {0}.", x);
					return false;
				}
			}
			if (!e.IsAllowed)
			{
				server.LogSession(LogLevel.Info, typeof(TunnelingModule), id, "Tunnel to '{0}:{1}' refused.", host, port);
				return false;
			}
			server.LogSession(LogLevel.Info, typeof(TunnelingModule), id, "Opening tunnel to '{0}:{1}'.", host, port);
			ThreadPool.QueueUserWorkItem(delegate
			{
				Socket socket = null;
				try
				{
					socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
					socket.Connect(host, port);
				}
				catch (Exception x)
				{
					server.LogSession(LogLevel.Info, typeof(TunnelingModule), id, "Unable to connect to '{0}:{1}': {2}", host, port, x.Message);
					if (socket != null)
						socket.Close();
					callback(null);
					return;
				}
				try
				{
					callback(new TunnelChannel(server, id, socket));
				}
				catch (Exception x)
				{
					server.LogSession(LogLevel.Error, typeof(TunnelingModule), id, "Error: {0}", x);
					socket.Close();
				}
			});
			return true;
		}

		string ISshChannel.WorkingDirectory
		{
			get { return "tunneling"; }
		}

		int ISshChannel.WindowSize
		{
			get { return WindowSize; }
		}

		void ISshChannel.RequestPty(string terminal, int columns, int rows)
		{
		}

		void ISshChannel.Attach(ISshStream stream, string command)
		{
			channel = stream;
		}

		/// <summary>Relays what the target sends to the client until the target closes.</summary>
		void ISshChannel.Start()
		{
			Thread thread = new Thread(delegate ()
			{
				byte[] buffer = new byte[16384];
				try
				{
					while (true)
					{
						int count = socket.Receive(buffer);
						if (count == 0)
							break;
						int offset = 0;
						while (count > 0)
						{
							int sent = channel.Send(buffer, offset, count);
							if (Volatile.Read(ref closed) != 0)
								return;
							offset += sent;
							count -= sent;
							if (sent == 0)
								Thread.Sleep(1);
						}
					}
					channel.SendEof();
					channel.SendExitStatusAndClose(null);
				}
				catch (Exception x)
				{
					if (Volatile.Read(ref closed) == 0)
					{
						server.LogSession(LogLevel.Debug, typeof(TunnelingModule), id, "Tunnel closed: {0}", x.Message);
						try
						{
							channel.SendExitStatusAndClose(null);
						}
						catch (Exception)
						{
						}
					}
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		void ISshChannel.Write(byte[] buffer, int offset, int count)
		{
			socket.Send(buffer, offset, count, SocketFlags.None);
		}

		void ISshChannel.SendEof()
		{
			try
			{
				socket.Shutdown(SocketShutdown.Send);
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		void ISshChannel.Close()
		{
			if (Interlocked.Exchange(ref closed, 1) == 0)
			{
				socket.Close();
				try
				{
					channel.SendExitStatusAndClose(null);
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
