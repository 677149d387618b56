/*
 * Connects one SSH session channel to a virtual shell or to a single exec command through two
 * in-memory pipes. Client data arrives through Write into the input pipe, which the shell and any
 * command started by Run read as standard input. Their output goes into the output pipe, either
 * directly or through the terminal writer created when a pty was requested. A sender thread drains
 * the output pipe into the SSH channel and, when output ends, shuts the shell down and sends the
 * exit status. RequestPty must come before Attach to get a terminal, and Attach must come before
 * Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AlsaVia;
using AlsaVia.Commands;
using AlsaVia.Net.Servers;
using global::FileSystem;

namespace AlsaVia.Net.Protocols
{
    internal class ShellChannel : ICommandContext, AlsaVia.Net.Protocols.Ssh.ISshChannel
    {
        /// <summary>
        /// Number of milliseconds the sender cleanup and Close each wait for the shell to exit
        /// before forcing it closed.
        /// </summary>
        private const int SenderStopTimeout = 1000;
        private const int CloseStopTimeout = 1000;
        private readonly object syncRoot;
        private readonly IProtocolSession session;
        private readonly AlsaVia.Net.Servers.ShellType shellType;
        private DuplexPipe inputPipe;
        private DuplexPipe outputPipe;
        private Stream inputWriter;
        private Stream inputReader;
        private Stream outputWriter;
        private Stream outputReader;
        private AlsaVia.Net.Protocols.Ssh.ISshStream channel;
        private TerminalWriter terminal;
        private ICommand shell;
        private ICommand currentCommand;
        private Thread senderThread;
        private bool closed;
        private bool inputClosed;
        private string terminalType;
        private int columns;
        private int rows;
        private readonly IFileSystem fileSystem;
        private string workingDirectory;
        private readonly Dictionary<string, string> variables;
        /// <summary>
        /// Read buffer for the sender thread; at 16384 bytes it matches the output pipe's capacity
        /// set in Attach.
        /// </summary>
        private byte[] buffer = new byte[16384];

        public ShellChannel(IProtocolSession session, AlsaVia.Net.Servers.ShellType shellType)
        {
            this.syncRoot = new object();
            this.variables = new Dictionary<string, string>();
            this.session = session;
            this.shellType = shellType;
            // A session without a file system gets one that denies access, so fileSystem is never
            // null for commands.
            this.fileSystem = session.GetFileSystem();
            if (this.fileSystem == null)
            {
                this.fileSystem = new AlsaVia.Net.Servers.AccessDeniedFileSystem();
            }
            this.workingDirectory = session.GetCurrentDirectory();
            // HOME is set before the directory is checked, so it keeps the session directory even
            // when the working directory falls back to "/".
            this.variables["HOME"] = this.workingDirectory;
            FileEntry entry = this.fileSystem.GetItemInfo(this.workingDirectory);
            if (entry == null || entry.Kind != ItemKind.Directory)
            {
                this.workingDirectory = "/";
            }
            this.variables["USER"] = this.session.UserName;
            this.variables["SHELL"] = this.session.Localize(ShellInfoField.ShellName, "bash");
            this.variables["HOSTNAME"] = this.session.Localize(ShellInfoField.HostName, "localhost");
            this.variables["PWD"] = this.workingDirectory;
            this.variables["OSTYPE"] = this.session.Localize(ShellInfoField.SystemType, "AlsaVia Virtual Shell");
            this.variables["OSVERSION"] = this.session.Localize(ShellInfoField.SystemVersion, "1.0");
        }

        public IProtocolSession Session
        {
            get
            {
                return this.session;
            }
        }

        string AlsaVia.Net.Protocols.Ssh.ISshChannel.WorkingDirectory
        {
            get
            {
                return "shell";
            }
        }

        int AlsaVia.Net.Protocols.Ssh.ISshChannel.WindowSize
        {
            get
            {
                // The advertised SSH window is the input pipe's free space, which ties what the
                // client may send to what the pipe can still buffer.
                return this.inputPipe.FreeSpace;
            }
        }

        AlsaVia.Net.Protocols.Ssh.ISshStream AlsaVia.Commands.ICommandContext.Channel
        {
            get
            {
                return this.channel;
            }
        }

        void AlsaVia.Net.Protocols.Ssh.ISshChannel.RequestPty(string terminalType, int columns, int rows)
        {
            this.terminalType = terminalType;
            this.columns = columns;
            this.rows = rows;
            this.ApplyTerminalSettings();
        }

        /// <summary>
        /// Does nothing until a terminal exists; Attach calls it again after creating one, so pty
        /// settings received earlier still apply.
        /// </summary>
        private void ApplyTerminalSettings()
        {
            if (this.terminal != null)
            {
                this.terminal.SetTerminal(this.terminalType, this.columns, this.rows);
                this.variables["TERM"] = this.terminalType;
                this.variables["COLUMNS"] = this.columns.ToString();
                this.variables["ROWS"] = this.rows.ToString();
            }
        }

        void AlsaVia.Net.Protocols.Ssh.ISshChannel.Attach(AlsaVia.Net.Protocols.Ssh.ISshStream channel, string command)
        {
            this.channel = channel;
            this.variables["SSH_CLIENT"] = this.channel.Name;
            // The input pipe holds 131072 bytes; each time the shell consumes input,
            // OnInputConsumed has the channel adjust its window.
            this.inputPipe = new DuplexPipe(131072);
            this.inputPipe.Consumed += new EventHandler(this.OnInputConsumed);
            this.inputWriter = this.inputPipe.WriteStream;
            this.inputReader = this.inputPipe.ReadStream;
            this.outputPipe = new DuplexPipe(16384);
            this.outputWriter = this.outputPipe.WriteStream;
            this.outputReader = this.outputPipe.ReadStream;
            // The shell is created only once; a null command gives an interactive shell, and any
            // other command is run in exec mode.
            if (this.shell == null)
            {
                if (command == null)
                {
                    this.session.Log(AlsaVia.LogLevel.Information, "Starting 'shell' subsystem.", new object[0]);
                }
                else
                {
                    this.session.Log(AlsaVia.LogLevel.Information, "Starting 'exec' subsystem for: {0}.", new object[]
					{
						command
					});
                }
                this.shell = new ShellSession(this, command);
            }
            if (this.terminalType != null)
            {
                this.terminal = new ChannelWriter(this);
                this.ApplyTerminalSettings();
            }
        }

        void AlsaVia.Net.Protocols.Ssh.ISshChannel.Start()
        {
            // Finished is hooked before the shell starts; its handler closes the output writer,
            // and that ends the sender loop.
            this.shell.Finished += new EventHandler(this.OnShellFinished);
            if (this.terminal != null)
            {
                this.shell.Start(this.inputReader, this.terminal.Stream, this.terminal.Stream);
            }
            else
            {
                this.shell.Start(this.inputReader, this.outputWriter, this.outputWriter);
            }
            this.senderThread = new Thread(new ThreadStart(this.SendOutput));
            this.senderThread.Name = Thread.CurrentThread.Name + ".Sender";
            this.senderThread.Start();
        }

        private void OnInputConsumed(object sender, EventArgs e)
        {
            this.channel.AdjustWindow();
        }

        /// <summary>
        /// Output sender
        /// </summary>
        private void SendOutput()
        {
            bool cleanUp = false;
            try
            {
                while (true)
                {
                    int count;
                    try
                    {
                        // A zero-byte read or a disposed pipe both mean the output has ended and
                        // lead to the cleanup below.
                        count = this.outputReader.Read(this.buffer, 0, this.buffer.Length);
                    }
                    catch (ObjectDisposedException)
                    {
                        cleanUp = true;
                        break;
                    }
                    if (count == 0)
                    {
                        cleanUp = true;
                        break;
                    }
                    // The timeouts below count from when this chunk was read; subtracting
                    // TickCount values as int still gives the right span across its wraparound.
                    int started = Environment.TickCount;
                    int offset = 0;
                    while (true)
                    {
                        // Send may take only part of the data: if 16384 bytes were read and 4000
                        // sent, the next try starts at offset 4000 with 12384 left.
                        int sent = this.channel.Send(this.buffer, offset, count);
                        if (sent == count)
                        {
                            break;
                        }
                        offset += sent;
                        count -= sent;
                        if (this.closed)
                        {
                            cleanUp = true;
                            break;
                        }
                        int elapsed = Environment.TickCount - started;
                        // A chunk that is not fully sent within 180000 ms, three minutes, ends the
                        // sender.
                        if (elapsed > 180000)
                        {
                            this.session.Log(AlsaVia.LogLevel.Trace, "Timed out while sending data, closing channel.", new object[0]);
                            cleanUp = true;
                            break;
                        }
                        if (sent == 0)
                        {
                            // When nothing can be sent and the channel reports IsClosed, the wait
                            // is cut to 5 seconds.
                            if (elapsed > 5000 && this.channel.IsClosed)
                            {
                                this.session.Log(AlsaVia.LogLevel.Trace, "Timed out while sending data through half-closed channel.", new object[0]);
                                cleanUp = true;
                                break;
                            }
                            // Waits 1 ms after each attempt that sent nothing, so the loop does
                            // not spin.
                            Thread.Sleep(1);
                        }
                    }
                    if (cleanUp)
                    {
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                this.session.ReportException(this.channel, exception);
            }
            try
            {
                if (cleanUp)
                {
                    this.channel.SendEof();
                    // currentCommand is copied once because Run clears it on another thread; the
                    // same reference is shut down now and closed later if needed.
                    ICommand command = this.currentCommand;
                    if (command != null)
                    {
                        command.Shutdown();
                    }
                    this.shell.Shutdown();
                    // If the shell does not exit within SenderStopTimeout ms, the command and the
                    // shell are closed by force and no exit status is sent.
                    bool finished = this.shell.WaitForExit(SenderStopTimeout);
                    bool lockTaken = false;
                    Stream stream = null;
                    try
                    {
                        Monitor.Enter(stream = this.inputWriter, ref lockTaken);
                        // Setting inputClosed under the same lock Write takes means client data
                        // arriving after this point is dropped rather than written to a closed
                        // pipe.
                        this.inputClosed = true;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(stream);
                        }
                    }
                    this.inputPipe.Close();
                    this.outputPipe.Close();
                    if (!finished)
                    {
                        if (command != null)
                        {
                            command.Close();
                        }
                        this.shell.Close();
                        this.channel.SendExitStatusAndClose(null);
                    }
                    else
                    {
                        this.channel.SendExitStatusAndClose(new int?(this.shell.ExitStatus));
                    }
                }
            }
            catch (AlsaVia.Net.Protocols.Ssh.SshException exception)
            {
                // An SshException with this reason is not reported, and all other exceptions
                // are.
                if (exception.Reason != AlsaVia.Net.Protocols.Ssh.Packets.DisconnectReason.ConnectionLost)
                {
                    this.session.ReportException(this.channel, exception);
                }
            }
            catch (Exception exception2)
            {
                this.session.ReportException(this.channel, exception2);
            }
        }

        void AlsaVia.Net.Protocols.Ssh.ISshChannel.Write(byte[] buffer, int offset, int count)
        {
            AlsaVia.AssemblyVersionHelper.ValidateBufferArguments(buffer, offset, count);
            bool lockTaken = false;
            Stream stream = null;
            try
            {
                Monitor.Enter(stream = this.inputWriter, ref lockTaken);
                // Under the lock the inputClosed check and the write act as one step, so SendEof
                // and Close cannot set the flag midway; any Write after them is ignored.
                if (!this.inputClosed)
                {
                    this.inputWriter.Write(buffer, offset, count);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(stream);
                }
            }
        }

        void AlsaVia.Net.Protocols.Ssh.ISshChannel.SendEof()
        {
            bool lockTaken = false;
            Stream stream = null;
            try
            {
                Monitor.Enter(stream = this.inputWriter, ref lockTaken);
                this.inputClosed = true;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(stream);
                }
            }
            // The writer is closed outside the lock; with the flag already set, no later Write
            // touches it.
            this.inputWriter.Close();
        }

        /// <summary>
        /// Unlike the sender cleanup, Close sends no EOF and no exit status; setting closed also
        /// stops the sender's retry loop on a partial send.
        /// </summary>
        void AlsaVia.Net.Protocols.Ssh.ISshChannel.Close()
        {
            bool lockTaken = false;
            Stream stream = null;
            try
            {
                Monitor.Enter(stream = this.inputWriter, ref lockTaken);
                this.inputClosed = true;
                this.closed = true;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(stream);
                }
            }
            this.inputWriter.Close();
            AlsaVia.Commands.ICommand command = this.currentCommand;
            if (command != null)
            {
                command.Shutdown();
            }
            this.shell.Shutdown();
            // Waits up to CloseStopTimeout ms, then closes the current command and the shell by
            // force if they have not exited.
            bool finished = this.shell.WaitForExit(CloseStopTimeout);
            this.inputPipe.Close();
            this.outputPipe.Close();
            if (!finished)
            {
                if (command != null)
                {
                    command.Close();
                }
                this.shell.Close();
            }
        }

        private void OnShellFinished(object sender, System.EventArgs e)
        {
            // Closing the output writer lets the sender thread see the end of output and start its
            // cleanup.
            this.outputWriter.Close();
        }

        string AlsaVia.Commands.ICommandContext.WorkingDirectory
        {
            get
            {
                return this.workingDirectory;
            }
            set
            {
                // Changing directory keeps the PWD variable in step.
                this.workingDirectory = value;
                this.variables["PWD"] = value;
            }
        }

        IFileSystem AlsaVia.Commands.ICommandContext.FileSystem
        {
            get
            {
                return this.fileSystem;
            }
        }

        Dictionary<string, string> AlsaVia.Commands.ICommandContext.Variables
        {
            get
            {
                return this.variables;
            }
        }

        TerminalWriter AlsaVia.Commands.ICommandContext.State
        {
            get
            {
                return this.terminal;
            }
        }

        bool AlsaVia.Commands.ICommandContext.Matches(string command)
        {
            // In Scp mode every command name matches; otherwise only "exit" does.
            if (shellType == AlsaVia.Net.Servers.ShellType.Scp)
            {
                return true;
            }
            if (command == "exit")
            {
                return true;
            }
            return false;
        }

        int AlsaVia.Commands.ICommandContext.Run(ICommand command)
        {
            int exitCode;
            try
            {
                // currentCommand is published so that Close and the sender cleanup can shut down
                // the running command.
                this.currentCommand = command;
                if (this.terminal != null)
                {
                    command.Start(this.inputReader, this.terminal.Stream, this.terminal.Stream);
                }
                else
                {
                    command.Start(this.inputReader, this.outputWriter, this.outputWriter);
                }
                // Waits with no time limit (-1); the finally clears currentCommand even when Start
                // or the wait throws.
                command.WaitForExit(-1);
                exitCode = command.ExitStatus;
            }
            finally
            {
                this.currentCommand = null;
            }
            return exitCode;
        }

        /// <summary>
        /// Terminal writer whose output goes into the owner's output pipe; closing it closes that
        /// pipe and so ends the sender thread too.
        /// </summary>
        private class ChannelWriter : TerminalWriter
        {
            public ChannelWriter(ShellChannel owner)
            {
                this.owner = owner;
            }

            protected override void WriteRaw(byte[] buffer, int offset, int count)
            {
                this.owner.outputWriter.Write(buffer, offset, count);
            }

            protected override void OnClose()
            {
                this.owner.outputWriter.Close();
            }

            private readonly ShellChannel owner;
        }
    }
}
