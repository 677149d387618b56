namespace AlsaVia.Security
{
  /// <summary>
  /// Represents the SHA512 family of hashing algorithms.
  /// </summary>
  class Sha512Core : BlockHashCore
  {
    // hash values
    ulong h0;
    ulong h1;
    ulong h2;
    ulong h3;
    ulong h4;
    ulong h5;
    ulong h6;
    ulong h7;

    // working variables for transform
    ulong[] w;

    bool is512;
    int hashSize;

    /// <summary>
    /// Instantiates a new 512-bit or 384-bit SHA2 hashing algorithm.
    /// </summary>
    /// <param name="b">true for 512, false for 384.</param>
    public Sha512Core(bool b)
    {
      // The flag selects the output length and the initial hash values in Reset, so it is set
      // before Reset is called.
      is512 = b;

      hashSize = b ? 512 : 384;

      // One word per round: 16 are read from the block and 64 are expanded in ProcessBlock.
      w = new ulong[80];

      Reset();
    }

    /// <summary>
    /// One constant per round, indexed by the same i as w, so its length must stay 80.
    /// </summary>
    static ulong[] k = {
      0x428A2F98D728AE22, 0x7137449123EF65CD, 0xB5C0FBCFEC4D3B2F, 0xE9B5DBA58189DBBC,
      0x3956C25BF348B538, 0x59F111F1B605D019, 0x923F82A4AF194F9B, 0xAB1C5ED5DA6D8118,
      0xD807AA98A3030242, 0x12835B0145706FBE, 0x243185BE4EE4B28C, 0x550C7DC3D5FFB4E2,
      0x72BE5D74F27B896F, 0x80DEB1FE3B1696B1, 0x9BDC06A725C71235, 0xC19BF174CF692694,
      0xE49B69C19EF14AD2, 0xEFBE4786384F25E3, 0x0FC19DC68B8CD5B5, 0x240CA1CC77AC9C65,
      0x2DE92C6F592B0275, 0x4A7484AA6EA6E483, 0x5CB0A9DCBD41FBD4, 0x76F988DA831153B5,
      0x983E5152EE66DFAB, 0xA831C66D2DB43210, 0xB00327C898FB213F, 0xBF597FC7BEEF0EE4,
      0xC6E00BF33DA88FC2, 0xD5A79147930AA725, 0x06CA6351E003826F, 0x142929670A0E6E70,
      0x27B70A8546D22FFC, 0x2E1B21385C26C926, 0x4D2C6DFC5AC42AED, 0x53380D139D95B3DF,
      0x650A73548BAF63DE, 0x766A0ABB3C77B2A8, 0x81C2C92E47EDAEE6, 0x92722C851482353B,
      0xA2BFE8A14CF10364, 0xA81A664BBC423001, 0xC24B8B70D0F89791, 0xC76C51A30654BE30,
      0xD192E819D6EF5218, 0xD69906245565A910, 0xF40E35855771202A, 0x106AA07032BBD1B8,
      0x19A4C116B8D2D0C8, 0x1E376C085141AB53, 0x2748774CDF8EEB99, 0x34B0BCB5E19B48A8,
      0x391C0CB3C5C95A63, 0x4ED8AA4AE3418ACB, 0x5B9CCA4F7763E373, 0x682E6FF3D6B2B8A3,
      0x748F82EE5DEFB2FC, 0x78A5636F43172F60, 0x84C87814A1F0AB72, 0x8CC702081A6439EC,
      0x90BEFFFA23631E28, 0xA4506CEBDE82BDE9, 0xBEF9A3F7B2C67915, 0xC67178F2E372532B,
      0xCA273ECEEA26619C, 0xD186B8C721C0C207, 0xEADA7DD6CDE0EB1E, 0xF57D4F7FEE6ED178,
      0x06F067AA72176FBA, 0x0A637DC5A2C898A6, 0x113F9804BEF90DAE, 0x1B710B35131C471B,
      0x28DB77F523047D84, 0x32CAAB7B40C72493, 0x3C9EBE0A15C9BEBC, 0x431D67C49C100D4C,
      0x4CC5D4BECB3E42B6, 0x597F299CFC657E2A, 0x5FCB6FAB3AD6FAEC, 0x6C44198C4A475817
    };

    public override int HashSize
    {
      get { return hashSize; }
    }

    protected override int BlockSize
    {
      // 128 bytes is exactly the 16 big-endian 64-bit words that ProcessBlock reads.
      get { return 128; }
    }

    protected override int PadLengthBytes
    {
      // SHA-512 padding ends with a 128-bit message length, hence 16 bytes.
      get { return 16; }
    }

    /// <summary>
    /// Obtains the output hash for this instance.
    /// </summary>
    /// <returns>A byte array containing the hash.</returns>
    protected override byte[] GetFinalHash()
    {
      // output bytes are taken from the new hash values

      byte[] retVal = new byte[HashSize / 8];

      method_1(retVal, 00, h0);
      method_1(retVal, 08, h1);
      method_1(retVal, 16, h2);
      method_1(retVal, 24, h3);
      method_1(retVal, 32, h4);
      method_1(retVal, 40, h5);

      // A 384-bit output is 48 bytes (384 / 8), room for h0 through h5 only. h6 and h7 are
      // computed but never emitted.
      if (is512)
      { // SHA512
        method_1(retVal, 48, h6);
        method_1(retVal, 56, h7);
      }

      return retVal;
    }

    private ulong ReadUInt64(byte[] data, ref int offset)
    {
      // Each byte is widened to ulong before shifting. An int shift count is taken modulo 32, so
      // shifting an int by 56 would shift by only 24. The last byte needs no shift and is widened
      // by the OR. Reads 8 bytes big-endian and advances offset by 8.
      return ((ulong)(data[offset++]) << 56) |
                    ((ulong)(data[offset++]) << 48) |
                    ((ulong)(data[offset++]) << 40) |
                    ((ulong)(data[offset++]) << 32) |
                    ((ulong)(data[offset++]) << 24) |
                    ((ulong)(data[offset++]) << 16) |
                    ((ulong)(data[offset++]) << 8) |
                    ((data[offset++]));
    }

    /// <summary>
    /// Resets this instance to its initial state.
    /// </summary>
    public override void Reset()
    {
      base.Reset();

      // clear the temporary data store
      System.Array.Clear(w, 0, w.Length);

      // Both branches assign all eight values, so no hash state from a previous message survives a
      // Reset.
      if (is512)
      { //             the initial hash values
        //           first 64 bits of the fractional parts of the
        //         square roots of the first 8 primes
        h0 = 0x6A09E667F3BCC908;
        h1 = 0xBB67AE8584CAA73B;
        h2 = 0x3C6EF372FE94F82B;
        h3 = 0xA54FF53A5F1D36F1;
        h4 = 0x510E527FADE682D1;
        h5 = 0x9B05688C2B3E6C1F;
        h6 = 0x1F83D9ABFB41BD6B;
        h7 = 0x5BE0CD19137E2179;
      }
      else
      {
        //             the initial hash values
        //           first 64 bits of the fractional parts of the
        //         square roots of the ninth through sixteenth primes
        h0 = 0xCBBB9D5DC1059ED8;
        h1 = 0x629A292A367CD507;
        h2 = 0x9159015A3070DD17;
        h3 = 0x152FECD8F70E5939;
        h4 = 0x67332667FFC00B31;
        h5 = 0x8EB44A8768581511;
        h6 = 0xDB0C2E0D64F98FA7;
        h7 = 0x47B5481DBEFA4FA4;
      }
    }
    /// <summary>
    /// Performs the SHA512 transform for a fixed-size chunk of data.
    /// </summary>
    /// <param name="data">The input data block.</param>
    /// <param name="offset">The offset into the input data at which the transform should begin.</param>
    protected override void ProcessBlock(byte[] data, int offset)
    {
      // // Oi = Mi

      int i;

      // copy the current message block into the temporary data store
      for (i = 0; i < 16; i++)
        w[i] = ReadUInt64(data, ref offset);

      // Oi = ROTR(Oi-2, 19) ^ ROTR(Oi-2, 61) ^ Oi-2 >> 6 + Oi-7 +
      // ROTR(Oi-15, 1) ^ ROTR(Oi-15, 8) ^ Oi-15 >> 7 + Oi-16

      ulong x, y;

      for (i = 16; i < 80; i++)
      {
        x = w[i - 2];
        y = w[(i - 15)];

        // Rotations are written as (x >> n) | (x << (64 - n)). The ulong sums must wrap modulo
        // 2^64, so this must stay unchecked.
        w[i] = (((x >> 19) | (x << 45)) ^ ((x >> 61) | (x << 3)) ^ (x >> 6)) +
                          w[i - 7] +
                          (((y >> 1) | (y << 63)) ^ ((y >> 8) | (y << 56)) ^ (y >> 7)) +
                          w[i - 16];
      }

      // working variables
      ulong a = h0;
      ulong b = h1;
      ulong c = h2;
      ulong d = h3;
      ulong e = h4;
      ulong f = h5;
      ulong g = h6;
      ulong h = h7;

      // Each pass runs 8 rounds: seven i++ in the body plus the loop's own, so 80 rounds take 10
      // passes, and the round count must stay a multiple of 8. Results go into fresh names instead
      // of shifting a..h down each round. After the eighth round they are back in a..h in their
      // proper roles.
      for (i = 0; i < 80; i++)
      {
        // unroll by a factor of 8; should be a little faster

        ulong a1, a2, a3, a4, a5, a6, a7, a8;

        // e & (f ^ g) ^ g gives the same bits as (e & f) ^ (~e & g). The OR of pairwise ANDs in
        // the next statement is the majority of a, b and c.
        ulong t = h + (((e >> 14) | (e << 50)) ^ ((e >> 18) | (e << 46)) ^
                       ((e >> 41) | (e << 23))) + (e & (f ^ g) ^ g) + k[i] + w[i];

        a2 = t + (((a >> 28) | (a << 36)) ^ ((a >> 34) | (a << 30)) ^
                  ((a >> 39) | (a << 25))) + ((a & b) | (a & c) | (b & c));

        a1 = d + t;
        i++;

        t = g + (((a1 >> 14) | (a1 << 50)) ^ ((a1 >> 18) | (a1 << 46)) ^
                 ((a1 >> 41) | (a1 << 23))) + (a1 & (e ^ f) ^ f) + k[i] + w[i];

        a4 = t + (((a2 >> 28) | (a2 << 36)) ^ ((a2 >> 34) | (a2 << 30)) ^
                      ((a2 >> 39) | (a2 << 25))) + ((a2 & a) | (a2 & b) | (a & b));

        a3 = c + t;
        i++;

        t = f + (((a3 >> 14) | (a3 << 50)) ^ ((a3 >> 18) | (a3 << 46)) ^
                       ((a3 >> 41) | (a3 << 23))) + (a3 & (a1 ^ e) ^ e) + k[i] + w[i];

        a6 = t + (((a4 >> 28) | (a4 << 36)) ^ ((a4 >> 34) | (a4 << 30)) ^
                       ((a4 >> 39) | (a4 << 25))) + ((a4 & a2) | (a4 & a) | (a2 & a));

        a5 = b + t;
        i++;

        t = e + (((a5 >> 14) | (a5 << 50)) ^ ((a5 >> 18) | (a5 << 46)) ^
                       ((a5 >> 41) | (a5 << 23))) + (a5 & (a3 ^ a1) ^ a1) + k[i] + w[i];

        a8 = t + (((a6 >> 28) | (a6 << 36)) ^ ((a6 >> 34) | (a6 << 30)) ^
                       ((a6 >> 39) | (a6 << 25))) + ((a6 & a4) | (a6 & a2) | (a4 & a2));

        a7 = a + t;
        i++;

        t = a1 + (((a7 >> 14) | (a7 << 50)) ^ ((a7 >> 18) | (a7 << 46)) ^
                       ((a7 >> 41) | (a7 << 23))) + (a7 & (a5 ^ a3) ^ a3) + k[i] + w[i];

        d = t + (((a8 >> 28) | (a8 << 36)) ^ ((a8 >> 34) | (a8 << 30)) ^
                      ((a8 >> 39) | (a8 << 25))) + ((a8 & a6) | (a8 & a4) | (a6 & a4));

        h = a2 + t;
        i++;

        t = a3 + (((h >> 14) | (h << 50)) ^ ((h >> 18) | (h << 46)) ^
                            ((h >> 41) | (h << 23))) + (h & (a7 ^ a5) ^ a5) + k[i] + w[i];

        c = t + (((d >> 28) | (d << 36)) ^ ((d >> 34) | (d << 30)) ^
                           ((d >> 39) | (d << 25))) + ((d & a8) | (d & a6) | (a8 & a6));

        g = a4 + t;
        i++;

        t = a5 + (((g >> 14) | (g << 50)) ^ ((g >> 18) | (g << 46)) ^
                       ((g >> 41) | (g << 23))) + (g & (h ^ a7) ^ a7) + k[i] + w[i];

        b = t + (((c >> 28) | (c << 36)) ^ ((c >> 34) | (c << 30)) ^
                          ((c >> 39) | (c << 25))) + ((c & d) | (c & a8) | (d & a8));

        f = a6 + t;
        i++;

        t = a7 + (((f >> 14) | (f << 50)) ^ ((f >> 18) | (f << 46)) ^
                       ((f >> 41) | (f << 23))) + (f & (g ^ h) ^ h) + k[i] + w[i];

        a = t + (((b >> 28) | (b << 36)) ^ ((b >> 34) | (b << 30)) ^
                          ((b >> 39) | (b << 25))) + ((b & c) | (b & d) | (c & d));

        // This closes the eighth round: e takes its final value, matching what the next pass and
        // the additions into h0..h7 expect.
        e = a8 + t;
      }

      // h0 = h0 + a
      h0 = a + h0;

      // h1 = h1 + b
      h1 = b + h1;

      // h2 = h2 + c
      h2 = c + h2;

      // h3 = h3 + d
      h3 = d + h3;

      // h4 = h4 + e
      h4 = e + h4;

      // h5 = h5 + f
      h5 = f + h5;

      // h6 = h6 + g
      h6 = g + h6;

      // h7 = h7 + h
      h7 = h + h7;
    }
  }
}
