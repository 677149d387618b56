/*
 * Turns the generic Server into a file server. Each FileServerProtocol value maps to a new module
 * (SFTP, SCP, shell or tunneling), which is then bound. The server pushes the SSH parameters and
 * the Diffie-Hellman cache from its settings into each SshSubsystemHost. It also raises events for
 * downloads, uploads, path authorization, shell commands and tunnel requests. The settings object
 * keeps a reference back to this server, so replacing SshParameters or the cache calls
 * ApplySshSettingsToModules and reaches hosts that are already bound. Internal helpers supply
 * shell information, a file system and per-protocol encodings.
 */
namespace AlsaVia.Net.Servers
{
    using AlsaVia.Net.Protocols;
    using AlsaVia.Net.Servers.Core;
    using global::FileSystem;
    using System;
    using System.Net;
    using System.Text;

    public class FileServer : Server
    {
        private readonly FileServerSettings settings;
        private readonly FileServerUserCollection users;

        /// <summary>
        /// The settings instance is kept in the typed field and is also assigned to base.Settings,
        /// so both views refer to the same object. The user collection is built over
        /// base.IDictionary_0, so users added through Users go into that dictionary.
        /// </summary>
        public FileServer()
        {
            AssemblyVersionHelper.smethod_7();
            settings = new FileServerSettings(this);
            base.Settings = settings;

            users = new FileServerUserCollection(base.IDictionary_0);
        }

        /// <summary>
        /// Every call returns a new module instance. An enum value outside the four cases, such as
        /// an integer cast to FileServerProtocol, reaches the throw. The exception names "module"
        /// to match the parameter name of the public Bind overloads.
        /// </summary>
        private static ServerModule CreateModule(FileServerProtocol protocol)
        {
            switch (protocol)
            {
                case FileServerProtocol.Sftp:
                    return new SftpModule();

                case FileServerProtocol.Scp:
                    return new ScpModule();

                case FileServerProtocol.Shell:
                    return new ShellModule();

                case FileServerProtocol.Tunneling:
                    return new TunnelingModule();
            }

            throw ArgumentErrors.ArgumentOutOfRange("module", protocol, "Invalid module.");
        }

        /// <summary>
        /// Each Bind overload converts the protocol to a module first and then forwards to the
        /// matching base Bind. An invalid protocol therefore throws before anything is bound.
        /// </summary>
        public void Bind(FileServerProtocol module)
        {
            Bind(CreateModule(module));
        }

        public void Bind(int port, FileServerProtocol module)
        {
            Bind(port, CreateModule(module));
        }

        public void Bind(IPEndPoint endPoint, FileServerProtocol module)
        {
            Bind(endPoint, CreateModule(module));
        }

        /// <summary>
        /// Hosts that are not SshSubsystemHost are skipped. SSH hosts receive the current
        /// SshParameters and Diffie-Hellman cache from settings, the same pair that
        /// ApplySshSettingsToModules assigns.
        /// </summary>
        internal override void ApplyHostSettings(ServerModuleHost moduleHost)
        {
            SshSubsystemHost host = moduleHost as SshSubsystemHost;

            if (host == null)
            {
                return;
            }

            host.SshOptions = settings.SshParameters;
            host.DiffieHellmanCache = settings.DiffieHellmanParametersCache;
        }

        /// <summary>
        /// Backing delegate for FileDownloaded; it is null while no handler is subscribed.
        /// </summary>
        private EventHandler<FileTransferredEventArgs> fileDownloaded;

        /// <summary>
        /// The add and remove accessors use a compare-exchange loop. Each pass builds a new
        /// delegate from the current one and stores it only if the field still holds that current
        /// value. If another thread changed the field in between, the value returned by
        /// CompareExchange becomes the new starting point and the loop runs again, so concurrent
        /// subscriptions are not lost. Every event below uses the same pattern.
        /// </summary>
        public event EventHandler<FileTransferredEventArgs> FileDownloaded
        {
            add
            {
                EventHandler<FileTransferredEventArgs> oldEvent = fileDownloaded;
                EventHandler<FileTransferredEventArgs> comparand = null;
                do
                {
                    comparand = oldEvent;
                    // Delegate.Combine with a null comparand returns value itself, and combining
                    // with a null value leaves the list unchanged.
                    EventHandler<FileTransferredEventArgs> newEvent = (EventHandler<FileTransferredEventArgs>)Delegate.Combine(comparand, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange<EventHandler<FileTransferredEventArgs>>(ref fileDownloaded, newEvent, comparand);
                }
                while (oldEvent != comparand);
            }
            remove
            {
                EventHandler<FileTransferredEventArgs> oldEvent = fileDownloaded;
                EventHandler<FileTransferredEventArgs> comparand = null;
                do
                {
                    comparand = oldEvent;
                    // Delegate.Remove drops the last matching occurrence of value. Removing the
                    // only handler leaves null, which the On* method treats as having no
                    // subscribers.
                    EventHandler<FileTransferredEventArgs> newEvent = (EventHandler<FileTransferredEventArgs>)Delegate.Remove(comparand, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange<EventHandler<FileTransferredEventArgs>>(ref fileDownloaded, newEvent, comparand);
                }
                while (oldEvent != comparand);
            }
        }

        /// <summary>
        /// The field is copied to a local before the null test, so a handler removed on another
        /// thread between the test and the call cannot cause a null invocation. Handlers run
        /// synchronously in subscription order with this server as sender. An exception from one
        /// handler stops the later ones and propagates to the caller.
        /// </summary>
        internal virtual void OnFileDownloaded(FileTransferredEventArgs e)
        {
            EventHandler<FileTransferredEventArgs> handler = fileDownloaded;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }

        private EventHandler<FileTransferredEventArgs> fileUploaded;
        public event EventHandler<FileTransferredEventArgs> FileUploaded
        {
            add
            {
                EventHandler<FileTransferredEventArgs> oldEvent = fileUploaded;
                EventHandler<FileTransferredEventArgs> comparand = null;

                do
                {
                    comparand = oldEvent;
                    EventHandler<FileTransferredEventArgs> newEvent = (EventHandler<FileTransferredEventArgs>)Delegate.Combine(comparand, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange<EventHandler<FileTransferredEventArgs>>(ref fileUploaded, newEvent, comparand);
                }
                while (oldEvent != comparand);
            }
            remove
            {
                EventHandler<FileTransferredEventArgs> oldEvent = fileUploaded;
                EventHandler<FileTransferredEventArgs> comparand = null;
                do
                {
                    comparand = oldEvent;
                    EventHandler<FileTransferredEventArgs> newEvent = (EventHandler<FileTransferredEventArgs>)Delegate.Remove(comparand, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange<EventHandler<FileTransferredEventArgs>>(ref fileUploaded, newEvent, comparand);
                }
                while (oldEvent != comparand);
            }
        }

        /// <summary>
        /// Same copy-then-invoke pattern as OnFileDownloaded.
        /// </summary>
        internal virtual void OnFileUploaded(FileTransferredEventArgs e)
        {
            EventHandler<FileTransferredEventArgs> handler = fileUploaded;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }

        /// <summary>
        /// Reports whether any upload handler is subscribed at the moment of the read; a handler
        /// can be added or removed right afterwards.
        /// </summary>
        internal Boolean HasFileUploadedHandlers
        {
            get { return (fileUploaded != null); }
        }

        /// <summary>
        /// Backing delegate for PathAccessAuthorization, maintained with the same compare-exchange
        /// loop.
        /// </summary>
        private EventHandler<PathAccessAuthorizationEventArgs> pathAccessAuthorization;
        public event EventHandler<PathAccessAuthorizationEventArgs> PathAccessAuthorization
        {
            add
            {
                EventHandler<PathAccessAuthorizationEventArgs> oldEvent = pathAccessAuthorization;
                EventHandler<PathAccessAuthorizationEventArgs> comparand = null;

                do
                {
                    comparand = oldEvent;
                    EventHandler<PathAccessAuthorizationEventArgs> newEvent = (EventHandler<PathAccessAuthorizationEventArgs>)Delegate.Combine(comparand, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange<EventHandler<PathAccessAuthorizationEventArgs>>(ref pathAccessAuthorization, newEvent, comparand);
                }
                while (oldEvent != comparand);
            }
            remove
            {
                EventHandler<PathAccessAuthorizationEventArgs> oldEvent = pathAccessAuthorization;
                EventHandler<PathAccessAuthorizationEventArgs> comparand = null;
                do
                {
                    comparand = oldEvent;
                    EventHandler<PathAccessAuthorizationEventArgs> newEvent = (EventHandler<PathAccessAuthorizationEventArgs>)Delegate.Remove(comparand, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange<EventHandler<PathAccessAuthorizationEventArgs>>(ref pathAccessAuthorization, newEvent, comparand);
                }
                while (oldEvent != comparand);
            }
        }

        /// <summary>
        /// Handlers receive the same e instance in subscription order, with the server as sender.
        /// </summary>
        internal virtual void OnPathAccessAuthorization(PathAccessAuthorizationEventArgs e)
        {
            EventHandler<PathAccessAuthorizationEventArgs> handler = pathAccessAuthorization;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }

        /// <summary>
        /// Backing delegate for ShellCommand, maintained with the same compare-exchange loop.
        /// </summary>
        private EventHandler<ShellCommandEventArgs> shellCommand;
        public event EventHandler<ShellCommandEventArgs> ShellCommand
        {
            add
            {
                EventHandler<ShellCommandEventArgs> oldEvent = shellCommand;
                EventHandler<ShellCommandEventArgs> comparand = null;
                do
                {
                    comparand = oldEvent;
                    EventHandler<ShellCommandEventArgs> newEvent = (EventHandler<ShellCommandEventArgs>)Delegate.Combine(comparand, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange<EventHandler<ShellCommandEventArgs>>(ref shellCommand, newEvent, comparand);
                }
                while (oldEvent != comparand);
            }
            remove
            {
                EventHandler<ShellCommandEventArgs> oldEvent = shellCommand;
                EventHandler<ShellCommandEventArgs> comparand = null;
                do
                {
                    comparand = oldEvent;
                    EventHandler<ShellCommandEventArgs> newEvent = (EventHandler<ShellCommandEventArgs>)Delegate.Remove(comparand, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange<EventHandler<ShellCommandEventArgs>>(ref shellCommand, newEvent, comparand);
                }
                while (oldEvent != comparand);
            }
        }

        internal virtual void OnShellCommand(ShellCommandEventArgs e)
        {
            EventHandler<ShellCommandEventArgs> handler = shellCommand;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }

        /// <summary>
        /// Backing delegate for TunnelRequested, maintained with the same compare-exchange loop.
        /// </summary>
        private EventHandler<TunnelRequestedEventArgs> tunnelRequested;
        public event EventHandler<TunnelRequestedEventArgs> TunnelRequested
        {
            add
            {
                EventHandler<TunnelRequestedEventArgs> oldEvent = tunnelRequested;
                EventHandler<TunnelRequestedEventArgs> comparand = null;
                do
                {
                    comparand = oldEvent;
                    EventHandler<TunnelRequestedEventArgs> newEvent = (EventHandler<TunnelRequestedEventArgs>)Delegate.Combine(comparand, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange<EventHandler<TunnelRequestedEventArgs>>(ref tunnelRequested, newEvent, comparand);
                }
                while (oldEvent != comparand);
            }
            remove
            {
                EventHandler<TunnelRequestedEventArgs> oldEvent = tunnelRequested;
                EventHandler<TunnelRequestedEventArgs> comparand = null;
                do
                {
                    comparand = oldEvent;
                    EventHandler<TunnelRequestedEventArgs> newEvent = (EventHandler<TunnelRequestedEventArgs>)Delegate.Remove(comparand, value);
                    oldEvent = System.Threading.Interlocked.CompareExchange<EventHandler<TunnelRequestedEventArgs>>(ref tunnelRequested, newEvent, comparand);
                }
                while (oldEvent != comparand);
            }
        }

        /// <summary>
        /// Unlike the other On* methods this one is not virtual, so a subclass cannot override it.
        /// </summary>
        internal void OnTunnelRequested(TunnelRequestedEventArgs e)
        {
            EventHandler<TunnelRequestedEventArgs> handler = tunnelRequested;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }

        /// <summary>
        /// Both values are read once before the loop, so every SSH host in base.Hosts gets the same
        /// pair; other host types are left alone. The SshParameters and
        /// DiffieHellmanParametersCache setters in FileServerSettings call this method.
        /// </summary>
        internal void ApplySshSettingsToModules()
        {
            SshParameters sshparameters = settings.SshParameters;
            DiffieHellmanParametersCache diffieHellmanParametersCache = settings.DiffieHellmanParametersCache;

            foreach (ServerModuleHost host in base.Hosts)
            {
                SshSubsystemHost subsystemHost = host as SshSubsystemHost;
                if (subsystemHost != null)
                {
                    subsystemHost.SshOptions = sshparameters;
                    subsystemHost.DiffieHellmanCache = diffieHellmanParametersCache;
                }
            }
        }

        /// <summary>
        /// Only HostName and SystemVersion have fallbacks; the other fields return the setting as
        /// stored, which may be null. A field outside the six cases returns null. For example, with
        /// ShellHostName left null the HostName case returns the local machine name from
        /// Dns.GetHostName().
        /// </summary>
        internal String GetShellInfo(ShellInfoField field)
        {
            switch (field)
            {
                case ShellInfoField.ShellName:
                    return settings.ShellName;

                case ShellInfoField.HostName:
                    return (settings.ShellHostName ?? System.Net.Dns.GetHostName());

                case ShellInfoField.SystemType:
                    return settings.ShellSystemType;

                case ShellInfoField.SystemVersion:
                    // GetType() gives the runtime type, so for a subclass of FileServer the
                    // derived type is passed to GetVersion.
                    return (settings.ShellSystemVersion ?? AssemblyVersionHelper.GetVersion(GetType()).ToString());

                case ShellInfoField.WelcomeMessage:
                    return settings.ShellWelcomeMessage;

                case ShellInfoField.Prompt:
                    return settings.ShellPrompt;
            }
            return null;
        }

        public FileServerSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// The Windows file system is used only when running on Windows and UseNativeFilesystem is
        /// true; the latter defaults to true. For example, on Linux with UseNativeFilesystem true
        /// this still returns a ManagedFileSystem. Each call creates a new instance.
        /// </summary>
        internal IFileSystem CreateFileSystem()
        {
            if (!AssemblyVersionHelper.IsNotWindows && settings.UseNativeFilesystem)
            {
                return new WindowsFileSystem();
            }

            return new ManagedFileSystem();
        }

        /// <summary>
        /// SFTP uses SftpEncoding (UTF-8 by default), and SCP and Shell share ShellEncoding. Any
        /// other protocol, such as Tunneling, falls through to ISO-8859-1, a single-byte encoding
        /// that maps each byte 0–255 to the code point of the same number.
        /// </summary>
        internal Encoding GetEncoding(FileServerProtocol protocol)
        {
            switch (protocol)
            {
                case FileServerProtocol.Sftp:
                    return settings.SftpEncoding;

                case FileServerProtocol.Scp:
                case FileServerProtocol.Shell:
                    return settings.ShellEncoding;
            }

            return Encoding.GetEncoding("iso-8859-1");
        }

        public FileServerUserCollection Users
        {
            get { return users; }
        }
    }
}
