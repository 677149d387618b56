/*
 * Accepts only the Crc, MD5 and SHA1 checksum types and throws an argument-out-of-range error
 * naming the given parameter for any other value.
 */
namespace AlsaVia.Net;

internal static class ChecksumTypeValidator
{
  public static void Validate(FtpChecksumType checksumType, string paramName)
  {
    switch (checksumType)
    {
      case FtpChecksumType.Crc:
      case FtpChecksumType.MD5:
      case FtpChecksumType.SHA1:
        break;
      default:
        throw ArgumentChecks.CreateArgumentOutOfRange(paramName, (object) checksumType, "Invalid enum value.");
    }
  }
}
