/*
 * Computes a one-time password: the lowercased seed followed by the password, as Latin-1 bytes, is
 * hashed sequence+1 times, each round folding the hash to 8 bytes, and the final 8 bytes are
 * returned as 16 lowercase hex digits.
 */
using AlsaVia.Security;
using System;
using System.Globalization;

namespace AlsaVia.Net;

internal class OtpCalculator
{
  public static string ComputeOtp(
    HashingAlgorithm algorithm,
    int sequence,
    string password,
    string seed)
  {
    byte[] bytes1 = System.Text.Encoding.Latin1.GetBytes(password);
    byte[] bytes2 = System.Text.Encoding.Latin1.GetBytes(seed.ToLower(CultureInfo.InvariantCulture));
    byte[] numArray1 = new byte[bytes2.Length + bytes1.Length];
    bytes2.CopyTo((Array) numArray1, 0);
    bytes1.CopyTo((Array) numArray1, bytes2.Length);
    byte[] numArray2 = numArray1;
    for (int index1 = 0; index1 <= sequence; ++index1)
    {
      IHashTransform transform = algorithm.CreateTransform();
      transform.Process(numArray2, 0, numArray2.Length);
      byte[] numArray3 = transform.GetHash();
      numArray2 = new byte[8];
      // Folds the hash by XORing bytes 0-7 with bytes 8-15, so the hash must be at least 16 bytes;
      // each later round hashes only these 8 bytes.
      for (int index2 = 0; index2 < 8; ++index2)
        numArray2[index2] = (byte) ((uint) numArray3[index2] ^ (uint) numArray3[index2 + 8]);
    }
    return BitConverter.ToString(numArray2).Replace("-", "").ToLower(CultureInfo.InvariantCulture);
  }
}
