/*
 * Reads a time server's reply in the RFC 868 Time protocol as a four-byte big-endian count of
 * seconds since 1900 UTC and returns it as local time; the base class supplies the connection and
 * the TCP or UDP choice.
 */
using System;

namespace AlsaVia.Net
{
    public class Time : TimeBase
    {
        public const int DefaultPort = 37;

        private const int ResponseLength = 4;

        public Time(string serverName)
            : this(serverName, 37)
        {
        }

        public Time(string serverName, int serverPort)
            : base(serverName, serverPort)
        {
        }

        public bool UseTcp
        {
            get
            {
                return base.UseTcp;
            }
            set
            {
                base.UseTcp = value;
            }
        }

        internal override DateTime ParseTimeResponse(SocketChannel channel)
        {
            byte[] array = new byte[4];
            int num = ReceivePacket(channel, array, null);
            // A reply shorter than four bytes cannot hold a full timestamp, so it is rejected.
            if (num < 4)
            {
                throw CreateException("Time response was too short.", null);
            }
            uint seconds = ReadBigEndianUInt32(array);
            // A value of 86400 gives 2 January 1900 UTC, which is then converted to local time.
            return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }

        private uint ReadBigEndianUInt32(byte[] data)
        {
            // Puts the first byte highest, so the bytes 00 00 01 00 give 256.
            return data[3] | ((uint)data[2] << 8) | ((uint)data[1] << 16) | ((uint)data[0] << 24);
        }
    }
}
