using AlsaVia.Net.Protocols;
using System;

namespace AlsaVia.Net.Servers
{
    /// <summary>
    /// Provides data for a shell command event.
    /// </summary>
    public class ShellCommandEventArgs : EventArgs
    {
        private ServerUser user;
        private string command;
        private string[] args;
        /// <summary>
        /// Null until a handler assigns it. Nothing here checks it.
        /// </summary>
        private Func<string[], SshConsole, int> action;
        private ServerSession session;
        private ILogOutput console;
        /// <summary>
        /// Stays 0 unless a handler sets ExitCode.
        /// </summary>
        private int exitCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellCommandEventArgs"/> class.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="command">The command.</param>
        /// <param name="args">String array containing arguments passed to the command.</param>
        /// <param name="session">The session.</param>
        /// <param name="console">The console output of the client.</param>
        internal ShellCommandEventArgs (ServerUser user,string command,string[] args,ServerSession session,ILogOutput console)
        {
            this.user=user;
            this.command=command;
            // The array reference is kept as given, so Arguments returns this same array and any
            // change to its elements is shared.
            this.args=args;
            this.session=session;
            // The console is not null-checked. Each write method sets HasWritten first and then
            // calls it directly.
            this.console=console;
        }
        
        /// <summary>Gets the session.</summary>
        public ServerSession Session{get{return session;}}

        /// <summary>Gets the user.</summary>
        public ServerUser User { get { return user; } }
        /// <summary>Gets the command.</summary>
        public string Command { get { return command; } }
        /// <summary>Gets string array containing arguments passed to the command.</summary>
        public string[] Arguments { get { return args; } }
        /// <summary>Gets or sets a callback that the server should run in order to perform the command.</summary>
        public Func<string[], SshConsole, int> Action { get { return action; } set { action=value; } }
        /// <summary>Gets or sets the exit code that should be returned to the client.</summary>
        public int ExitCode { get { return exitCode; } set { exitCode=value; } }
        /// <summary>Gets a value indicating whether the handler has written to the console output. This property is used by the server.</summary>
        internal bool HasWritten { get; private set; }

        /// <summary>Writes to the console output of the client.</summary>
        /// <param name="value">Value to write</param>
        public void Write (object value)
        {
            // The flag is set before the console call, so it stays true even if the call throws.
            // Nothing here ever sets it back to false.
            HasWritten=true;
            console.Attach(value);
        }
        /// <summary>Writes to the console output of the client.</summary>
        /// <param name="value">Value to write</param>
        public void WriteLine (object value)
        {
            HasWritten=true;
            console.Detach(value);
        }
        /// <summary>Writes to the console output of the client.</summary>
        /// <param name="format">Format</param>
        /// <param name="args">Format args</param>
        public void Write (string format,params object[] args)
        {
            HasWritten=true;
            console.WriteInfo(format,args);
        }
        /// <summary>Writes to the console output of the client.</summary>
        /// <param name="format">Format</param>
        /// <param name="args">Format args</param>
        public void WriteLine (string format,params object[] args)
        {
            HasWritten=true;
            console.WriteDebug(format,args);
        }
        /// <summary>Writes a newline to the console output.</summary>
        public void WriteLine ()
        {
            // This overload takes no value, yet it still marks the output as written.
            HasWritten=true;
            console.Flush();
        }
    }
}
