/*
 * Pairs an IPv4Address with a port that must lie in 0 to 65535, built from a host name, a 32-bit
 * number or an existing address. Ordering compares the address first and then the port. Equals is
 * defined as a comparison result of zero, so it agrees with CompareTo. ToString gives
 * "address:port".
 */
using System;
using System.Globalization;

namespace AlsaVia.Net
{
    internal class IPEndPoint : EndPointBase, System.IComparable
    {
        private IPv4Address address;

        private int port;

        public IPEndPoint(Windows.Networking.HostName hostName, int port) 
        {
            // Parse throws FormatException when the canonical name is not four dotted numbers,
            // such as a DNS name or an IPv6 address.
            Address = IPv4Address.Parse(hostName.CanonicalName);
            SetPort(port);
        }
        
        public IPEndPoint(long address, int port) 
        {
            if (address < 0 || address > 4294967295L)
            {
                throw new System.ArgumentOutOfRangeException("address", "Address is out of range.");
            }
            byte[] bytes = new byte[4];
            bytes[0] = (byte)((address >> 0) & 255);
            bytes[1] = (byte)((address >> 8) & 255);
            bytes[2] = (byte)((address >> 16) & 255);
            bytes[3] = (byte)((address >> 24) & 255);
            Address = new IPv4Address(bytes);
            SetPort(port);
        }
        
        public IPEndPoint(IPv4Address address, int port) 
        {
            Address = address;
            SetPort(port);
        }
        
        public IPv4Address Address
        {
            get
            {
                return address;
            }
            private set
            {
                address = value;
            }
        }
        
        public int Port
        {
            get
            {
                return port;
            }
            private set
            {
                port = value;
            }
        }
        
        /// <summary>
        /// All constructors route the port through this check, so an out-of-range port never gets
        /// stored.
        /// </summary>
        private void SetPort(int value)
        {
            if (value < 0 || value > 65535)
            {
                throw new System.ArgumentOutOfRangeException("port", "Port is out of range.");
            }
            Port = value;
        }

        /// <summary>
        /// Fixed at InterNetwork whatever the address's own AddressFamily is.
        /// </summary>
        public IpAddressFamily AddressFamily
        {
            get
            {
                return IpAddressFamily.InterNetwork;
            }
        }

        int System.IComparable.CompareTo(object obj)
        {
            IPEndPoint other = (obj as IPEndPoint);
            // A null or non-endpoint object sorts as -1, so Equals returns false for it.
            if ((other == null))
            {
                return -1;
            }
            int num = ((System.IComparable)(Address)).CompareTo(other.Address);
            if ((num != 0))
            {
                return num;
            }
            return Port.CompareTo(other.Port);
        }
        
        public override int GetHashCode()
        {
            // XORs the port into the address hash, so endpoints that are equal under CompareTo
            // hash alike.
            return Address.GetHashCode() ^ Port;
        }
        
        public override bool Equals(object obj)
        {
            return ((System.IComparable)(this)).CompareTo(obj) == 0;
        }
        
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", new object[]
            {
                Address,
                Port
            });
        }
    }
}
