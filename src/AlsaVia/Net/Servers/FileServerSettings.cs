/*
 * Extends ServerSettings with file-server options: the protocol encodings, a native file system
 * switch, shell information strings, a hidden-items flag, SSH parameters and a Diffie-Hellman
 * parameter cache. It keeps a reference to the owning FileServer so that replacing the SSH
 * parameters or the cache immediately updates the bound hosts. The constructor seeds the cache
 * from pairs of byte blocks whose prime size fits the range the cache accepts. Both encodings are
 * limited to single-byte encodings or UTF-8.
 */
namespace AlsaVia.Net.Servers
{
    using AlsaVia.Net.Servers.Core;
    using System;
    using System.Text;

    public class FileServerSettings : ServerSettings
    {
        private readonly FileServer server;
        private SshParameters sshParameters;
        private DiffieHellmanParametersCache diffieHellmanParametersCache;
        private Encoding shellEncoding;
        private Encoding sftpEncoding;
        private Boolean useNativeFilesystem;
        private String shellHostName;
        private String shellWelcomeMessage;
        private String shellPrompt;
        private String shellName;
        private String shellSystemType;
        private String shellSystemVersion;
        private Boolean showHiddenItems;

        /// <summary>
        /// The SSH parameters and the cache are written to their fields rather than through the
        /// setters. The setters call server.ApplySshSettingsToModules, which reads the server's
        /// settings field, and that field is not yet assigned while this constructor runs inside
        /// the FileServer constructor.
        /// </summary>
        internal FileServerSettings(FileServer owner)
        {
            server = owner;
            sshParameters = new SshParameters();
            diffieHellmanParametersCache = new DiffieHellmanParametersCache();

            UseNativeFilesystem = true;

            // Encoding.Default is kept only if IsSupportedEncoding accepts it. A multi-byte
            // default code page falls back to UTF-8.
            ShellEncoding = (IsSupportedEncoding(Encoding.Default) ? Encoding.Default : Encoding.UTF8);
            SftpEncoding = Encoding.UTF8;

            ShowHiddenItems = true;

            Security.DiffieHellmanParameters dhParams = new Security.DiffieHellmanParameters();
            Int32 minSize, maxSize;
            diffieHellmanParametersCache.GetDiffieHellmanKeySizeRange(out minSize, out maxSize);

            // EmptyPlaceholder.Blocks is read as pairs: the even index is the prime and the next
            // index is the generator.
            for (Int32 i = 0; i < EmptyPlaceholder.Blocks.Length; i += 2)
            {
                Byte[] p = EmptyPlaceholder.Blocks[i];
                Byte[] g = EmptyPlaceholder.Blocks[i + 1];
                // The size in bits is the prime's byte length times 8; for example, a 256-byte
                // prime gives 2048 bits. It is cached only if it lies within the inclusive range
                // from GetDiffieHellmanKeySizeRange.
                Int32 size = p.Length * 8;

                if ((size >= minSize) && (size <= maxSize))
                {
                    dhParams.P = p;
                    dhParams.G = g;

                    diffieHellmanParametersCache.AddToCache(dhParams, size);
                }
            }
        }

        public Boolean UseNativeFilesystem
        {
            get { return useNativeFilesystem; }
            set { useNativeFilesystem = value; }
        }

        public String ShellHostName
        {
            get { return shellHostName; }
            set { shellHostName = value; }
        }

        public String ShellWelcomeMessage
        {
            get { return shellWelcomeMessage; }
            set { shellWelcomeMessage = value; }
        }

        public String ShellPrompt
        {
            get { return shellPrompt; }
            set { shellPrompt = value; }
        }

        public String ShellName
        {
            get { return shellName; }
            set { shellName = value; }
        }

        public String ShellSystemType
        {
            get { return shellSystemType; }
            set { shellSystemType = value; }
        }

        public String ShellSystemVersion
        {
            get { return shellSystemVersion; }
            set { shellSystemVersion = value; }
        }

        public Boolean ShowHiddenItems
        {
            get { return showHiddenItems; }
            set { showHiddenItems = value; }
        }

        /// <summary>
        /// A null value throws ArgumentNullException, and an encoding rejected by
        /// IsSupportedEncoding throws NotSupportedException; in both cases the previous value is
        /// kept.
        /// </summary>
        public Encoding ShellEncoding
        {
            get { return shellEncoding; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (!IsSupportedEncoding(value))
                {
                    throw new NotSupportedException("Specified charset is not supported.");
                }

                shellEncoding = value;
            }
        }

        /// <summary>
        /// Accepts any single-byte encoding, or UTF-8 identified by its code page. For example,
        /// Encoding.ASCII passes because it is single-byte, while Encoding.Unicode (UTF-16) fails
        /// on both tests.
        /// </summary>
        private static Boolean IsSupportedEncoding(Encoding encoding)
        {
            return (encoding.IsSingleByte || encoding.CodePage == Encoding.UTF8.CodePage);
        }

        public Encoding SftpEncoding
        {
            get { return sftpEncoding; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (!IsSupportedEncoding(value))
                {
                    throw new NotSupportedException("Specified charset is not supported.");
                }

                sftpEncoding = value;
            }
        }

        /// <summary>
        /// The cast to object makes the null test a reference comparison that ignores any
        /// overloaded == on SshParameters. Each accepted set pushes the new value to every bound
        /// SSH host through the owning server.
        /// </summary>
        public SshParameters SshParameters
        {
            get
            {
                return sshParameters;
            }
            set
            {
                if ((object)value == null)
                {
                    throw new ArgumentNullException("value");
                }

                sshParameters = value;
                server.ApplySshSettingsToModules();
            }
        }

        /// <summary>
        /// A non-null value replaces the cache and is pushed to every bound SSH host through the
        /// owning server.
        /// </summary>
        public DiffieHellmanParametersCache DiffieHellmanParametersCache
        {
            get { return diffieHellmanParametersCache; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                diffieHellmanParametersCache = value;
                server.ApplySshSettingsToModules();
            }
        }
    }
}
