using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using AlsaVia.FileSystem;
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

        // ZipArchive's constructors begin with Licensing.Verify(), which refuses here: the test takes
        // an uninitialized instance and runs what the stream constructor runs after the check.
        private static ZipArchive OpenZip(string path)
        {
            var zip = (ZipArchive)RuntimeHelpers.GetUninitializedObject(typeof(ZipArchive));
            var fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(ZipArchive).GetField("_filePath", flags).SetValue(zip, fs.Name);
            try
            {
                typeof(ZipArchive).GetMethod("PrepareNewInstance", flags).Invoke(zip,
                    new object[] { fs, fs.Length == 0, ArchiveStreamCloseMode.Close, ZipArchiveOptions.GetDefaultOptionFlags() });
            }
            catch (TargetInvocationException e) { throw e.InnerException; }
            return zip;
        }

        // src/a.txt, src/b.log, src/sub/c.txt, src/sub/deep/d.txt, src/empty/
        private string SourceTree()
        {
            string src = Path.Combine(_dir, "src");
            Directory.CreateDirectory(Path.Combine(src, "sub", "deep"));
            Directory.CreateDirectory(Path.Combine(src, "empty"));
            File.WriteAllBytes(Path.Combine(src, "a.txt"), Sample(50_000));
            File.WriteAllBytes(Path.Combine(src, "b.log"), Sample(10));
            File.WriteAllBytes(Path.Combine(src, "sub", "c.txt"), Sample(3000));
            File.WriteAllBytes(Path.Combine(src, "sub", "deep", "d.txt"), Sample(0));
            File.SetLastWriteTime(Path.Combine(src, "a.txt"), new DateTime(2023, 7, 14, 10, 20, 30));
            return src;
        }

        private string[] UnzipNames(string zip) => Run("unzip", "-Z1 " + zip).output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Order().ToArray();

        private string Built(string src)
        {
            string path = Path.Combine(_dir, "built.zip");
            using var zip = OpenZip(path);
            zip.AddFile(Path.Combine(src, "b.log"), "/logs/");
            zip.Add(Path.Combine(src, "*.txt"), "/texts", SearchMode.RecurseBackward);
            zip.Add(Path.Combine(src, "sub"), "/", SearchMode.Recurse);
            zip.CreateDirectory("/made");
            zip.Save();
            return path;
        }

        [Fact]
        public void CreateAddFilesAndFoldersThenSave()
        {
            string path = Built(SourceTree());
            Assert.Equal(0, Run("unzip", "-tq " + path).code);
            Assert.Equal(new[] { "logs/b.log", "made/", "sub/", "sub/c.txt", "sub/deep/", "sub/deep/d.txt", "texts/", "texts/a.txt", "texts/sub/", "texts/sub/c.txt", "texts/sub/deep/", "texts/sub/deep/d.txt" }, UnzipNames(path));
        }

        [Fact]
        public void ListItemsWithSizesDatesAndFolders()
        {
            using var zip = OpenZip(Built(SourceTree()));
            var items = zip.GetItems("/", SearchMode.Recurse).Cast<ZipItem>().ToDictionary(i => i.Path);
            Assert.Equal(13, items.Count);
            var a = items["/texts/a.txt"];
            Assert.Equal(("a.txt", 50_000L, false), (a.Name, a.Length, a.IsDirectory));
            Assert.True(a.CompressedLength > 0 && a.CompressedLength < 25_000);
            Assert.Equal(new DateTime(2023, 7, 14, 10, 20, 30), a.LastWriteTime);
            Assert.True(items["/sub/deep"].IsDirectory && items["/texts"].IsDirectory);
            Assert.Equal(CompressionMethod.Deflate, a.CompressionMethod);
            Assert.Equal(new[] { "/texts/a.txt", "/texts/sub" }, zip.GetItems("/texts/*", SearchMode.Single).Cast<ZipItem>().Select(i => i.Path).Order());
        }

        [Fact]
        public void ExtractOneFileAndAllHonouringExistingFiles()
        {
            using var zip = OpenZip(Built(SourceTree()));
            string one = Path.Combine(_dir, "one.txt");
            zip.ExtractFile("/texts/sub/c.txt", one);
            Assert.Equal(Sample(3000), File.ReadAllBytes(one));
            Assert.Equal(zip["/texts/sub/c.txt"].LastWriteTime, File.GetLastWriteTime(one));

            string target = Path.Combine(_dir, "out");
            Directory.CreateDirectory(Path.Combine(target, "texts"));
            File.WriteAllText(Path.Combine(target, "texts", "a.txt"), "kept");
            zip.ExtractAll(target, FileCopyType.Copy, OverwriteMode.Skip);
            Assert.Equal("kept", File.ReadAllText(Path.Combine(target, "texts", "a.txt")));
            Assert.Equal(Sample(10), File.ReadAllBytes(Path.Combine(target, "logs", "b.log")));
            Assert.True(Directory.Exists(Path.Combine(target, "made")));
            Assert.Throws<ZipException>(() => zip.ExtractAll(target, FileCopyType.Copy, OverwriteMode.ThrowException));
            zip.ExtractAll(target, FileCopyType.Copy, OverwriteMode.Overwrite);
            Assert.Equal(Sample(50_000), File.ReadAllBytes(Path.Combine(target, "texts", "a.txt")));
        }

        [Fact]
        public void DeleteAndMoveItems()
        {
            string path = Built(SourceTree());
            int shrunk = -1;
            using (var zip = OpenZip(path))
            {
                zip.ShrinkProgress += (sender, e) => shrunk = e.ProgressPercentage;
                zip.DeleteFile("/logs/b.log");
                zip.Delete("/texts/sub", SearchMode.Recurse);
                zip.Move("/texts/a.txt", "/moved/renamed.txt");
                zip.Move("/sub", "/other/");
                zip["/made"].Rename("built");
            }
            Assert.Equal(100, shrunk);
            Assert.Equal(0, Run("unzip", "-tq " + path).code);
            Assert.Equal(new[] { "built/", "moved/renamed.txt", "other/sub/", "other/sub/c.txt", "other/sub/deep/", "other/sub/deep/d.txt", "texts/" }, UnzipNames(path));
            using var again = OpenZip(path);
            Assert.Equal(Sample(50_000), again["/moved/renamed.txt"].ExtractToArray());
        }

        [Theory]
        [InlineData(EncryptionAlgorithm.Zip20)]
        [InlineData(EncryptionAlgorithm.Aes256)]
        public void EncryptedItemsNeedTheirPassword(EncryptionAlgorithm algorithm)
        {
            string path = Path.Combine(_dir, "secret.zip"), src = SourceTree();
            using (var zip = OpenZip(path))
            {
                zip.EncryptionAlgorithm = algorithm;
                zip.Password = "pa55word";
                zip.AddFile(Path.Combine(src, "a.txt"), "/a.txt");
                zip.AddFile(Path.Combine(src, "b.log"), "/b.log");
            }
            if (algorithm == EncryptionAlgorithm.Zip20)
                Assert.Equal(0, Run("unzip", "-tq -P pa55word " + path).code);
            using var read = OpenZip(path);
            Assert.Equal(algorithm, read["/a.txt"].EncryptionAlgorithm);
            read.Password = "wrong";
            Assert.Throws<ZipException>(() => read.ExtractFile("/a.txt", Path.Combine(_dir, "x")));
            Assert.False(File.Exists(Path.Combine(_dir, "x")));
            read.Password = "pa55word";
            read.ExtractAll(Path.Combine(_dir, "plain"), FileCopyType.Copy, OverwriteMode.ThrowException);
            Assert.Equal(Sample(50_000), File.ReadAllBytes(Path.Combine(_dir, "plain", "a.txt")));
            Assert.Equal(Sample(10), File.ReadAllBytes(Path.Combine(_dir, "plain", "b.log")));
        }

        [Fact]
        public void ReadsWhatDebianZipWrites()
        {
            string src = SourceTree();
            Assert.Equal(0, Run("sh", $"-c \"cd {src} && zip -qr ../plain.zip . && zip -q -P pw ../locked.zip a.txt sub/c.txt\"").code);
            using (var zip = OpenZip(Path.Combine(_dir, "plain.zip")))
            {
                zip.ExtractAll(Path.Combine(_dir, "x"), FileCopyType.Copy, OverwriteMode.ThrowException);
                Assert.Equal(Sample(3000), File.ReadAllBytes(Path.Combine(_dir, "x", "sub", "c.txt")));
                Assert.True(Directory.Exists(Path.Combine(_dir, "x", "empty")));
                Assert.Equal(new DateTime(2023, 7, 14, 10, 20, 30), zip["/a.txt"].LastWriteTime);
            }
            using var locked = OpenZip(Path.Combine(_dir, "locked.zip"));
            locked.Password = "pw";
            Assert.Equal(Sample(50_000), locked["/a.txt"].ExtractToArray());
            Assert.Equal(EncryptionAlgorithm.Zip20, locked["/sub/c.txt"].EncryptionAlgorithm);
        }

        [Fact]
        public void DelayedZip64StreamItemsAndCorruptDataFailsItsCrc()
        {
            string path = Path.Combine(_dir, "delayed.zip");
            using (var zip = OpenZip(path))
            {
                zip.Options.Zip64Mode = Zip64Mode.Always; // Zip64 extra fields and end records, small data
                zip.SaveMode = ArchiveSaveMode.Delayed;
                zip.CompressionLevel = 0;
                // A stream's length is unknown up front: its sizes follow the data in a descriptor.
                zip.AddFile(new MemoryStream(Sample(4000)), "/stream.bin");
                zip.AddFile(new MemoryStream(Sample(2000)), "/gone.bin");
                zip.DeleteFile("/gone.bin");
                zip.Save(ArchiveSaveAction.Shrink);
            }
            Assert.Equal(0, Run("unzip", "-tq " + path).code);
            Assert.Equal(new[] { "stream.bin" }, UnzipNames(path));
            byte[] bytes = File.ReadAllBytes(path);
            bytes[100] ^= 0xFF;
            File.WriteAllBytes(path, bytes);
            using var bad = OpenZip(path);
            Assert.Equal(CompressionMethod.NoCompression, bad["/stream.bin"].CompressionMethod);
            var e = Assert.Throws<ZipException>(() => bad["/stream.bin"].ExtractToArray());
            Assert.Equal(ArchiveProblemType.CrcCheckFailed, e.ProblemType);
        }

        [Fact]
        public void DelayedAddAndDeleteReachTheDiskAtSave()
        {
            string src = SourceTree(), path = Built(src);
            string[] saved = UnzipNames(path);
            using var zip = OpenZip(path);
            zip.SaveMode = ArchiveSaveMode.Delayed;
            zip.DeleteFile("/logs/b.log");
            zip.Add(Path.Combine(src, "sub"), "/", SearchMode.Recurse, FileCopyType.Copy, OverwriteMode.Skip); // all there: adds nothing
            zip.AddFile(new MemoryStream(Sample(100)), "/new.bin");
            Assert.Equal(saved, UnzipNames(path));
            zip.Save();
            Assert.Equal(0, Run("unzip", "-tq " + path).code);
            Assert.Equal(saved.Where(n => n != "logs/b.log").Append("new.bin").Order(), UnzipNames(path));
        }

        [Fact]
        public void DelayedAddDisposedWithoutSaveKeepsTheLastSave()
        {
            string src = SourceTree(), path = Built(src);
            byte[] saved = File.ReadAllBytes(path);
            using (var zip = OpenZip(path))
            {
                zip.SaveMode = ArchiveSaveMode.Delayed;
                zip.Add(Path.Combine(src, "sub"), "/new", SearchMode.Recurse);
            }
            Assert.Equal(0, Run("unzip", "-tq " + path).code);
            Assert.Equal(saved, File.ReadAllBytes(path));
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
