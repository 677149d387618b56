/*
 * Base for outgoing SSH messages: when notified with a buffer, a message writes its type byte and
 * then lets the subclass append its payload.
 */
using global::FileSystem;

namespace AlsaVia.Net.Protocols.Ssh.Packets {
    abstract class SshMessage : IRequestSink {
        MessageType messageType;

        /// <summary>
        /// Appends only the payload, because Notify has already written the type byte.
        /// </summary>
        protected abstract void WriteTo(ByteBuffer buffer);

        public SshMessage(MessageType messageType) {
            this.messageType = messageType;
        }

        public MessageType MessageType {
            get {
                return this.messageType;
            }
            set {
                this.messageType = value;
            }
        }

        void IRequestSink.Notify(ByteBuffer buffer) {
            // The type byte must come before the payload.
            buffer.WriteByte((byte)this.messageType);
            this.WriteTo(buffer);
        }

        /// <summary>
        /// Subclasses can override this to return false.
        /// </summary>
        public virtual bool IsReplyExpected {
            get {
                return true;
            }
        }
    }
}
