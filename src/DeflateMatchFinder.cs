/*
 * Turns input bytes into literal and length/distance symbols for Deflate or Deflate64, counting
 * symbol frequencies and extra bits as it goes. Positions in _window are hashed into _head, with
 * per-position links kept in _prev, and ___ddXSC is asked for a match at _position. The Level
 * setter fills the tuning fields that ___ddTKC passes to ___ddXSC. The Deflate64 setter sizes the
 * buffer and sets the lookahead and match-length limits. _position, _lookahead and _hash persist
 * between ___ddTKC calls, so one instance handles one stream in order.
 */
using System;
using System.Linq;
internal partial class DeflateMatchFinder
{
    private bool _deflate64;

    private int _maxMatch;
    private int _bufferSize;

    private byte[] _window;
    private int[] _prev;

    private readonly int[] _head;

    private readonly int _hashSize;
    private readonly int _hashMask;
    private readonly int _hashShift;
    private readonly int _windowSize;
    private int _minLookahead;
    private int ___ddJTC;
    private int ___ddKTC;
    private int ___ddMTC;
    private int ___ddLTC;
    private int _position;
    private int _lookahead;
    private int _hash;
    private int ___ddNTC;
    private int _level;

    /// <summary>
    /// _windowSize is assigned before Deflate64 because that setter sizes the buffer from it. With
    /// hashBits 15, _hashShift is 14/3+1 = 5, so after three 5-bit shifts a byte leaves the 15-bit
    /// mask and the hash covers the last three bytes.
    /// </summary>
    public DeflateMatchFinder(bool deflate64, int hashBits, int windowBits, int level)
    {
        _windowSize = 1 << windowBits;
        Level = level;
        Deflate64 = deflate64;
        _hashSize = 1 << hashBits;
        _hashMask = _hashSize - 1;
        _head = new int[_hashSize];
        _hashShift = (hashBits - 1) / 3 + 1;
    }

    public int Level
    {
        get { return _level; }
        // Levels 1 to 4 set only ___ddJTC and ___ddKTC. Levels 0 to 4 leave ___ddMTC and ___ddLTC
        // at whatever an earlier level gave them. Level 0 changes nothing but _level.
        set
        {
            _level = value;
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
                    throw ___ddU.___ddQG("value", value,
                                      "Compression level has to be a number between 0 and 9.");
            }
        }
    }

    public bool Deflate64
    {
        // With windowBits 15 the buffer is 65536 bytes, or 98304 in Deflate64 mode. The arrays are
        // reallocated only when they are too small, and reallocation drops their contents.
        set
        {
            _deflate64 = value;
            if (value)
            {
                _bufferSize = _windowSize * 3;
                _minLookahead = _windowSize + 2;
                _maxMatch = 65538;
            }
            else
            {
                _bufferSize = _windowSize * 2;
                _minLookahead = 262;
                _maxMatch = 258;
            }
            if (_window == null || (_window.Length < _bufferSize))
            {
                _prev = new int[_bufferSize];
                _window = new byte[_bufferSize];
            }
        }
    }

    /// <summary>
    /// Returns how many entries were written to symbols. A literal writes one entry and a match
    /// writes four: length code, length extra, distance code and distance extra. So symbols needs
    /// room for four entries per match plus one per literal.
    /// </summary>
    public int ___ddTKC(byte[] input, int offset, int count,
        int[] symbols, int symbolIndex, int[] literalFrequencies, int[] distanceFrequencies, ref int extraBits)
    {
        int initial = symbolIndex;
        ___ddYCB(input, ref offset, ref count);
        // Seeds the hash with the first two bytes, so each insert below only has to mix in the
        // byte at i+2.
        if (_lookahead >= 3)
            _hash = ((_window[_position] << _hashShift)
                    ^ _window[_position + 1]);

        while (true)
        {
            // More input is loaded only while _lookahead is at or below _minLookahead. When no
            // input is left, ___ddWSC runs only once the buffer end is within _minLookahead of
            // _position. The call returns once every loaded byte has been emitted.
            if (_lookahead <= _minLookahead)
            {
                if (count > 0)
                    ___ddYCB(input, ref offset, ref count);
                else
                    if (_position + _minLookahead >= _bufferSize)
                        ___ddWSC();
                if (_lookahead == 0)
                    return symbolIndex - initial;
            }
            int matchPos, matchLen;
            if (_lookahead >= 3)
                {
                    matchPos = 0;
                    matchLen = 2;
                    if (___ddXSC(___ddJTC, ref matchPos, ref matchLen))
                    {
                        int curLen = matchLen;
                        // Moves one byte forward and asks for a match again, with ___ddJTC
                        // quartered once the first match reaches ___ddMTC. If that succeeds, the
                        // skipped byte becomes a literal and the new match is used. Otherwise
                        // curLen, already reduced by one, still brings the total advance to the
                        // first match length.
                        if (matchLen <= ___ddLTC && matchLen < _lookahead)
                        {
                            _position++;
                            _lookahead--;
                            curLen--;
                            if (___ddXSC(
                                matchLen >= ___ddMTC ? ___ddJTC >> 2 : ___ddJTC,
                                ref matchPos, ref matchLen))
                            {
                                curLen = matchLen;
                                byte curBYTE = _window[_position - 1];
                                symbols[symbolIndex++] = curBYTE;
                                literalFrequencies[curBYTE]++;
                            }
                        }

                        int i = _position;
                        _position += curLen;
                        _lookahead -= curLen;
                        // With fewer than two bytes left, end2 is pulled back so that the loop
                        // below never hashes past the loaded data. For example, with _lookahead 1,
                        // end2 is _position-1.
                        int end2 = _lookahead >= 2 ? _position :
                            _position - 2 + _lookahead;

                        // At levels 1 to 3, a match longer than 16 registers only its tail
                        // positions, and the hash is re-seeded there. Level 1 inserts the last 3
                        // positions. At level 2 a 40-byte match inserts min(16,20)-1 = 15
                        // positions.
                        if (_level <= 3 && curLen > 16)
                        {
                            switch (_level)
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
                            _hash = ((_window[i + 1] << _hashShift)
                                ^ _window[i + 2]);
                        }

                        while (++i < end2)
                        {
                            _hash <<= _hashShift;
                            _hash ^= _window[i + 2];
                            _hash &= _hashMask;
                            _prev[i] = _head[_hash];
                            _head[_hash] = i + ___ddNTC;
                        }
                        // In Deflate64 mode, lengths of 258 and up use code 285 with 16 extra bits
                        // that carry matchLen-3.
                        if (matchLen >= 258 && _deflate64)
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
                            // Subtracting 257 turns the length code into an index for ___ddOTC and
                            // ___ddUNC.
                            lenCode -= 257;
                            symbols[symbolIndex++]
                                = matchLen - ___ddOTC[lenCode];
                            extraBits += ___ddUNC[lenCode];
                        }
                        // Distances up to 256 index ___ddYOC directly. Larger distances use 255 +
                        // ((d-1)>>7), so d = 1000 gives 255 + 7 = 262.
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
                byte curLiteral = _window[_position++];
                symbols[symbolIndex++] = curLiteral;
                literalFrequencies[curLiteral]++;
                _lookahead--;
            }
        }
    }
}
