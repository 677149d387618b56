/*
 * Abstract base for a network connection that holds the user name, server name and port, which
 * only derived classes may set. Each instance also gets a process-wide sequence number. Derived
 * classes report connection and authentication state through the two abstract properties. The log
 * writer starts as whatever DefaultLogger holds when the instance is built, and it can be replaced
 * per instance afterwards.
 */
using System.Threading;

namespace AlsaVia.Net
{
	/// <summary>
	/// Base class to identify a net connection.
	/// </summary>
	public abstract class NetConnection : IVerboseLoggerOwner
	{
		////////////////////////////////////////////////////
		#region Instance Fields

		private string			userName;
		private string			serverName;
		private int				serverPort;

		#endregion

		////////////////////////////////////////////////////
		#region Static Fields

		private static int instanceCounter;

		#endregion

		////////////////////////////////////////////////////
		#region Instance Fields

		private readonly int	instanceId;

		#endregion

		////////////////////////////////////////////////////
		#region Abstract Members

		public abstract bool	IsConnected			{ get; }
		public abstract bool	IsAuthenticated		{ get; }

		#endregion

		////////////////////////////////////////////////////
		#region Construction and Destruction

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected NetConnection()
		{
			// Interlocked.Increment keeps ids distinct across threads: the first instance gets 1,
			// the next 2, and so on.
			instanceId		= Interlocked.Increment(ref instanceCounter);
			// The default is copied once here, so setting DefaultLogger later affects only
			// connections created after that.
			logWriter		= defaultLogger;
		}

		#endregion

		////////////////////////////////////////////////////
		#region Static Properties to Error Log

		private static IVerboseLogger defaultLogger;

		/// <summary>
		/// Shared by all connection types; each new instance takes its value in the constructor.
		/// </summary>
		public static IVerboseLogger DefaultLogger
		{
			get { return defaultLogger; }
			set { defaultLogger = value; }
		}

		#endregion

	
		////////////////////////////////////////////////////
		#region Properties

		/// <summary>
		/// Username succesfully authenticated with.
		/// </summary>
		public virtual string UserName
		{
			get
			{
				return userName;
			}
			protected set
			{
				userName = value;
			}
		}

		/// <summary>
		/// The server connected.
		/// </summary>
		public virtual string ServerName
		{
			get
			{
				return serverName;
			}
			protected set
			{
				serverName = value;
			}
		}

		/// <summary>
		/// Port connected server.
		/// </summary>
		public virtual int ServerPort
		{
			get
			{
				return serverPort;
			}
			protected set
			{
				serverPort = value;
			}
		}

		#endregion

		////////////////////////////////////////////////////
		#region IVerboseLoggerOwner Implementation

		private IVerboseLogger logWriter;

		public virtual IVerboseLogger LogWriter
		{
			get
			{
				return logWriter;
			}
			set
			{
				logWriter	= value;
			}
		}

		#endregion

		////////////////////////////////////////////////////
		#region Internal Members

		protected internal int InstanceId
		{
			get
			{
				return instanceId;
			}
		}

		#endregion
	}
}
