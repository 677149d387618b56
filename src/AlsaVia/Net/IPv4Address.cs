/*
 * Holds an IPv4 address as four bytes, parsed from dotted text or built from a byte array.
 * Comparison runs byte by byte from the first dotted part, and Equals and GetHashCode rest on that
 * comparison. ToString prints the bytes back in dotted form.
 */
using System;
using System.Globalization;

namespace AlsaVia.Net
{
    internal class IPv4Address : System.IComparable
    {
        /// <summary>
        /// The internal constructor keeps the array it is given, while GetBytes hands out a clone.
        /// </summary>
        private readonly byte[] bytes;
        /// <summary>
        /// Left at its default of InterNetwork unless set.
        /// </summary>
        private IpAddressFamily addressFamily;

        internal IPv4Address(byte[] bytes) 
        {
            this.bytes = bytes;
        }

        public static readonly IPv4Address Broadcast = new IPv4Address(new byte[]{255, 255, 255, 255});
        public static IPv4Address Parse(string text)
        {
            IPv4Address result;
            // Turns a failed TryParse into FormatException.
            if ((!TryParse(text, out result)))
            {
                throw new System.FormatException("Invalid IP address.");
            }
            return result;
        }
        
        internal byte[] GetBytes()
        {
            return (byte[])bytes.Clone();
        }
        
        public IpAddressFamily AddressFamily
        {
            get
            {
                return addressFamily;
            }
            set
            {
                addressFamily = value;
            }
        }
        
        public static bool TryParse(string text, out IPv4Address address)
        {
            // The out address is assigned before any check, so it is non-null even when false is
            // returned. Its bytes may be partly filled, as with "10.x.1.2", where the first byte
            // is already 10.
            byte[] bytes = new byte[4];
            address = new IPv4Address(bytes);
            if ((text == null))
            {
                return false;
            }
            string[] array = text.Split(new char[]{ '.' }, StringSplitOptions.None);
            // Needs exactly four dot-separated parts, so "1.2.3" and "1.2.3.4.5" fail.
            if (array.Length != 4)
            {
                return false;
            }
            for (int i = 0; i < 4; i = i + 1)
            {
                byte value;
                // Each part must parse as a byte, so "256" fails.
                if ((!byte.TryParse(array[i], out value)))
                {
                    return false;
                }
                bytes[i] = value;
            }
            return true;
        }

        int System.IComparable.CompareTo(object obj)
        {
            IPv4Address other = (obj as IPv4Address);
            // A null or non-address object sorts as -1, so Equals returns false for it.
            if ((other == null))
            {
                return -1;
            }
            byte[] array = bytes;
            byte[] array2 = other.bytes;
            int num = array.Length.CompareTo(array2.Length);
            if ((num != 0))
            {
                return num;
            }
            int num2;
            for (num2 = 0; num2 < 4; num2 = num2 + 1)
            {
                num = array[num2].CompareTo(array2[num2]);
                if ((num != 0))
                {
                    break;
                }
            }
            return num;
        }
        
        public override int GetHashCode()
        {
            int num = 0;
            for (int i = 0; i < bytes.Length; i = i + 1)
            {
                num = (num << 2) ^ bytes[i];
            }
            return num;
        }
        
        public override bool Equals(object obj)
        {
            return ((System.IComparable)(this)).CompareTo(obj) == 0;
        }
        
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", new object[]
            {
                bytes[0],
                bytes[1],
                bytes[2],
                bytes[3]
            });
        }
    }
}
