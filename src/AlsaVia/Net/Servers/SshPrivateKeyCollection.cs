/*
 * Holds the server's private host keys, indexed by key algorithm, so the collection keeps at most
 * one RSA key, one DSS key and one certificate. Add, Remove and Clear throw while IsReadOnly is
 * set, and only code inside the assembly can set or clear that flag. Contains, Count, CopyTo and
 * enumeration work on the stored values whatever the flag. Remove matches by reference, while
 * Contains uses the dictionary's default value comparison.
 */
using System;
using System.Collections.Generic;
using AlsaVia.Net.Protocols.Ssh;
using AlsaVia.Net.Protocols.Ssh.Packets;
using AlsaVia.Security;

namespace AlsaVia.Net.Servers
{
    public class SshPrivateKeyCollection : ICollection<SshPrivateKey>, IEnumerable<SshPrivateKey>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Keyed by algorithm, so adding a second key of the same kind throws instead of replacing
        /// the first.
        /// </summary>
        private readonly Dictionary<SshHostKeyAlgorithm, SshPrivateKey> keys;
        private bool readOnly;

        internal SshPrivateKeyCollection()
        {
            this.keys = new Dictionary<SshHostKeyAlgorithm, SshPrivateKey>();
        }

        /// <summary>
        /// Checks run in this order: null key, unsupported algorithm, read-only state, then a
        /// duplicate algorithm. A null key therefore throws ArgumentNullException even while the
        /// collection is read-only.
        /// </summary>
        public void Add(SshPrivateKey sshPrivateKey)
        {
            if (sshPrivateKey == null)
            {
				throw new ArgumentNullException("sshPrivateKey");
            }
            SshHostKeyAlgorithm keyAlgorithm = sshPrivateKey.KeyAlgorithm;
            if (((SshHostKeyAlgorithm.RSA != keyAlgorithm) && (SshHostKeyAlgorithm.DSS != keyAlgorithm)) && (SshHostKeyAlgorithm.Certificate != keyAlgorithm))
            {
                throw new ArgumentException("Only RSA keys, DSS keys and certificates are supported.");
            }
            if (this.readOnly)
            {
                throw new InvalidOperationException("Collection is read-only while the server is running.");
            }
            if (this.keys.ContainsKey(keyAlgorithm))
            {
                throw new InvalidOperationException(string.Format("Already contains a {0} key.", keyAlgorithm));
            }
            this.keys.Add(keyAlgorithm, sshPrivateKey);
        }

        /// <summary>
        /// Removes only the exact stored instance; a different key object with the same algorithm
        /// leaves the collection unchanged and returns false.
        /// </summary>
        public bool Remove(SshPrivateKey sshPrivateKey)
        {
            if (sshPrivateKey == null)
            {
                throw new ArgumentNullException("sshPrivateKey");
            }
            if (this.readOnly)
            {
                throw new InvalidOperationException("Collection is read-only while the server is running.");
            }
            SshHostKeyAlgorithm keyAlgorithm = sshPrivateKey.KeyAlgorithm;
            SshPrivateKey key;
            if (!this.keys.TryGetValue(keyAlgorithm, out key))
            {
                return false;
            }
            if (!ReferenceEquals(sshPrivateKey, key))
            {
                return false;
            }
            return this.keys.Remove(keyAlgorithm);
        }

        public void Clear()
        {
            if (this.readOnly)
            {
                throw new InvalidOperationException("Collection is read-only while the server is running.");
            }
            this.keys.Clear();
        }

        public bool Contains(SshPrivateKey sshPrivateKey)
        {
            if (sshPrivateKey == null)
            {
                throw new ArgumentNullException("sshPrivateKey");
            }
			return keys.ContainsValue(sshPrivateKey);
        }

        /// <summary>
        /// Copies the stored keys and does not check the read-only flag.
        /// </summary>
        void ICollection<SshPrivateKey>.CopyTo(SshPrivateKey[] array, int arrayIndex)
        {
            this.keys.Values.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return this.keys.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.readOnly;
            }
            // Only code inside the assembly can change this, which locks or unlocks Add, Remove
            // and Clear.
            internal set
            {
                this.readOnly = value;
            }
        }

        public IEnumerator<SshPrivateKey> GetEnumerator()
        {
            return this.keys.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
