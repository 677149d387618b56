/*
 * Holds Diffie-Hellman parameter sets grouped by key size, limited to multiples of 512 inside a
 * configurable range of 512 to 4096 bits. A request for a size with no entries generates a set and
 * stores it. A size with entries cycles through them using one counter shared by all sizes. The
 * supported-size list is rebuilt whenever the range changes, and every lookup and insert checks
 * the size against the current range.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Principal;
using AlsaVia.Security;

namespace AlsaVia.Net.Servers.Core
{
   public class DiffieHellmanParametersCache
   {
      private Int32 minKeySize;
      private Int32 maxKeySize;
      private Dictionary<Int32, List<DiffieHellmanParameters>> cache;
      private Int32[] supportedKeySizes;
      /// <summary>
      /// Round-robin counter shared across all key sizes and not reset by Clear, so the position
      /// within one size depends on requests for other sizes.
      /// </summary>
      private Int32 nextIndex;

      public DiffieHellmanParametersCache()
      {
         minKeySize = 512;
         maxKeySize = 4096;
         cache = new Dictionary<Int32, List<DiffieHellmanParameters>>();
         UpdateSupportedKeySizes();
      }

      /// <summary>
      /// Narrowing the range keeps cached entries of excluded sizes, but CheckKeySize then stops
      /// any request from reaching them.
      /// </summary>
      public void SetDiffieHellmanKeySizeRange(Int32 minKeySize, Int32 maxKeySize)
      {
         if (minKeySize < 512 || maxKeySize > 4096 || maxKeySize < minKeySize)
            throw new InvalidOperationException("Invalid key size range.");
         this.minKeySize = minKeySize;
         this.maxKeySize = maxKeySize;
         UpdateSupportedKeySizes();
      }

      public void GetDiffieHellmanKeySizeRange(out Int32 minKeySize, out Int32 maxKeySize)
      {
         minKeySize = this.minKeySize;
         maxKeySize = this.maxKeySize;
      }

      /// <summary>
      /// Filters the eight multiples of 512 from 512 to 4096; for a range of 1024 to 2048 this
      /// gives 1024, 1536 and 2048.
      /// </summary>
      private void UpdateSupportedKeySizes()
      {
         List<Int32> sizes = new List<Int32>();
         foreach (Int32 num in new Int32[] { 512, 1024, 1536, 2048, 2560, 3072, 3584, 4096 })
         {
            if (IsSupportedKeySize(num))
               sizes.Add(num);
         }
         supportedKeySizes = sizes.ToArray();
      }

      public Boolean IsSupportedKeySize(Int32 keySize)
      {
         // A nonzero low nine bits means the size is not a multiple of 512; for example, 1000 &
         // 511 is 488, so 1000 fails.
         if ((keySize & 511) != 0)
            return false;
         if (keySize < minKeySize)
            return false;
         if (keySize > maxKeySize)
            return false;
         return true;
      }

      /// <summary>
      /// Filters the cached supported list; with sizes 1024, 1536 and 2048 and minSize 1500, it
      /// returns 1536 and 2048.
      /// </summary>
      public Int32[] GetSupportedKeySizes(Int32 minSize)
      {
         List<Int32> sizes = new List<Int32>();
         for (Int32 i = 0; i < supportedKeySizes.Length; i++)
         {
            Int32 num = supportedKeySizes[i];
            if (num >= minSize)
               sizes.Add(num);
         }
         return sizes.ToArray();
      }

      private void CheckKeySize(Int32 keySize)
      {
         if ((keySize & 511) != 0)
            throw new InvalidOperationException("Key cache only supports key sizes that are multiple of 512.");
         if (keySize < minKeySize)
            throw new InvalidOperationException("Key is too short.");
         if (keySize > maxKeySize)
            throw new InvalidOperationException("Key is too long.");
      }

      public DiffieHellmanParameters GetDiffieHellmanParameters(Int32 keySize)
      {
         CheckKeySize(keySize);
         cache.TryGetValue(keySize, out List<DiffieHellmanParameters> entries);
         // On a miss, generates parameters and stores them through Add, which files them under the
         // key size measured on import, not under the requested keySize.
         if (entries == null)
         {
            DiffieHellmanParameters parameters = AsymmetricKeyAlgorithm.GenerateDiffieHellmanParameters(keySize);
            Add(parameters);
            return parameters;
         }
         List<DiffieHellmanParameters> list = entries;
         Int32 index;
         // Uses the old counter value and then increments it; with 3 entries and nextIndex at 4,
         // this returns entry 1 and leaves nextIndex at 5.
         nextIndex = (index = nextIndex) + 1;
         return list[index % entries.Count];
      }

      public void Clear()
      {
         cache.Clear();
      }

      /// <summary>
      /// Measures the key size by importing the parameters, so callers need not state the size;
      /// import failures surface as InvalidOperationException.
      /// </summary>
      public void Add(DiffieHellmanParameters parameters)
      {
         AsymmetricKeyAlgorithm algorithm = new AsymmetricKeyAlgorithm();
         try
         {
            algorithm.ImportKey(parameters);
         }
         catch (CryptographicException cryptographicException)
         {
            throw new InvalidOperationException("Key not supported.", cryptographicException);
         }
         Int32 keySize = algorithm.KeySize;
         AddToCache(parameters, keySize);
      }

      /// <summary>
      /// Checks the size against the current range before inserting, and creates the per-size list
      /// on first use; adding the same parameters twice stores them twice.
      /// </summary>
      internal void AddToCache(DiffieHellmanParameters parameters, Int32 keySize)
      {
         CheckKeySize(keySize);
         cache.TryGetValue(keySize, out List<DiffieHellmanParameters> entries);
         if (entries == null)
         {
            entries = new List<DiffieHellmanParameters>();
            cache.Add(keySize, entries);
         }
         entries.Add(parameters);
      }
   }
}
