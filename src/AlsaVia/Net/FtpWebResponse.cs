/*
 * Returns a finished FTP transfer as a WebResponse: a fixed binary/octet-stream content type and
 * header, the request URI and the body stream. The body is an empty MemoryStream for uploads or an
 * FtpDataStream for downloads; Close closes that stream.
 */
using System;
using System.IO;
using System.Net;

namespace AlsaVia.Net
{
	public class FtpWebResponse : WebResponse
	{
		private const string defaultContentType = "binary/octet-stream";
		
		private WebHeaderCollection headers;
		
		private Uri responseUri;
		
		private Stream responseStream;
		
		internal FtpWebResponse(Stream stream, Uri uri)
		{
			headers = new WebHeaderCollection();
			
			headers.Add("Content-type", "binary/octet-stream");
			
			responseUri = uri;
			
			responseStream = stream;
		}
		
		public override long ContentLength
		{
			get
			{
				// Length is unknown for FTP data, so this throws.
				throw new NotSupportedException(string.Format("FtpWebRequest does not support {0}.", "ContentLength"));
			}
		}
		
		public override string ContentType
		{
			get
			{
				return defaultContentType;
			}
		}
		
		public override WebHeaderCollection Headers
		{
			get
			{
				return headers;
			}
		}
		
		public override Uri ResponseUri
		{
			get
			{
				return responseUri;
			}
		}
		public override Stream GetResponseStream()
		{
			return responseStream;
		}
		/// <summary>
		/// Closes the body stream, which for downloads is the FtpDataStream.
		/// </summary>
		public override void Close()
		{
			responseStream.Close();
		}
	}
	
}
