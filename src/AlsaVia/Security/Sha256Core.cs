namespace AlsaVia.Security
{
  /// <summary>
  /// Represents the SHA256 hashing algorithm.
  /// </summary>
  class Sha256Core : BlockHashCore
  {
    // hash values
    uint h0;
    uint h1;
    uint h2;
    uint h3;
    uint h4;
    uint h5;
    uint h6;
    uint h7;

    // working variables for transform
    uint[] w;

    bool is256;
    int hashSize;

    /// <summary>
    /// Instantiates a new 256-bit or 224-bit SHA2 hashing algorithm.
    /// </summary>
    /// <param name="b">true for 256, false for 224.</param>
    public Sha256Core(bool b)
    {
      // The flag selects both the output length and the initial hash values set in Reset, so it
      // must be stored before Reset runs.
      is256 = b;

      hashSize = b ? 256 : 224;

      // One word per round: the first 16 come straight from the block, and the other 48 are
      // expanded from them in ProcessBlock.
      w = new uint[64];

      Reset();
    }

    /// <summary>
    /// One constant per round, indexed by the same i as w, so its length must stay 64.
    /// </summary>
    static uint[] k = {
                       0x428A2F98, 0x71374491, 0xB5C0FBCF, 0xE9B5DBA5, 0x3956C25B, 0x59F111F1, 0x923F82A4, 0xAB1C5ED5,
                       0xD807AA98, 0x12835B01, 0x243185BE, 0x550C7DC3, 0x72BE5D74, 0x80DEB1FE, 0x9BDC06A7, 0xC19BF174,
                       0xE49B69C1, 0xEFBE4786, 0x0FC19DC6, 0x240CA1CC, 0x2DE92C6F, 0x4A7484AA, 0x5CB0A9DC, 0x76F988DA,
                       0x983E5152, 0xA831C66D, 0xB00327C8, 0xBF597FC7, 0xC6E00BF3, 0xD5A79147, 0x06CA6351, 0x14292967,
                       0x27B70A85, 0x2E1B2138, 0x4D2C6DFC, 0x53380D13, 0x650A7354, 0x766A0ABB, 0x81C2C92E, 0x92722C85,
                       0xA2BFE8A1, 0xA81A664B, 0xC24B8B70, 0xC76C51A3, 0xD192E819, 0xD6990624, 0xF40E3585, 0x106AA070,
                       0x19A4C116, 0x1E376C08, 0x2748774C, 0x34B0BCB5, 0x391C0CB3, 0x4ED8AA4A, 0x5B9CCA4F, 0x682E6FF3,
                       0x748F82EE, 0x78A5636F, 0x84C87814, 0x8CC70208, 0x90BEFFFA, 0xA4506CEB, 0xBEF9A3F7, 0xC67178F2
                     };

    public override int HashSize
    {
      get { return hashSize; }
    }

    /// <summary>
    /// 64 bytes is exactly the 16 big-endian 32-bit words that ProcessBlock reads.
    /// </summary>
    protected override int BlockSize
    {
      get { return 64; }
    }

    /// <summary>
    /// SHA-256 padding ends with a 64-bit message length, hence 8 bytes.
    /// </summary>
    protected override int PadLengthBytes
    {
      get { return 8; }
    }

    /// <summary>
    /// Obtains the output hash for this instance.
    /// </summary>
    /// <returns>A byte array containing the hash.</returns>
    protected override byte[] GetFinalHash()
    {
      // output bytes are taken from the current hash values

      byte[] retVal = new byte[HashSize / 8];

      method_0(retVal, 00, h0);
      method_0(retVal, 04, h1);
      method_0(retVal, 08, h2);
      method_0(retVal, 12, h3);
      method_0(retVal, 16, h4);
      method_0(retVal, 20, h5);
      method_0(retVal, 24, h6);

      // For 224 the array is only 28 bytes (224 / 8), so h7 is left out; offset 28 would fall past
      // its end.
      if (is256)
        method_0(retVal, 28, h7);

      return retVal;
    }

    private uint ReadUInt32(byte[] data, ref int offset)
    {
      // Big-endian: the first byte lands in the top bits and offset advances by 4. A first byte of
      // 0x80 or more makes the int negative, but the cast to uint keeps the same bits.
      return (uint)(
        ((data[offset++] << 0x18) |
        (data[offset++] << 0x10) |
        (data[offset++] << 0x08) |
        (data[offset++])));
    }

    public override void Reset()
    {
      base.Reset();

      // clear the temporary data store
      System.Array.Clear(w, 0, w.Length);

      if (is256)
      { // SHA256

        // register the initial hash values:
        // first 32 bits of the fractional parts of the
        // square roots of the first 8 primes

        // these values differ from SHA224
        h0 = 0x6A09E667;
        h1 = 0xBB67AE85;
        h2 = 0x3C6EF372;
        h3 = 0xA54FF53A;
        h4 = 0x510E527F;
        h5 = 0x9B05688C;
        h6 = 0x1F83D9AB;
        h7 = 0x5BE0CD19;

        // Returning here keeps the SHA-224 values below from overwriting these.
        return;
      }

      // SHA224

      // register the initial hash values:
      // second 32 bits of the fractional parts of the
      // square roots of the 9th through 16th primes

      h0 = 0xC1059ED8;
      h1 = 0x367CD507;
      h2 = 0x3070DD17;
      h3 = 0xF70E5939;
      h4 = 0xFFC00B31;
      h5 = 0x68581511;
      h6 = 0x64F98FA7;
      h7 = 0xBEFA4FA4;
    }

    protected override void ProcessBlock(byte[] data, int offset)
    {
      // Oi = Mi

      int i;

      // copy the current message block into the temporary data store
      for (i = 0; i < 16; i++)
        w[i] = ReadUInt32(data, ref offset);

      // Oi = ROTR(Oi-2, 17) ^ ROTR(Oi-2, 19) ^ Oi-2 >> 10 + Oi-7 +
      // ROTR(Oi-15, 7) ^ ROTR(Oi-15, 18) ^ Oi-15 >> 3 + Oi-16

      uint y, x;

      for (i = 16; i < 64; i++)
      {
        y = w[i - 2];
        x = w[i - 15];

        // Each rotate is written as (y >> n) | (y << (32 - n)). The uint sums must wrap modulo
        // 2^32, so this must not run in a checked context.
        w[i] = (((y >> 17) | (y << 15)) ^ ((y >> 19) | (y << 13)) ^ (y >> 10)) +
        w[i - 7] +
        (((x >> 7) | (x << 25)) ^ ((x >> 18) | (x << 14)) ^ (x >> 3)) + w[i - 16];
      }

      // working variables
      uint a = h0;
      uint b = h1;
      uint c = h2;
      uint d = h3;
      uint e = h4;
      uint f = h5;
      uint g = h6;
      uint h = h7;

      // Each pass runs 8 rounds (seven i++ inside plus the loop's own), so 64 rounds take 8
      // passes. Results go into fresh names rather than shifting a..h down. After the eighth round
      // a..h hold their proper roles again, which the final additions rely on.
      for (i = 0; i < 64; i++)
      {
        // unroll by a factor of 8; should be a little faster

        uint a1, a2, a3, a4, a5, a6, a7, a8;

        // e & (f ^ g) ^ g gives the same bits as (e & f) ^ (~e & g). The three-way OR in the next
        // statement is the majority of a, b and c.
        uint t = h + (((e >> 6) | (e << 26)) ^ ((e >> 11) | (e << 21)) ^
                           ((e >> 25) | (e << 7))) + (e & (f ^ g) ^ g) + k[i] + w[i];

        a2 = t + (((a >> 2) | (a << 30)) ^ ((a >> 13) | (a << 19)) ^
                          ((a >> 22) | (a << 10))) + ((a & b) | (a & c) | (b & c));

        a1 = d + t;
        i++;

        t = g + (((a1 >> 6) | (a1 << 26)) ^ ((a1 >> 11) | (a1 << 21)) ^
                       ((a1 >> 25) | (a1 << 7))) + (a1 & (e ^ f) ^ f) + k[i] + w[i];

        a4 = t + (((a2 >> 2) | (a2 << 30)) ^ ((a2 >> 13) | (a2 << 19)) ^
                      ((a2 >> 22) | (a2 << 10))) + ((a2 & a) | (a2 & b) | (a & b));

        a3 = c + t;
        i++;

        t = f + (((a3 >> 6) | (a3 << 26)) ^ ((a3 >> 11) | (a3 << 21)) ^
                       ((a3 >> 25) | (a3 << 7))) + (a3 & (a1 ^ e) ^ e) + k[i] + w[i];

        a6 = t + (((a4 >> 2) | (a4 << 30)) ^ ((a4 >> 13) | (a4 << 19)) ^
                       ((a4 >> 22) | (a4 << 10))) + ((a4 & a2) | (a4 & a) | (a2 & a));

        a5 = b + t;
        i++;

        t = e + (((a5 >> 6) | (a5 << 26)) ^ ((a5 >> 11) | (a5 << 21)) ^
                       ((a5 >> 25) | (a5 << 7))) + (a5 & (a3 ^ a1) ^ a1) + k[i] + w[i];

        a8 = t + (((a6 >> 2) | (a6 << 30)) ^ ((a6 >> 13) | (a6 << 19)) ^
                       ((a6 >> 22) | (a6 << 10))) + ((a6 & a4) | (a6 & a2) | (a4 & a2));

        a7 = a + t;
        i++;

        t = a1 + (((a7 >> 6) | (a7 << 26)) ^ ((a7 >> 11) | (a7 << 21)) ^
                       ((a7 >> 25) | (a7 << 7))) + (a7 & (a5 ^ a3) ^ a3) + k[i] + w[i];

        d = t + (((a8 >> 2) | (a8 << 30)) ^ ((a8 >> 13) | (a8 << 19)) ^
                      ((a8 >> 22) | (a8 << 10))) + ((a8 & a6) | (a8 & a4) | (a6 & a4));

        h = a2 + t;
        i++;

        t = a3 + (((h >> 6) | (h << 26)) ^ ((h >> 11) | (h << 21)) ^
                            ((h >> 25) | (h << 7))) + (h & (a7 ^ a5) ^ a5) + k[i] + w[i];

        c = t + (((d >> 2) | (d << 30)) ^ ((d >> 13) | (d << 19)) ^
                           ((d >> 22) | (d << 10))) + ((d & a8) | (d & a6) | (a8 & a6));

        g = a4 + t;
        i++;

        t = a5 + (((g >> 6) | (g << 26)) ^ ((g >> 11) | (g << 21)) ^
                       ((g >> 25) | (g << 7))) + (g & (h ^ a7) ^ a7) + k[i] + w[i];

        b = t + (((c >> 2) | (c << 30)) ^ ((c >> 13) | (c << 19)) ^
                          ((c >> 22) | (c << 10))) + ((c & d) | (c & a8) | (d & a8));

        f = a6 + t;
        i++;

        t = a7 + (((f >> 6) | (f << 26)) ^ ((f >> 11) | (f << 21)) ^
                       ((f >> 25) | (f << 7))) + (f & (g ^ h) ^ h) + k[i] + w[i];

        a = t + (((b >> 2) | (b << 30)) ^ ((b >> 13) | (b << 19)) ^
                          ((b >> 22) | (b << 10))) + ((b & c) | (b & d) | (c & d));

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
