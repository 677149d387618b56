/*
 * Holds a keyboard-interactive info request: a name, an instruction, a language tag, and prompts
 * each paired with an echo flag. The buffer constructor parses an incoming request, while the
 * other constructor builds one for WriteTo to serialize. Prompts and echo flags are parallel
 * arrays, where index i of one matches index i of the other; both constructors keep the two
 * lengths equal.
 */
namespace AlsaVia.Net.Protocols.Ssh.Packets
{
    internal class UserAuthInfoRequest : SshMessage
    {
        private string name;

        private string instruction;

        private string language;

        private string[] prompts;

        private bool[] echos;

        public UserAuthInfoRequest(global::FileSystem.ByteBuffer buffer)
            : base(MessageType.UserAuthInfoRequest)
        {
            try
            {
                this.name = buffer.ReadString();
                this.instruction = buffer.ReadString();
                this.language = buffer.ReadString();
                // The count is read as a signed 32-bit value, so a wire count of 2^31 or more
                // comes out negative and is rejected before the loop.
                int count = buffer.ReadInt32();
                if (count < 0)
                {
                    throw new System.IO.InvalidDataException("Invalid number of prompts.");
                }

                System.Collections.Generic.List<string> promptList = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<bool> echoList = new System.Collections.Generic.List<bool>();
                // On the wire each prompt is followed by its own echo flag, so they are read in
                // pairs; a count of 0 yields two empty arrays.
                for (int i = 0; i < count; i++)
                {
                    promptList.Add(buffer.ReadString());
                    echoList.Add(buffer.ReadBoolean());
                }

                this.prompts = promptList.ToArray();
                this.echos = echoList.ToArray();
            }
            catch (System.Exception ex)
            {
                throw new SshException(
                    false, DisconnectReason.ProtocolError, "Error while parsing packet.", ex);
            }
        }

        public UserAuthInfoRequest(
            string name, string instruction, string[] prompts, bool[] echos)
            : base(MessageType.UserAuthInfoRequest)
        {
            this.name = name;
            this.instruction = instruction;
            this.language = "";
            this.prompts = prompts;
            this.echos = echos;
            // The lengths are compared after assignment, so a null array fails here with a
            // NullReferenceException rather than an SshException.
            if (this.prompts.Length != this.echos.Length)
            {
                throw new SshException(
                    false, DisconnectReason.ByApplication, "Number of prompts and echos mismatch.");
            }
        }

        protected override void WriteTo(global::FileSystem.ByteBuffer buffer)
        {
            buffer.WriteString(this.name);
            buffer.WriteString(this.instruction);
            // The language field is always written empty, whatever language holds.
            buffer.WriteString("");
            int count = this.prompts.Length;
            buffer.WriteUInt32((uint)count);
            for (int i = 0; i < count; i++)
            {
                string prompt = this.prompts[i];
                // A null prompt is written as an empty string.
                if (prompt == null)
                {
                    prompt = "";
                }

                buffer.WriteString(prompt);
                buffer.WriteBool(this.echos[i]);
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public string Instruction
        {
            get
            {
                return this.instruction;
            }
        }

        public string[] Prompts
        {
            get
            {
                return this.prompts;
            }
        }

        /// <summary>
        /// Returns the echo flags, one per prompt at the same index.
        /// </summary>
        public bool[] IsEnabled
        {
            get
            {
                return this.echos;
            }
        }
    }
}
