/*
 * Parses the server's SSH_FXP_VERSION reply: type byte 2, the server's protocol version, then
 * name/value string pairs until no bytes remain. The pairs are stored as extensions. Parsing never
 * sets Variant, which starts at the enum default until a caller assigns it. GetExtensionNames and
 * GetExtension give access to the advertised extensions, and ToString summarises the version and
 * extension count.
 */
using AlsaVia.FileSystem;
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace AlsaVia.Net
{
    /// <summary>
    ///     SSH_FXP_VERSION
    /// </summary>
    internal class SftpVersionPacket : BinarySerializable
    {
        // Fields
        private readonly int _version;
        /// <summary>
        /// Written only through the Variant setter; nothing in this class derives it from the
        /// packet bytes.
        /// </summary>
        private ServerVariant _variant;
        /// <summary>
        /// Keys use the default string equality, so names that differ only in case are kept as
        /// separate entries.
        /// </summary>
        private readonly Hashtable _extensions = new Hashtable();

        // Methods
        public SftpVersionPacket(byte[] buffer, int offset, int length, Encoding encoding)
        {
            PacketReader reader = new PacketReader(buffer, offset, length, encoding);
            byte num = reader.ReadByte();
            if (num != 2)
            {
                throw new InvalidOperationException("Invalid message.");
            }
            // The uint is cast to int in an unchecked context, so a value above int.MaxValue would
            // become negative.
            this._version = (int) reader.ReadUInt32();
            // Each pass reads one name and then one value, so the pairs are consumed two strings
            // at a time until the buffer is exhausted.
            while (reader.Remaining > 0)
            {
                string name = reader.ReadString();
                string value = reader.ReadString();
                // When the same extension name appears more than once, the first value is kept.
                if (!this._extensions.ContainsKey(name))
                {
                    this._extensions.Add(name, value);
                }
            }
        }

        // Properties
        public ServerVariant Variant
        {
            get
            {
                return this._variant;
            }
            set
            {
                this._variant = value;
            }
        }

        public int Version
        {
            get
            {
                return this._version;
            }
        }

        // Methods
        public string[] GetExtensionNames()
        {
            // A Hashtable does not keep insertion order, so the returned names need not follow
            // wire order.
            string[] array = new string[this._extensions.Keys.Count];
            this._extensions.Keys.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Returns null for an extension the server did not advertise.
        /// </summary>
        public string GetExtension(string name)
        {
            return (this._extensions[name] as string);
        }

        public override string ToString()
        {
            CultureInfo invariantCulture = CultureInfo.InvariantCulture;
            string format = "SSH_FXP_VERSION ({0}, {1} extension{2})";
            // Chooses the plural suffix, so one extension prints "1 extension" and zero prints "0
            // extensions".
            object[] args = new object[] { this._version, this._extensions.Count, (this._extensions.Count != 1) ? "s" : "" };
            return string.Format(invariantCulture, format, args);
        }
    }
}
