/*
 * Helpers and enumerations for an IMAP client: ImapUtils turns client values into protocol text
 * and parses server text back. Folder names go through the modified UTF-7 scheme of IMAP, where
 * printable ASCII is kept and other runs become UTF-16 big-endian base64 between '&' and '-'.
 * Strings become atoms or quoted strings, dates become IMAP date-time text, and flag sets become
 * parenthesised lists. In the other direction, flag lists become ImapMessageFlags plus keyword
 * arrays, and sequence sets expand into explicit number arrays; the helpers keep no mutable state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using AlsaVia.Mime.Headers;
using AlsaVia.Net;

internal enum ImapStringFormat : int
{
    Atom = 0,
    Quoted = 1,
    Literal = 2,
}

[System.Flags]
internal enum ImapSendFlags : int
{
    None = 0,
    Flush = 1,
    FlushAll = 3,
}

internal enum ImapCommandState : int
{
    None = 0,
    Sent = 1,
    Continuation = 2,
    Completed = 3,
}

internal enum ImapWaitState : int
{
    None = 0,
    Waiting = 1,
    Done = 2,
}

internal enum ImapFetchSource : int
{
    Headers = 1,
    Body = 2,
}

internal enum ImapChannelState : int
{
    Connected = 1,
    Secured = 2,
    Closed = 3,
}

internal enum ImapReadState : int
{
    None = 0,
    Waiting = 1,
    Done = 2,
    Aborted = 3,
}

internal enum ImapResponseKind : int
{
    None = 0,
    Ok = 1,
    No = 3,
    Bad = 4,
    Bye = 5,
    PreAuth = 6,
    Unknown = 15,
}

internal enum ImapLineKind : int
{
    Text = 0,
    Literal = 1,
    End = 2,
}

internal enum ImapCloseMode : int
{
    Graceful = 0,
    Abort = 1,
}

internal delegate void ImapAsyncCompletedHandler<T>(T e) where T : System.ComponentModel.AsyncCompletedEventArgs;

internal delegate void ImapEventCallback<T>(T e) where T : System.EventArgs;

internal interface IImapChannel
{
    ImapChannelState State { get; }
    void Send(byte[] buffer, int offset, int count, ImapSendFlags flags);
    int Receive(byte[] buffer, int offset, int count);
    int Available();
}

internal interface ISslSettingsProvider
{
    SslSettings Settings { get; }
    bool HasCertificateValidation { get; }
    void ValidateCertificate(SslCertificateValidationEventArgs e);
}

internal sealed class ImapUtils
{
    /// <summary>
    /// Builds short text standing in for literal contents, e.g. 42 gives "...42 bytes...".
    /// </summary>
    internal static string FormatLiteralPlaceholder(int length)
    {
        return string.Format(CultureInfo.InvariantCulture, "...{0} bytes...", length);
    }

    /// <summary>
    /// Uses the default integer style, so surrounding whitespace and a sign are accepted; format
    /// and overflow errors yield defaultValue.
    /// </summary>
    internal static int ParseInt(string value, int defaultValue)
    {
        try
        {
            return int.Parse(value, CultureInfo.InvariantCulture);
        }
        catch (FormatException)
        {
        }
        catch (OverflowException)
        {
        }
        return defaultValue;
    }

    /// <summary>
    /// NumberStyles.None accepts digits only, so " 3", "+3" or "*" return defaultValue, as do
    /// values above uint.MaxValue.
    /// </summary>
    internal static uint ParseUInt(string value, uint defaultValue)
    {
        try
        {
            return uint.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture);
        }
        catch (FormatException)
        {
        }
        catch (OverflowException)
        {
        }
        return defaultValue;
    }

    /// <summary>
    /// Same digits-only rule as ParseUInt, applied to the long range.
    /// </summary>
    internal static long ParseLong(string value, long defaultValue)
    {
        try
        {
            return long.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture);
        }
        catch (FormatException)
        {
        }
        catch (OverflowException)
        {
        }
        return defaultValue;
    }

    /// <summary>
    /// Characters that force ToAstring to quote a value instead of sending it as an atom.
    /// </summary>
    private const string Specials = "(){%*\"\\]";

    /// <summary>
    /// Fixed English month abbreviations, so FormatDate does not depend on the current culture.
    /// </summary>
    private static readonly string[] MonthNames = new string[] {
      "Jan",
      "Feb",
      "Mar",
      "Apr",
      "May",
      "Jun",
      "Jul",
      "Aug",
      "Sep",
      "Oct",
      "Nov",
      "Dec"
    };

    /// <summary>
    /// Private constructor: all members are static and the class is never instantiated.
    /// </summary>
    private ImapUtils()
    {
    }

    /// <summary>
    /// Reverses EncodeFolderName. Text outside '&amp;'...'-' is copied, "&amp;-" becomes '&amp;',
    /// and anything else between the markers is base64 of UTF-16 big-endian text. Whenever a shift
    /// cannot be decoded, the whole input is returned unchanged rather than a partial result.
    /// </summary>
    public static string DecodeFolderName(string s)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] != '&')
            {
                stringBuilder.Append(s[i]);
                continue;
            }
            int num = s.IndexOf('-', i);
            // s[i] is '&', so the index can only be at or before i when it is -1, meaning no
            // closing '-' follows.
            if (num <= i)
            {
                return s;
            }
            if (num == i + 1)
            {
                stringBuilder.Append('&');
            }
            else
            {
                // IMAP base64 uses ',' where standard base64 uses '/'; it is swapped back before
                // decoding.
                string b64 = s.Substring(i + 1, num - i - 1).Replace(',', '/');
                // Restores the stripped '=' padding up to the next multiple of four: a length of 6
                // gives (5 | 3) + 1 = 8, so two '=' are added; a length of 4 stays 4.
                b64 = b64.PadRight((b64.Length - 1 | 3) + 1, '=');
                try
                {
                    byte[] array = Convert.FromBase64String(b64);
                    stringBuilder.Append(Encoding.BigEndianUnicode.GetString(array, 0, array.Length));
                }
                catch
                {
                    return s;
                }
            }
            // Jumps to the closing '-' so the loop increment resumes just past it.
            i = num;
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Printable ASCII (0x20 to 0x7E) is copied, with '&amp;' written as "&amp;-". Each run of
    /// other characters is encoded together as one shift, so three consecutive non-ASCII characters
    /// give a single "&amp;...-" block.
    /// </summary>
    public static string EncodeFolderName(string s)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] >= ' ' && s[i] < '\u007f')
            {
                stringBuilder.Append(s[i]);
                if (s[i] == '&')
                {
                    stringBuilder.Append('-');
                }
                continue;
            }
            int num = i + 1;
            // Extends the run to the next printable ASCII character or the end of the string.
            while (num < s.Length && (s[num] < ' ' || s[num] >= '\u007f'))
            {
                num++;
            }
            byte[] bytes = Encoding.BigEndianUnicode.GetBytes(s.Substring(i, num - i));
            string text = Convert.ToBase64String(bytes, 0, bytes.Length);
            // Set to the last character of the run because the loop increment moves i onto num.
            i = num - 1;
            stringBuilder.Append('&');
            // The IMAP form drops base64 padding and writes '/' as ','; DecodeFolderName undoes
            // both steps.
            text = text.TrimEnd(new char[]
            {
                '='
            }).Replace('/', ',');
            stringBuilder.Append(text);
            stringBuilder.Append('-');
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Wraps the value in double quotes and escapes only backslash and double quote, e.g. a"b
    /// becomes "a\"b".
    /// </summary>
    public static string ToQuoted(string s)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append('"');
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '\\' || c == '"')
            {
                stringBuilder.Append('\\');
            }
            stringBuilder.Append(c);
        }
        stringBuilder.Append('"');
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Produces the IMAP date-time form "dd-Mon-yyyy HH:mm:ss +hhmm" in the message's own offset:
    /// local time is UTC plus the offset. For an offset of -5:30 the sign is '-', hours 5 and
    /// minutes 30, giving "-0530".
    /// </summary>
    public static string FormatDate(MailDateTime date)
    {
        TimeSpan timeZone = date.TimeZone;
        DateTime dateTime = date.UniversalTime + timeZone;
        char c = '+';
        // The sign is taken from the whole TimeSpan, because a -0:30 offset has Hours of 0 and
        // only a negative Minutes part.
        if (timeZone.Ticks < 0L)
        {
            c = '-';
        }
        int num = Math.Abs(timeZone.Hours);
        int num2 = Math.Abs(timeZone.Minutes);
        string v = MonthNames[dateTime.Month - 1];
        return string.Format(CultureInfo.InvariantCulture, "{0:dd}-{1}-{0:yyyy HH:mm:ss} {2}{3:00}{4:00}", dateTime, v, c, num, num2);
    }

    /// <summary>
    /// Writes each set system flag followed by a space in the fixed order Answered, Deleted, Draft,
    /// Flagged, Seen. Recent and Keywords are never written.
    /// </summary>
    private static void AppendFlags(StringBuilder sb, ImapMessageFlags flags)
    {
        if ((flags & ImapMessageFlags.Answered) != 0)
        {
            sb.Append("\\Answered ");
        }
        if ((flags & ImapMessageFlags.Deleted) != 0)
        {
            sb.Append("\\Deleted ");
        }
        if ((flags & ImapMessageFlags.Draft) != 0)
        {
            sb.Append("\\Draft ");
        }
        if ((flags & ImapMessageFlags.Flagged) != 0)
        {
            sb.Append("\\Flagged ");
        }
        if ((flags & ImapMessageFlags.Seen) != 0)
        {
            sb.Append("\\Seen ");
        }
    }

    /// <summary>
    /// Seen|Deleted gives "(\Deleted \Seen)"; with no flags the result is "()".
    /// </summary>
    internal static StringBuilder FormatFlags(ImapMessageFlags flags)
    {
        StringBuilder stringBuilder = new StringBuilder("(");
        AppendFlags(stringBuilder, flags);
        // Drops the trailing space left by the last flag; a length of 1 means only "(" is present
        // and nothing is removed.
        if (stringBuilder.Length > 1)
        {
            stringBuilder.Length--;
        }
        stringBuilder.Append(')');
        return stringBuilder;
    }

    /// <summary>
    /// Keywords are appended after the system flags exactly as given, unescaped, so CheckKeywords
    /// is the place that rejects unusable ones; a null array adds nothing.
    /// </summary>
    internal static StringBuilder FormatFlags(ImapMessageFlags flags, string[] keywords)
    {
        StringBuilder stringBuilder = new StringBuilder("(");
        AppendFlags(stringBuilder, flags);
        if (keywords != null)
        {
            for (int i = 0; i < keywords.Length; i++)
            {
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} ", keywords[i]);
            }
        }
        if (stringBuilder.Length > 1)
        {
            stringBuilder.Length--;
        }
        stringBuilder.Append(')');
        return stringBuilder;
    }


    /// <summary>
    /// Rejects any keyword containing space, control characters, DEL or non-ASCII, or starting with
    /// a backslash, which would read as a system flag. A null array passes.
    /// </summary>
    public static void CheckKeywords(string[] keywords)
    {
        if (keywords == null)
        {
            return;
        }
        foreach (string text in keywords)
        {
            int i;
            for (i = 0; i < text.Length; i++)
            {
                if (text[i] <= ' ' || text[i] >= '\u007f' || (text[i] == '\\' && i == 0))
                {
                    throw new ArgumentException(string.Format("Invalid keyword '{0}'", text), "keywords");
                }
            }
        }
    }

    /// <summary>
    /// Returns the value as a bare atom when it holds only printable ASCII with no space or
    /// specials, e.g. INBOX. "My Folder" and the empty string come back quoted. Null is returned
    /// for any character outside printable ASCII, even after a special was seen, so callers must
    /// fall back to another form such as a literal.
    /// </summary>
    public static string ToAstring(string value)
    {
        bool flag = false;
        for (int i = 0; i < value.Length; i++)
        {
            if (value[i] == ' ' || Specials.IndexOf(value[i]) >= 0)
            {
                flag = true;
            }
            if (value[i] < ' ' || value[i] >= '\u007f')
            {
                return null;
            }
        }
        if (flag || value.Length == 0)
        {
            value = ToQuoted(value);
        }
        return value;
    }

    /// <summary>
    /// Collects the entries of list, read by index up to ___ddY5D, that are non-null and do not
    /// start with a backslash. Returns null, not an empty array, when there are none.
    /// </summary>
    internal static string[] GetKeywords(___ddY1D list)
    {
        ArrayList arrayList = null;
        for (int i = 0; i < list.___ddY5D; i++)
        {
            string text = list.___ddC3D(i);
            if (text != null && !text.StartsWith("\\"))
            {
                if (arrayList == null)
                {
                    arrayList = new ArrayList();
                }
                arrayList.Add(text);
            }
        }
        if (arrayList == null)
        {
            return null;
        }
        return (string[])arrayList.ToArray(typeof(string));
    }

    /// <summary>
    /// Matches entries case-insensitively against the system flag names; "\*" sets Keywords, and
    /// unknown names or non-system entries are ignored.
    /// </summary>
    internal static ImapMessageFlags GetFlags(___ddY1D list)
    {
        ImapMessageFlags imapMessageFlags = ImapMessageFlags.None;
        for (int i = 0; i < list.___ddY5D; i++)
        {
            string text = list.___ddC3D(i);
            if (text != null)
            {
                switch (text.ToUpper(CultureInfo.InvariantCulture))
                {
                    case "\\ANSWERED":
                        imapMessageFlags |= ImapMessageFlags.Answered;
                        break;
                    case "\\FLAGGED":
                        imapMessageFlags |= ImapMessageFlags.Flagged;
                        break;
                    case "\\DELETED":
                        imapMessageFlags |= ImapMessageFlags.Deleted;
                        break;
                    case "\\SEEN":
                        imapMessageFlags |= ImapMessageFlags.Seen;
                        break;
                    case "\\DRAFT":
                        imapMessageFlags |= ImapMessageFlags.Draft;
                        break;
                    case "\\RECENT":
                        imapMessageFlags |= ImapMessageFlags.Recent;
                        break;
                    case "\\*":
                        imapMessageFlags |= ImapMessageFlags.Keywords;
                        break;
                }
            }
        }
        return imapMessageFlags;
    }

    /// <summary>
    /// Expands an IMAP sequence set of comma-separated numbers and a:b ranges into every number it
    /// covers, in the given order. "2:4,7" gives [2, 3, 4, 7], and duplicates such as "1,1" are
    /// kept. Empty items, zero, non-digit text such as "*", and descending ranges like "5:3" all
    /// throw a ParsingError ImapException.
    /// </summary>
    internal static uint[] ParseSequenceSet(string sequenceSet)
    {
        if (sequenceSet == null || sequenceSet.Length == 0)
        {
            throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
        }
        List<uint> list = new List<uint>();
        string[] array = sequenceSet.Split(new char[]
        {
            ','
        });
        foreach (string text in array)
        {
            uint num;
            uint num2;
            uint num3;
            if (text.Length == 0)
            {
                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
            }
            string[] array2 = text.Split(new char[]
            {
                ':'
            });
            if (array2.Length < 1 || array2.Length > 2)
            {
                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
            }
            num = ParseUInt(array2[0], 0u);
            if (num <= 0u)
            {
                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
            }
            if (array2.Length == 2)
            {
                num2 = ParseUInt(array2[1], 0u);
                if (num2 <= 0u)
                {
                    throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
                }
            }
            else
            {
                num2 = num;
            }
            if (num > num2)
            {
                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
            }
            // Caps the total element count at int.MaxValue so the List cannot overflow; the sums
            // are done in ulong so they cannot wrap.
            if ((ulong)list.Count + (ulong)(num2 - num) + 1uL > (ulong)int.MaxValue)
            {
                throw new ImapException("Unable to parse server response.", ImapExceptionStatus.ParsingError);
            }
            // Stops by comparing with num2 after adding rather than looping while num3 <= num2, so
            // a range ending at uint.MaxValue does not wrap around and run forever.
            for (num3 = num; ; num3 += 1u)
            {
                list.Add(num3);
                if (num3 == num2)
                {
                    break;
                }
            }
        }
        return list.ToArray();
    }
}

namespace AlsaVia.Net
{
    public enum ImapAuthentication : int
    {
        Auto = 0,
        Plain = 1,
        DigestMD5 = 2,
        CramMD5 = 3,
        Login = 4,
        ClearText = 5,
        Ntlm = 7,
        External = 8,
        GssApi = 9,
        OAuth20 = 10,
    }

    public delegate void ImapCommandSentEventHandler(object sender, ImapCommandSentEventArgs e);

    public enum ImapExceptionStatus : int
    {
        ConnectFailure = 0,
        ConnectionClosed = 1,
        SocketError = 2,
        NameResolutionFailure = 3,
        Pending = 4,
        ProtocolError = 5,
        ProxyNameResolutionFailure = 6,
        OperationAborted = 7,
        UnclassifiableError = 8,
        ServerProtocolViolation = 9,
        Timeout = 10,
        AsyncError = 11,
        LoginRequired = 12,
        OperationFailure = 13,
        ParsingError = 14,
    }

    [System.Flags]
    public enum ImapExtensions : long
    {
        /// <summary>
        /// All (31) is the five extension bits combined.
        /// </summary>
        UniqueIdPlus = 1L,
        LiteralPlus = 2L,
        Idle = 4L,
        Xlist = 8L,
        Compression = 16L,
        All = 31L,
    }

    public enum ImapFlagAction : int
    {
        Add = 0,
        Remove = 1,
        Replace = 2,
    }

    public enum ImapFolderListMode : int
    {
        All = 0,
        Subscribed = 1,
    }

    public enum ImapFolderSpecialUse : int
    {
        None = 0,
        Inbox = 1,
        All = 2,
        Archive = 3,
        Drafts = 4,
        Flagged = 5,
        Junk = 6,
        Sent = 7,
        Trash = 8,
        Important = 9,
    }

    [System.Flags]
    public enum ImapListFields : int
    {
        /// <summary>
        /// Fast (31) combines the first five fields; Envelope (287) is 256 plus Fast, and
        /// FullHeaders (799) is 512 plus Envelope.
        /// </summary>
        SequenceNumber = 1,
        UniqueId = 2,
        Length = 4,
        Flags = 8,
        ReceivedDate = 16,
        Fast = 31,
        Envelope = 287,
        FullHeaders = 799,
        Body = 1024,
        /// <summary>
        /// AttachmentInfo and MessageStructure share 2048, so they are the same value.
        /// </summary>
        AttachmentInfo = 2048,
        MessageStructure = 2048,
    }

    [System.Flags]
    public enum ImapMessageFlags : int
    {
        None = 0,
        Seen = 1,
        Answered = 2,
        Flagged = 4,
        Deleted = 8,
        Draft = 16,
        Recent = 32,
        /// <summary>
        /// Set by GetFlags when the server lists "\*"; FormatFlags never writes it.
        /// </summary>
        Keywords = 4096,
    }

    public enum ImapMessageInfoComparerType : int
    {
        SequenceNumber = 0,
        OriginationDate = 1,
        ReceivedDate = 2,
        From = 3,
        To = 4,
        Subject = 5,
    }

    public enum ImapMessagePartKind : int
    {
        Text = 0,
        LinkedResource = 1,
        Attachment = 2,
    }

    public enum ImapNotification : int
    {
        None = 0,
        MessageCount = 1,
        RecentMessages = 2,
        MessageRemoved = 3,
        MessageInfo = 4,
        Failure = 5,
        ProtocolError = 6,
        Success = 7,
        ClosingConnection = 8,
        Alert = 9,
        ValidityId = 10,
    }

    public delegate void ImapNotificationEventHandler(object sender, ImapNotificationEventArgs e);

    [System.Flags]
    public enum ImapOptions : int
    {
        None = 0,
        IgnoreUnparsableHeaders = 1,
        IgnoreUnparsableSignatures = 2,
        UsePeekForGetMessage = 4,
    }

    public enum ImapResponseCode : int
    {
        Unknown = -1,
        Ok = 0,
        ContinuationRequest = 1,
        Unsolicited = 2,
        No = 3,
        Bad = 4,
    }

    public delegate void ImapResponseReadEventHandler(object sender, ImapResponseReadEventArgs e);

    public enum ImapSearchParameterType : int
    {
        And = 0,
        Or = 1,
        Not = 2,
        Leaf = 3,
    }

    public enum ImapSecurity : int
    {
        Unsecure = 0,
        /// <summary>
        /// Explicit and Secure both equal 2 and are the same value.
        /// </summary>
        Implicit = 1,
        Explicit = 2,
        Secure = 2,
    }

    public enum ImapState : int
    {
        Disconnected = 0,
        Connecting = 1,
        Ready = 2,
        Sending = 3,
        Reading = 4,
        Disposed = 6,
    }

    public delegate void ImapStateChangedEventHandler(object sender, ImapStateChangedEventArgs e);

    public delegate void ImapTransferProgressEventHandler(object sender, ImapTransferProgressEventArgs e);

    public enum ImapTransferState : int
    {
        None = 0,
        Downloading = 1,
        Uploading = 2,
    }
}
