/*
 * Flag bits for an item's general purpose flags: single named bits plus named combinations of
 * them.
 */
namespace AlsaVia.IO.Compression.Internal
{
    using System;

    [Flags]
    internal enum ZipItemFormat
    {
        EncryptedFile = 0x0001,
        CompressionOption1 = 0x0002,
        CompressionOption2 = 0x0004,
        DataDescriptor = 0x0008,
        EnhancedDeflating = 0x0010,
        CompressedPatchedData = 0x0020,
        StrongEncryption = 0x0040,
        Unused7 = 0x0080,
        Unused8 = 0x0100,
        Unused9 = 0x0200,
        Unused10 = 0x0400,
        Reserved15 = 0x8000,
        /// <summary>
        /// Combinations: 0x0021 is EncryptedFile with CompressedPatchedData, 0x0041 is
        /// EncryptedFile with StrongEncryption, and 0x0061 sets all three.
        /// </summary>
        EncryptedPatchedData = 0x0021,
        StrongEncryptedFile = 0x0041,
        StrongEncryptedPatchedData = 0x0061,
        StrongEncryptedFileUnused7 = 0x00C1,
        /// <summary>
        /// 0x041C is Unused10, EnhancedDeflating, DataDescriptor and CompressionOption2 together
        /// (0x0400 | 0x0010 | 0x0008 | 0x0004).
        /// </summary>
        UnsupportedOptions = 0x041C,
    }
}
