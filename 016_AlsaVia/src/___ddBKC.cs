using System;
using System.Linq;
internal partial class DeflateMatchFinder
{
    private bool ___ddQMC;

    private int ___ddFTC;
    private int ___ddGTC;

    private byte[] ___ddYP;
    private int[] ___ddETB;

    private readonly int[] ___ddDTC;

    private readonly int ___ddBTC;
    private readonly int ___ddCTC;
    private readonly int ___ddETC;
    private readonly int ___ddATC;
    private int ___ddHTC;
    private int ___ddJTC;
    private int ___ddKTC;
    private int ___ddMTC;
    private int ___ddLTC;
    private int ___ddQ5;
    private int ___ddCCB;
    private int ___ddABB;
    private int ___ddNTC;
    private int ___ddOMC;

    public DeflateMatchFinder(bool deflate64, int hashBits, int windowBits, int level)
    {
        // Must be set before the deflate64 property below, which sizes the buffers from this
        // window size.
        ___ddATC = 1 << windowBits;
        ___ddYNC = level;
        ___ddZNC = deflate64;
        ___ddBTC = 1 << hashBits;
        ___ddCTC = ___ddBTC - 1;
        ___ddDTC = new int[___ddBTC];
        // Shift per byte so that three shifted bytes cover all hash bits. For example, 15 hash
        // bits give (14 / 3) + 1 = 5, and 3 × 5 ≥ 15.
        ___ddETC = (hashBits - 1) / 3 + 1;
    }

    public int ___ddYNC
    {
        get { return ___ddOMC; }
        set
        {
            ___ddOMC = value;
            switch (value)
            {
                case 1:
                    ___ddJTC = 4;
                    ___ddKTC = 4;
                    break;
                case 2:
                    ___ddJTC = 8;
                    ___ddKTC = 8;
                    break;
                case 3:
                    ___ddJTC = 16;
                    ___ddKTC = 16;
                    break;
                case 4:
                    ___ddJTC = 32;
                    ___ddKTC = 32;
                    break;
                case 5:
                    ___ddJTC = 64;
                    ___ddKTC = 32;
                    ___ddMTC = 8;
                    ___ddLTC = 8;
                    break;
                case 6:
                    ___ddJTC = 128;
                    ___ddKTC = 64;
                    ___ddMTC = 12;
                    ___ddLTC = 16;
                    break;
                case 7:
                    ___ddJTC = 256;
                    ___ddKTC = 128;
                    ___ddMTC = 16;
                    ___ddLTC = 32;
                    break;
                case 8:
                    ___ddJTC = 512;
                    ___ddKTC = 256;
                    ___ddMTC = 24;
                    ___ddLTC = 64;
                    break;
                case 9:
                    ___ddJTC = 2048;
                    ___ddKTC = 258;
                    ___ddMTC = 32;
                    ___ddLTC = 257;
                    break;
                case 0:
                    break;
                default:
                    // Level 0 leaves the search limits unchanged. Any value outside 0 to 9 throws.
                    throw ___ddU.___ddQG("value", value,
                                      "Compression level has to be a number between 0 and 9.");
            }
        }
    }

    public bool ___ddZNC
    {
        set
        {
            ___ddQMC = value;
            if (value)
            {
                // For deflate64 the buffer holds three windows, and the lookahead is a full window
                // plus 2 because matches may reach 65538 bytes.
                ___ddGTC = ___ddATC * 3;
                ___ddHTC = ___ddATC + 2;
                ___ddFTC = 65538;
            }
            else
            {
                ___ddGTC = ___ddATC * 2;
                // 262 is the longest match of 258 plus the 3 bytes a hash needs plus 1.
                ___ddHTC = 262;
                ___ddFTC = 258;
            }
            // Buffers only ever grow, so switching modes keeps any larger arrays already
            // allocated.
            if (___ddYP == null || (___ddYP.Length < ___ddGTC))
            {
                ___ddETB = new int[___ddGTC];
                ___ddYP = new byte[___ddGTC];
            }
        }
    }

    public int ___ddTKC(byte[] input, int offset, int count,
        int[] symbols, int symbolIndex, int[] literalFrequencies, int[] distanceFrequencies, ref int extraBits)
    {
        int initial = symbolIndex;
        ___ddYCB(input, ref offset, ref count);
        // Prime the rolling hash with the first two bytes, so each step only has to mix in the
        // third byte.
        if (___ddCCB >= 3)
            ___ddABB = ((___ddYP[___ddQ5] << ___ddETC)
                    ^ ___ddYP[___ddQ5 + 1]);

        while (true)
        {
            if (___ddCCB <= ___ddHTC)
            {
                if (count > 0)
                    ___ddYCB(input, ref offset, ref count);
                else
                    if (___ddQ5 + ___ddHTC >= ___ddGTC)
                        ___ddWSC();
                // Returns how many symbols were written, once all input is used up and nothing is
                // buffered.
                if (___ddCCB == 0)
                    return symbolIndex - initial;
            }
            int matchPos, matchLen;
            if (___ddCCB >= 3)
                {
                    matchPos = 0;
                    matchLen = 2;
                    if (___ddXSC(___ddJTC, ref matchPos, ref matchLen))
                    {
                        int curLen = matchLen;
                        // Lazy matching applies to short matches with more data left. The search
                        // is tried again one byte later, and if that finds a match, the skipped
                        // byte goes out as a literal first.
                        if (matchLen <= ___ddLTC && matchLen < ___ddCCB)
                        {
                            ___ddQ5++;
                            ___ddCCB--;
                            curLen--;
                            if (___ddXSC(
                                matchLen >= ___ddMTC ? ___ddJTC >> 2 : ___ddJTC,
                                ref matchPos, ref matchLen))
                            {
                                curLen = matchLen;
                                byte curBYTE = ___ddYP[___ddQ5 - 1];
                                symbols[symbolIndex++] = curBYTE;
                                literalFrequencies[curBYTE]++;
                            }
                        }

                        int i = ___ddQ5;
                        ___ddQ5 += curLen;
                        ___ddCCB -= curLen;
                        // Hashing reads two bytes ahead, so insertion stops two bytes before the
                        // end of the buffered data.
                        int end2 = ___ddCCB >= 2 ? ___ddQ5 :
                            ___ddQ5 - 2 + ___ddCCB;

                        // Levels 1 to 3 hash only the tail of a match longer than 16 bytes, and
                        // re-prime the hash at the new start.
                        if (___ddOMC <= 3 && curLen > 16)
                        {
                            switch (___ddOMC)
                            {
                                case 1:
                                    i = end2 - 4;
                                    break;
                                case 2:
                                    i = end2 - Math.Min(16, curLen >> 1);
                                    break;
                                case 3:
                                    i = end2 - Math.Min(32, curLen >> 1);
                                    break;
                            }
                            ___ddABB = ((___ddYP[i + 1] << ___ddETC)
                                ^ ___ddYP[i + 2]);
                        }

                        while (++i < end2)
                        {
                            ___ddABB <<= ___ddETC;
                            ___ddABB ^= ___ddYP[i + 2];
                            ___ddABB &= ___ddCTC;
                            // Each position links to the previous head of its hash chain. The head
                            // is stored with the ___ddNTC offset added.
                            ___ddETB[i] = ___ddDTC[___ddABB];
                            ___ddDTC[___ddABB] = i + ___ddNTC;
                        }
                        // A deflate64 match of 258 or more uses code 285, with length minus 3
                        // carried in 16 extra bits.
                        if (matchLen >= 258 && ___ddQMC)
                        {
                            symbols[symbolIndex++] = 285;
                            literalFrequencies[285]++;
                            symbols[symbolIndex++] = matchLen - 3;
                            extraBits += 16;
                        }
                        else
                        {
                            int lenCode = ___ddXOC[matchLen];
                            symbols[symbolIndex++] = lenCode;
                            literalFrequencies[lenCode]++;
                            lenCode -= 257;
                            symbols[symbolIndex++]
                                = matchLen - ___ddOTC[lenCode];
                            extraBits += ___ddUNC[lenCode];
                        }
                        // Distances above 256 look up by bucket. For example, a distance of 257
                        // gives 255 + (256 >> 7) = 257, and a distance of 384 gives 255 + 2 = 257
                        // too.
                        int distCode = matchPos <= 256
                            ? ___ddYOC[matchPos] : ___ddYOC[255 + ((matchPos - 1) >> 7)];
                        symbols[symbolIndex++] = distCode;
                        distanceFrequencies[distCode]++;
                        symbols[symbolIndex++] = matchPos - ___ddPTC[distCode];
                        extraBits += ___ddWNC[distCode];
                        continue;
                    }
                }
            {
                byte curLiteral = ___ddYP[___ddQ5++];
                symbols[symbolIndex++] = curLiteral;
                literalFrequencies[curLiteral]++;
                ___ddCCB--;
            }
        }
    }
}
