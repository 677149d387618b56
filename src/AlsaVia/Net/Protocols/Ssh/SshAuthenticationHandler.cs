/*
 * Base for an SSH authentication stage: ProcessPacket handles each packet, and CreateService
 * builds the service afterwards; Start does nothing by default and UserName defaults to null.
 */
using AlsaVia.Net.Protocols.Ssh.Packets;

namespace AlsaVia.Net.Protocols.Ssh
{
    internal abstract class SshAuthenticationHandler
    {
        public virtual void Start()
        {
        }

        public virtual string UserName
        {
            get
            {
                return null;
            }
        }

        public abstract bool ProcessPacket(MessageType messageType, global::FileSystem.ByteBuffer buffer);
		
        public abstract SshService CreateService();
    }
}
