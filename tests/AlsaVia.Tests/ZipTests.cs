using System.Diagnostics;
using AlsaVia.IO.Compression;
using AlsaVia.IO.Compression.Streams;
using Xunit;

namespace AlsaVia.Tests
{
    // Part 021: ZIP archives and the gzip/deflate/zlib streams, on temp folders, checked against
    // Debian's zip, unzip and gzip.
    public class ZipTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("zip-tests").FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        private static byte[] Sample(int size)
        {
            var data = new byte[size];
            for (int i = 0; i < size; i++) data[i] = (byte)("The quick brown fox "[i % 20] ^ (i / 997));
            return data;
        }

        private static (int code, string output) Run(string file, string args)
        {
            var psi = new ProcessStartInfo(file, args) { RedirectStandardOutput = true, RedirectStandardError = true };
            using var p = Process.Start(psi);
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            return (p.ExitCode, output);
        }

        [Theory]
        [InlineData(CompressionFormat.Deflate)]
        [InlineData(CompressionFormat.Zlib)]
        [InlineData(CompressionFormat.Gzip)]
        public void StreamsRoundTrip(CompressionFormat format)
        {
            byte[] data = Sample(300_000);
            var packed = new MemoryStream();
            using (var c = new CompressionStream(packed, OpenMode.Write, format, CompressionMethod.Deflate, 9, true))
            {
                c.Write(data, 0, 1000);
                c.Write(data, 1000, data.Length - 1000);
            }
            Assert.True(packed.Length < data.Length / 2);
            packed.Position = 0;
            using var d = new DecompressionStream(packed, OpenMode.Read, format, CompressionMethod.Deflate);
            var result = new MemoryStream();
            d.CopyTo(result);
            Assert.Equal(data, result.ToArray());
        }

        [Fact]
        public void GzipIsReadByDebianGzipAndBack()
        {
            byte[] data = Sample(100_000);
            string gz = Path.Combine(_dir, "data.gz");
            using (var c = new GzipCompressionStream(File.Create(gz), OpenMode.Write, 6, "data.bin", new DateTime(2024, 5, 1, 12, 0, 0), null))
                c.Write(data, 0, data.Length);
            Assert.Equal(0, Run("gzip", "-t " + gz).code);
            Assert.Equal("data.bin", Run("gzip", "-lN " + gz).output.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)[^1].Split('/')[^1]);

            string plain = Path.Combine(_dir, "other.txt");
            File.WriteAllBytes(plain, data);
            Assert.Equal(0, Run("gzip", "-N " + plain).code);
            using var d = new GzipDecompressionStream(File.OpenRead(plain + ".gz"), OpenMode.Read);
            var result = new MemoryStream();
            d.CopyTo(result);
            Assert.Equal(data, result.ToArray());
            Assert.Equal("other.txt", d.FileName);
        }

        [Fact]
        public void GzipMembersAreReadOneByOne()
        {
            var packed = new MemoryStream();
            using (var c = new GzipCompressionStream(packed, OpenMode.Write))
            {
                c.Write(Sample(300_000), 0, 300_000);
                c.StartNextFile("second", null, "note");
                c.Write(Sample(70), 0, 70);
            }
            var d = new GzipDecompressionStream(new MemoryStream(packed.ToArray()), OpenMode.Read);
            Assert.Equal(Sample(300_000), ReadAll(d));
            Assert.True(d.ReadNextFileHeader());
            Assert.Equal(("second", "note"), (d.FileName, d.Comment));
            Assert.Equal(Sample(70), ReadAll(d));
            Assert.False(d.ReadNextFileHeader());
        }

        [Fact]
        public void DamagedOrTruncatedDataIsRefused()
        {
            var packed = new MemoryStream();
            using (var c = new GzipCompressionStream(packed, OpenMode.Write))
                c.Write(Sample(5000), 0, 5000);
            byte[] bytes = packed.ToArray();
            byte[] badCrc = (byte[])bytes.Clone();
            badCrc[^6] ^= 1;
            Assert.Throws<InvalidDataException>(() => ReadAll(new GzipDecompressionStream(new MemoryStream(badCrc), OpenMode.Read)));
            Assert.Throws<InvalidOperationException>(() => ReadAll(new GzipDecompressionStream(new MemoryStream(bytes, 0, bytes.Length - 3), OpenMode.Read)));
        }

        [Fact]
        public void ZipCryptoStreamsRoundTripAndRefuseWrongPasswords()
        {
            byte[] data = Sample(10_000), pw = "secret"u8.ToArray();
            const uint check = 0xA1B2C3D4;
            var packed = new MemoryStream();
            using (var e = new ZipCryptoEncryptStream(packed, OpenMode.Write, pw, check, true))
                e.Write(data, 0, data.Length);
            byte[] bytes = packed.ToArray();
            Assert.Equal(data.Length + 12, bytes.Length);
            using (var d = new ZipCryptoDecryptStream(new MemoryStream(bytes), OpenMode.Read, pw, bytes.Length, check, false))
                Assert.Equal(data, ReadAll(d));
            // The header holds one check byte, so one wrong password in 256 gets past it.
            int refused = 0;
            foreach (string wrong in new[] { "Secret", "secret1", "guess" })
            {
                try { new ZipCryptoDecryptStream(new MemoryStream(bytes), OpenMode.Read, System.Text.Encoding.ASCII.GetBytes(wrong), bytes.Length, check, false); }
                catch (System.Security.Cryptography.CryptographicException) { refused++; }
            }
            Assert.True(refused >= 2);
        }

        [Fact]
        public void AesStreamsRoundTripAndRefuseWrongPasswords()
        {
            byte[] data = Sample(70_000), pw = "secret"u8.ToArray();
            var packed = new MemoryStream();
            using (var e = new AesEncryptStream(packed, OpenMode.Write, EncryptionAlgorithm.Aes256, pw, true))
                e.Write(data, 0, data.Length);
            byte[] bytes = packed.ToArray();
            Assert.Equal(16 + 2 + data.Length + 10, bytes.Length);
            using (var d = new AesDecryptStream(new MemoryStream(bytes), OpenMode.Read, EncryptionAlgorithm.Aes256, pw, bytes.Length, false))
                Assert.Equal(data, ReadAll(d));
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() =>
                ReadAll(new AesDecryptStream(new MemoryStream(bytes), OpenMode.Read, EncryptionAlgorithm.Aes256, "Secret"u8.ToArray(), bytes.Length, false)));
            bytes[30] ^= 1;
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() =>
                ReadAll(new AesDecryptStream(new MemoryStream(bytes), OpenMode.Read, EncryptionAlgorithm.Aes256, pw, bytes.Length, false)));
        }

        private static byte[] ReadAll(Stream s)
        {
            var m = new MemoryStream();
            var buf = new byte[4096];
            int n;
            while ((n = s.Read(buf, 0, buf.Length)) > 0) m.Write(buf, 0, n);
            return m.ToArray();
        }
    }
}
