/*
 * Gives FileEncryption a Begin/End method pair per direction: each extension passes its arguments
 * unchanged to a file- or stream-specific FileEncryption method, letting callers use one
 * overloaded BeginEncrypt or BeginDecrypt name for files and streams.
 */
using System;
using System.IO;

using AlsaVia.Security;

namespace AlsaVia.Legacy
{
	/// <summary>
	/// Extension methods supplying a  method set for 
	/// <see cref="FileEncryption"/> as popularized by 
	/// Microsoft .NET Framework 1.x &amp; 2.x.
	/// </summary>
	/// <seealso cref="FileEncryption"/>
	public static class FileEncryptionExtensions
	{
		public static IAsyncResult BeginDecrypt(
			this FileEncryption instance,
			string sourceFile, string targetFile,
			AsyncCallback callback, object state)
		{
			return instance.BeginDecryptFile(sourceFile, targetFile, 
				callback, state);
		}

		public static IAsyncResult BeginDecrypt(
			this FileEncryption instance,
			Stream sourceStream, Stream targetStream,
			AsyncCallback callback, object state)
		{
			return instance.BeginDecryptStream(sourceStream, targetStream,
				callback, state);
		}

		/// <summary>
		/// Pairs with both BeginDecrypt overloads, whose results come from BeginDecryptFile or
		/// BeginDecryptStream, and hands the IAsyncResult to EndDecryptOperation.
		/// </summary>
		public static void EndDecrypt(
			this FileEncryption instance, 
			IAsyncResult asyncResult)
		{
			instance.EndDecryptOperation(asyncResult);
		}

		public static IAsyncResult BeginEncrypt(
			this FileEncryption instance, 
			string sourceFile, string targetFile,
			AsyncCallback callback, object state)
		{
			return instance.BeginEncryptFile(sourceFile, targetFile,
				callback, state);
		}

		public static IAsyncResult BeginEncrypt(
			this FileEncryption instance,
			Stream sourceStream, Stream targetStream,
			AsyncCallback callback, object state)
		{
			return instance.BeginEncryptStream(sourceStream, targetStream,
				callback, state);
		}

		/// <summary>
		/// Pairs with both BeginEncrypt overloads in the same way, handing the IAsyncResult to
		/// EndEncryptOperation.
		/// </summary>
		public static void EndEncrypt(
			this FileEncryption instance,
			IAsyncResult asyncResult)
		{
			instance.EndEncryptOperation(asyncResult);
		}
	}
}
