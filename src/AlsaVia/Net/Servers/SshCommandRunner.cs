/*
 * Runs one named command inside a command session by passing its arguments and an SshConsole to a
 * handler delegate. The handler's return value becomes the exit status. An exception from the
 * handler is turned into a debug message and exit code 127. The console is built in the
 * constructor from the context's session and working directory, before Execute runs.
 */
using System;
using System.Security.Principal;
using AlsaVia.Commands;
using AlsaVia.Net.Protocols;
using global::FileSystem;

namespace AlsaVia.Net.Servers
{
   internal class SshCommandRunner : CommandSession
   {
      private readonly ICommandContext context;
      private readonly String commandName;
      private readonly String[] arguments;
      private readonly IProtocolSession session;
      private readonly String workingDirectory;
      private readonly IFileSystem fileSystem;
      private String errorMessage;
      private Int32 exitCode;
      private SshConsole console;
      private Func<String[], SshConsole, Int32> handler;

      public SshCommandRunner(ICommandContext commandContext, String name, String[] args, Func<String[], SshConsole, Int32> commandHandler) : base(commandContext)
      {
         context = commandContext;
         commandName = name;
         arguments = args;
         session = commandContext.Session;
         handler = commandHandler;
         workingDirectory = commandContext.WorkingDirectory;
         fileSystem = commandContext.FileSystem;
         console = new SshConsole(this, session, workingDirectory);
      }

      protected override void Execute()
      {
         try
         {
            // The handler's return value is used as the exit code as is, so 0 means success unless
            // an error message is set.
            exitCode = handler(arguments, console);
         }
         catch (Exception exception)
         {
            // Trailing spaces, newlines and periods are trimmed from the exception message, so
            // "Not found.\n" becomes "error in `cmd': Not found".
            errorMessage = "error in `" + commandName + "': " + exception.Message.TrimEnd(' ', '\n', '.');
            exitCode = 127;
         }
         // Logs the message and keeps a nonzero exit code whenever an error was recorded, so a
         // failed run never reports status 0.
         if (errorMessage != null)
         {
            WriteDebug("{0}: {1}", commandName, errorMessage);
            if (exitCode == 0)
               exitCode = 127;
         }
         SetExitStatus(exitCode);
      }
   }
}
