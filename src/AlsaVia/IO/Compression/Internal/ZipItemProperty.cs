/*
 * Numbered identifiers for item properties, starting at 1 so the enum's default value 0 matches no
 * named property.
 */
namespace AlsaVia.IO.Compression.Internal
{
    internal enum ZipItemProperty
    {
        Name = 1,
        Status = 2,
        Attributes = 3,
        CreationTime = 4,
        LastAccessTime = 5,
        LastWriteTime = 6,
        Comment = 7,
        Size = 8,
        CompressedSize = 9,
        Crc = 10,
        CompressionMethod = 11,
        CompressionLevel = 12,
        EncryptionMethod = 13,
        Password = 14,
        IsDirectory = 15,
        IsFile = 16,
        IsLink = 17,
        LinkTarget = 18,
        ExtraFields = 19,
        UnixPermissions = 20,
        OwnerId = 21,
        GroupId = 22,
        HostSystem = 23,
        VersionNeeded = 24,
        VersionMadeBy = 25,
        GeneralPurposeFlags = 26,
        DataOffset = 27,
    }
}
