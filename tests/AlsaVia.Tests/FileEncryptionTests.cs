using System.IO;
using System.Runtime.CompilerServices;
using AlsaVia.Legacy;
using AlsaVia.Security;
using Xunit;

namespace AlsaVia.Tests
{
	// 001 on temp files and memory streams. FileEncryption's constructor is only the licence check,
	// so each test starts from an uninitialized instance and sets the public properties.
	public class FileEncryptionTests : IDisposable
	{
		private readonly string dir = Directory.CreateTempSubdirectory("enc-").FullName;

		public void Dispose() => Directory.Delete(dir, true);

		private static FileEncryption Create(string password, FileEncryptionAlgorithm algorithm = FileEncryptionAlgorithm.AesCbc)
		{
			var encryption = (FileEncryption)RuntimeHelpers.GetUninitializedObject(typeof(FileEncryption));
			encryption.Password = password;
			encryption.EncryptionAlgorithm = algorithm;
			return encryption;
		}

		private static byte[] Data(int length) => Enumerable.Range(0, length).Select(i => (byte)(i * 7 + i / 251)).ToArray();

		private string PathOf(string name) => Path.Combine(dir, name);

		[Theory]
		[InlineData(FileEncryptionAlgorithm.AesXts)]
		[InlineData(FileEncryptionAlgorithm.AesCbc)]
		[InlineData(FileEncryptionAlgorithm.TripleDesCbc)]
		[InlineData(FileEncryptionAlgorithm.TwofishCbc)]
		public void FileRoundTripsWithEachAlgorithm(FileEncryptionAlgorithm algorithm)
		{
			byte[] plain = Data(100_003);
			File.WriteAllBytes(PathOf("plain"), plain);

			Create("secret", algorithm).Encrypt(PathOf("plain"), PathOf("enc"));
			byte[] encrypted = File.ReadAllBytes(PathOf("enc"));
			Assert.True(encrypted.Length > plain.Length);
			Assert.Equal(-1, encrypted.AsSpan().IndexOf(plain.AsSpan(1000, 32)));

			Create("secret").Decrypt(PathOf("enc"), PathOf("back"));
			Assert.Equal(plain, File.ReadAllBytes(PathOf("back")));
		}

		// Empty input and whole blocks / XTS data units (the final block carries no data) as well as
		// an odd length; the target stream stays open for the caller.
		[Theory]
		[InlineData(FileEncryptionAlgorithm.AesXts, 0)]
		[InlineData(FileEncryptionAlgorithm.AesXts, 16384)]
		[InlineData(FileEncryptionAlgorithm.TwofishCbc, 4096)]
		[InlineData(FileEncryptionAlgorithm.TripleDesCbc, 77)]
		public void StreamRoundTrips(FileEncryptionAlgorithm algorithm, int length)
		{
			byte[] plain = Data(length);
			var encrypted = new MemoryStream();
			Create("pw", algorithm).Encrypt(new MemoryStream(plain), encrypted);
			Assert.True(encrypted.CanWrite);

			encrypted.Position = 0;
			var back = new MemoryStream();
			Create("pw").Decrypt(encrypted, back);
			Assert.Equal(plain, back.ToArray());
		}

		[Fact]
		public void WrongPasswordOrNoHeaderFailsInLibraryException()
		{
			var encrypted = new MemoryStream();
			Create("right", FileEncryptionAlgorithm.AesXts).Encrypt(new MemoryStream(Data(1000)), encrypted);

			encrypted.Position = 0;
			var target = new MemoryStream();
			Assert.Throws<LibraryException>(() => Create("wrong").Decrypt(encrypted, target));
			Assert.Equal(0, target.Length);

			Assert.Throws<LibraryException>(() => Create("right").Decrypt(new MemoryStream(new byte[10]), new MemoryStream()));
		}

		[Fact]
		public void WrongPasswordLeavesNoTargetFile()
		{
			File.WriteAllBytes(PathOf("plain"), Data(100));
			Create("right").Encrypt(PathOf("plain"), PathOf("enc"));
			Assert.Throws<LibraryException>(() => Create("wrong").Decrypt(PathOf("enc"), PathOf("back")));
			Assert.False(File.Exists(PathOf("back")));
		}

		[Fact]
		public void BeginEndFormsComplete()
		{
			byte[] plain = Data(5000);
			File.WriteAllBytes(PathOf("plain"), plain);
			FileEncryption encryption = Create("pw", FileEncryptionAlgorithm.TwofishCbc);

			IAsyncResult called = null;
			var done = new ManualResetEventSlim();
			IAsyncResult ar = encryption.BeginEncrypt(PathOf("plain"), PathOf("enc"), r => { called = r; done.Set(); }, "state");
			encryption.EndEncrypt(ar);
			Assert.True(done.Wait(5000));
			Assert.Same(ar, called);
			Assert.Equal("state", ar.AsyncState);

			var back = new MemoryStream();
			using (Stream source = File.OpenRead(PathOf("enc")))
				encryption.EndDecrypt(encryption.BeginDecrypt(source, back, null, null));
			Assert.Equal(plain, back.ToArray());

			encryption.Password = "wrong";
			IAsyncResult failed = encryption.BeginDecrypt(PathOf("enc"), PathOf("back"), null, null);
			Assert.Throws<LibraryException>(() => encryption.EndDecrypt(failed));
		}
	}
}
