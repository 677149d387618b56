/*
 * Wraps a System.IO.Ports.SerialPort as a shell-channel factory, so a VirtualTerminal or its
 * Scripting object can run over a serial line. The Start methods fill in a default 80x24 size,
 * build a VirtualTerminal and bind it to this factory. CreateShellChannel hands out a
 * SerialPortShellChannel over the same port. The port, its timeouts and the LogWriter set here are
 * shared by every shell channel created from this instance.
 */
using System;

namespace AlsaVia.TerminalEmulation {
	public class SerialPortChannel: IShellChannelFactory
	{
		private const int defaultColumns = 80;
		private const int defaultRows = 24;
		private System.IO.Ports.SerialPort serialPort;
		private IVerboseLogger ilogWriter;
		private int timeout = -1;

		public SerialPortChannel(System.IO.Ports.SerialPort port) {
			this.serialPort = port;
		}
		public SerialPortChannel(string portName): 
			this(new System.IO.Ports.SerialPort(portName))
		{}
		public SerialPortChannel(string portName, int baudRate): 
			this(new System.IO.Ports.SerialPort(portName, baudRate))
		{}
		public SerialPortChannel(string portName, int baudRate, System.IO.Ports.Parity parity, int dataBits, System.IO.Ports.StopBits stopBits): 
			this(new System.IO.Ports.SerialPort(portName, baudRate, parity, dataBits, stopBits))
		{}
		
		public System.IO.Ports.SerialPort Port {
			get {
				return this.serialPort;
			}
		}
		public IVerboseLogger LogWriter {
			get {
				return this.ilogWriter;
			}
			set {
				this.ilogWriter = value;
			}
		}
		/// <summary>
		/// Normalizes the value and writes it to both ReadTimeout and WriteTimeout. Values below -1
		/// throw; -1 and 0 become -1, which SerialPort treats as infinite; 1 to 999 are raised to
		/// 1000; larger values stay. For example, setting 250 stores 1000.
		/// </summary>
		public int Timeout
		{
			get {
				return this.timeout;
			}
			set {
				if(value < -1)
				{
					throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
				}
				else if(value < 1)
				{
					this.timeout = -1;
				}
				else if(value < 1000)
				{
					this.timeout = 1000;
				}
				else
				{
					this.timeout = value;
				}
				this.serialPort.ReadTimeout = this.timeout;
				this.serialPort.WriteTimeout = this.timeout;
			}
		}
		
		/// <summary>
		/// Lets a SerialPort be passed where a SerialPortChannel is expected; each conversion
		/// creates a new wrapper with no LogWriter set.
		/// </summary>
		public static implicit operator SerialPortChannel(System.IO.Ports.SerialPort port)
		{
			return new SerialPortChannel(port);
		}
		[AsyncPattern]
		public Scripting StartScripting()
		{
			return this.StartScripting(null, defaultColumns, defaultRows);
		}

		[AsyncPattern]
		public Scripting StartScripting(TerminalOptions options)
		{
			// A null Columns or Rows falls back on its own; for example, options with Columns null
			// and Rows 40 give an 80x40 terminal.
			return this.StartScripting(options, options == null ? defaultColumns : options.Columns ?? defaultColumns, options == null ? defaultRows : options.Rows ?? defaultRows);
		}
		
		[AsyncPattern]
		public Scripting StartScripting(TerminalOptions options, int columns, int rows)
		{
			// Columns and Rows are written onto the object returned by Clone rather than onto the
			// caller's options reference.
			if(options == null)
			{
				options = new TerminalOptions();
			}
			else
			{
				options = options.Clone();
			}
			options.Columns = columns;
			options.Rows = rows;
			ITerminal terminal = CreateShellTerminal(options, columns, rows);
			return terminal.Scripting;
		}
		
		[AsyncPattern]
		public VirtualTerminal StartVirtualTerminal()
		{
			return this.StartVirtualTerminal(null, defaultColumns, defaultRows);
		}

		[AsyncPattern]
		public VirtualTerminal StartVirtualTerminal(TerminalOptions options)
		{
			return this.StartVirtualTerminal(options, options == null ? defaultColumns : options.Columns ?? defaultColumns, options == null ? defaultRows : options.Rows ?? defaultRows);
		}
		
		[AsyncPattern]
		public VirtualTerminal StartVirtualTerminal(TerminalOptions options, int columns, int rows)
		{
			// Passes options through as given; unlike StartScripting, it does not write columns
			// and rows into them.
			return CreateShellTerminal(options, columns, rows);
		}
		
		/// <summary>
		/// The success flag and finally dispose the terminal when Bind throws, while a bound
		/// terminal is returned to the caller undisposed.
		/// </summary>
		private VirtualTerminal CreateShellTerminal(TerminalOptions terminalOptions, int columns, int rows)
		{
			VirtualTerminal virtualTerminalImpl = new VirtualTerminal(columns, rows);
			if(terminalOptions != null)
			{
				virtualTerminalImpl.Options = terminalOptions;
			}
			bool succeeded = false;
			try
			{
				virtualTerminalImpl.Bind(this);
				succeeded = true;
				return virtualTerminalImpl;
			}
			finally
			{
				if(!succeeded)
				{
					virtualTerminalImpl.Dispose();
				}
			}
		}
		
		/// <summary>
		/// The options argument is not used; the shell channel gets only the size and takes the
		/// port from this factory.
		/// </summary>
		ShellChannel IShellChannelFactory.CreateShellChannel(TerminalOptions options, int columns, int rows)
		{
			return new SerialPortShellChannel(this, columns, rows);
		}
	}
 }
