/*
 * Holds log category names, a table-driven 16-bit CRC, text and encoding helpers, and license key
 * setup. Crc16 fills a shared 256-entry table once, and each instance then folds bytes into a
 * running value. EncodingHelper renders decoded bytes visibly for logs, checks UTF-8
 * well-formedness, guesses UTF-16 byte order from the positions of zero bytes, and maps encodings
 * to WriteMode values. LicenseInitializer sets a key built from this assembly's location.
 */
using System;
using System.Reflection;
using System.Text;

namespace AlsaVia
{
  // Not exported
  internal class LogCategory
  {
    public const string InfoCategory     = "Info";
    public const string CommandCategory  = "Command";
    public const string ResponseCategory = "Response";
    public const string BatchCategory    = "Batch";
    public const string ProxyCategory    = "Proxy";
    public const string TlsCategory      = "TLS";
    public const string SshCategory      = "SSH";
  }

  // Not exported
  internal class Crc16
  {
    private static ushort[] s_table;
    private ushort m_value;

    // .NET initialization rules guarantee this will be thread-safe
    static Crc16()
    {
      s_table = new ushort[256];
      // Entry i is byte i pushed through eight shift steps, most significant bit first, from a
      // zero register. Whenever the top bit of value XOR position is set, the shifted value is
      // XORed with 0x1021. So entry 1 is 0x1021. Bits shifted past bit 15 are dropped by the
      // ushort cast.
      for (int i = 0; i < 256; ++i)
      {
        int value = 0;
        int position = i << 8;
        for (int j = 0; j < 8; ++j)
        {
          if ((((value ^ position) & 0x8000) != 0))
          {
            value <<= 1; position <<= 1;
            value ^= 0x1021;
          }
          else
          {
            value <<= 1; position <<= 1;
          }
        }
        s_table[i] = (ushort)value;
      }
    }

    public Crc16()
    {
      Reset();
    }

    public ushort Value
    {
      get
      {
        return m_value;
      }
      set
      {
        m_value = value;
      }
    }

    public void Reset()
    {
      m_value = 0;
    }

    public void UpdateByte(byte b)
    {
      // Since m_value is 16 bits, m_value >> 8 is its high byte and the index stays in 0..255. The
      // cast keeps only the low 16 bits of the shifted value.
      m_value = (ushort)((m_value << 8) ^ s_table[(m_value >> 8) ^ b]);
    }

    /// <summary>
    /// Applies the UpdateByte step to bytes[start] through bytes[start + length - 1], with no range
    /// validated beforehand.
    /// </summary>
    public void UpdateBytes(byte[] bytes, int start, int length)
    {
      for (int b = 0; b < length; b++)
      {
        m_value = (ushort)((m_value << 8) ^ s_table[(m_value >> 8) ^ bytes[start++]]);
      }
    }
  }

  // Not exported
  internal sealed class EncodingHelper
  {
    private static byte[] s_identity;
    private EncodingHelper()
    {
    }

    /// <summary>
    /// Built on first access and reused; here it serves only as GetEncodingKind's 256-byte input.
    /// </summary>
    private static byte[] Identity
    {
      get
      {
        if (s_identity == null)
        {
          byte[] buf = new byte[256] {
            0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f,
            0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x1b, 0x1c, 0x1d, 0x1e, 0x1f,
            0x20, 0x21, 0x22, 0x23, 0x24, 0x25, 0x26, 0x27, 0x28, 0x29, 0x2a, 0x2b, 0x2c, 0x2d, 0x2e, 0x2f,
            0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x3b, 0x3c, 0x3d, 0x3e, 0x3f,
            0x40, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x4b, 0x4c, 0x4d, 0x4e, 0x4f,
            0x50, 0x51, 0x52, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x5b, 0x5c, 0x5d, 0x5e, 0x5f,
            0x60, 0x61, 0x62, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x6b, 0x6c, 0x6d, 0x6e, 0x6f,
            0x70, 0x71, 0x72, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x7b, 0x7c, 0x7d, 0x7e, 0x7f,
            0x80, 0x81, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89, 0x8a, 0x8b, 0x8c, 0x8d, 0x8e, 0x8f,
            0x90, 0x91, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0x9b, 0x9c, 0x9d, 0x9e, 0x9f,
            0xa0, 0xa1, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xab, 0xac, 0xad, 0xae, 0xaf,
            0xb0, 0xb1, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xbb, 0xbc, 0xbd, 0xbe, 0xbf,
            0xc0, 0xc1, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xcb, 0xcc, 0xcd, 0xce, 0xcf,
            0xd0, 0xd1, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xdb, 0xdc, 0xdd, 0xde, 0xdf,
            0xe0, 0xe1, 0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xeb, 0xec, 0xed, 0xee, 0xef,
            0xf0, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa, 0xfb, 0xfc, 0xfd, 0xfe, 0xff
          };
          s_identity = buf;
        }
        return s_identity;
      }
    }

    /// <summary>
    /// Accepts only characters 32 through 127; an empty string returns true.
    /// </summary>
    public static bool IsAsciiPrintable(string str)
    {
      if (str == null)
      {
        throw new ArgumentNullException("value");
      }
      foreach (char c in str)
      {
        if ((c < 32) || (c >= 128))
        {
          return false;
        }
      }
      return true;
    }

    public static string GetText(Encoding encoding, byte[] buf)
    {
      return DecodeVisible(encoding, buf, 0, buf.Length);
    }

    /// <summary>
    /// CR and LF become &lt;CR&gt; and &lt;LF&gt;. Characters 32-126 and 160 upward are copied as
    /// they are. Every other character becomes its code in two hex digits, so a tab becomes
    /// &lt;09&gt;.
    /// </summary>
    public static string DecodeVisible(Encoding encoding,
       byte[] buf, int index, int count)
    {
      char[] chars = encoding.GetChars(buf, index, count);
      StringBuilder tempStr = new StringBuilder();
      for (int i = 0; i < chars.Length; i++)
      {
        char c = chars[i];
        if (c == '\r')
        {
          tempStr.Append("<CR>");
        }
        else if (c == '\n')
        {
          tempStr.Append("<LF>");
        }
        else if (((c >= 32) && (c < 127)) || (c >= 160))
        {
          tempStr.Append(c);
        }
        else
        {
          tempStr.AppendFormat(CommonHelper.InvariantCulture, "<{0:X2}>", (int)c);
        }
      }
      return tempStr.ToString();
    }

    // Test, if buffer is terminated by binary zeros.
    public static bool EndsWithDoubleNull(byte[] buf)
    {
      int l = buf.Length;
      return (l >= 2) && (buf[l - 2] == 0) && (buf[l - 1] == 0);
    }

    // Thread-safe (readonly)
    public static bool IsValidUtf8(byte[] buf)
    {
      int l = buf.Length;
      // seqLeft counts the bytes of the current sequence still due. For E2 82 AC, E2 sets 3 and
      // its own decrement leaves 2, then 82 and AC leave 1 and 0.
      int seqLeft = 0;
      for (int i = 0; i < l; i++)
      {
        byte c = buf[i];
        if (seqLeft != 0)
        {
          if ((byte)(c & 0xC0) != (byte)0x80)
          {
            return false;
          }
        }
        else
        {
          if (c < 0x7F)
          {
            // Normal ASCII character
            seqLeft = 1;
          }
          else if ((c >= 0xC2) && (c <= 0xDF))
          {
            // Start of a 2-byte UTF8 character
            seqLeft = 2;
          }
          else if ((c >= 0xE0) && (c <= 0xEF))
          {
            // Start of a 3-byte UTF8 character
            seqLeft = 3;
          }
          else if ((c >= 0xF0) && (c <= 0xF4))
          {
            // Start of a 4-byte UTF8 character
            seqLeft = 4;
          }
          else
          {
            // Continuation bytes without a lead, C0, C1 and F5 upward end up here.
            return false;
          }
        }

        seqLeft -= 1;
      }
      // A sequence cut off by the buffer end fails, while an empty buffer passes.
      if (seqLeft != 0)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Zero bytes in the first 1024 bytes at most are counted at even and odd offsets, each as a
    /// share of half the sample. If both shares are under 5%, no encoding is reported. Otherwise 41
    /// 00 42 00 gives an odd share of 2/2 = 1.0 and selects little-endian, and equal shares also
    /// select little-endian.
    /// </summary>
    public static bool TryDetectUnicode(byte[] fileContent, out Encoding encoding)
    {
      int offset = 0;
      int toBeChecked = Math.Min(fileContent.Length, 1024);
      encoding = null;
      if (toBeChecked < 2)
      {
        return false;
      }

      int halfBufLen = toBeChecked / 2;

      int zeroBytesEven = 0;
      int zeroBytesUneven = 0;

      bool pos = true;
      for (int i = offset; i < toBeChecked; i++)
      {
        if (fileContent[i] == 0)
        {
          if (pos)
          {
            zeroBytesEven++;
          }
          else
          {
            zeroBytesUneven++;
          }
        }

        pos = !pos;
      }

      double prop_even = (double)zeroBytesEven / (double)halfBufLen;
      double prop_uneven = (double)zeroBytesUneven / (double)halfBufLen;
      if ((prop_even < 0.05) && (prop_uneven < 0.05))
      {
        return false;
      }

      if (prop_even > prop_uneven)
      {
        encoding = Encoding.BigEndianUnicode;
      }
      else
      {
        encoding = Encoding.Unicode;
      }
      return true;
    }

    /// <summary>
    /// Among multi-byte encodings, only utf-8, utf-7, shift_jis and big5, matched by lower-cased
    /// WebName, return false.
    /// </summary>
    public static bool RequiresExplicitCharset(Encoding encoding)
    {
      if (IsSingleByte(encoding))
      {
        return false;
      }
      else
      {
        string s = encoding.WebName.ToLower(CommonHelper.InvariantCulture);
        switch (s)
        {
          case "utf-8":
          case "utf-7":
          case "shift_jis":
          case "big5":
            return false;
          default:
            return true;
        }
      }
    }

    public static bool IsUtf8(Encoding encoding)
    {
      if (encoding == null)
      {
        throw new ArgumentNullException("encoding");
      }
      return encoding.WebName.ToLower(CommonHelper.InvariantCulture) == "utf-8";
    }

    public static bool IsSingleByte(Encoding encoding)
    {
      if (encoding == null)
      {
        throw new ArgumentNullException("encoding");
      }
      return encoding.IsSingleByte;
    }

    /// <summary>
    /// A single-byte encoding decodes Identity into charBuf from index 0, so charBuf needs room for
    /// 256 chars, and yields Ready. UTF-8, matched by exact WebName without lower-casing, yields
    /// Busy. Any other encoding yields Done.
    /// </summary>
    public static WriteMode GetEncodingKind(Encoding encoding, char[] charBuf)
    {
      if (IsSingleByte(encoding))
      {
        encoding.GetChars(Identity, 0, 256, charBuf, 0);
        return WriteMode.Ready;
      }
      else
      {
        if (encoding.WebName == Encoding.UTF8.WebName)
        {
          return WriteMode.Busy;
        }
        else
        {
          return WriteMode.Done;
        }
      }
    }
  }

  internal class LicenseException : Exception
  {
    public LicenseException(string message) : base(message)
    {
    }
  }

  // Not exported
  internal static class LicenseInitializer
  {
    // Throws LicenseException
    public static bool TrySetLicenseKey()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      string location = assembly.Location;

      try
      {
        Licensing.Key = "file://" + location;
        return true;
      }
      catch (InvalidOperationException e)
      {
        // A message-less InvalidOperationException makes the method return false. Other exception
        // types pass through unchanged.
        if (e.Message.Length != 0)
        {
          throw new LicenseException(e.Message);
        }
        else
        {
          return false;
        }
      }
    }
  }
}
