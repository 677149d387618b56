/*
 * Wraps a finished FTP request as a WebResponse that hands out one given stream with a fixed
 * binary content type. GetResponse creates it, either with an empty memory stream for PUT or with
 * the download stream for GET.
 */
using System;
using System.IO;
using System.Net;

namespace AlsaVia.Net
{
    public class FtpWebResponse : WebResponse
    {
        /// <summary>
        /// Returned by ContentType and also added as the Content-type header in the constructor.
        /// </summary>
        private const string ContentTypeValue = "binary/octet-stream";
        private WebHeaderCollection _headers;
        private Uri _responseUri;
        private Stream _stream;
        internal FtpWebResponse(Stream stream, Uri uri)
        {
            _headers = new WebHeaderCollection();
            _headers.Add("Content-type", ContentTypeValue);
            _responseUri = uri;
            _stream = stream;
        }
        public override long ContentLength
        {
            get
            {
                throw new NotSupportedException(string.Format("FtpWebRequest does not support {0}.", "ContentLength"));
            }
        }
        public override string ContentType
        {
            get { return ContentTypeValue; }
        }

        public override System.Net.WebHeaderCollection Headers
        {
            get { return _headers; }
        }

        public override Uri ResponseUri
        {
            get { return _responseUri; }
        }
        public override Stream GetResponseStream()
        {
            return _stream;
        }

        /// <summary>
        /// Closes the wrapped stream. For a download, that stream carries the FTP session.
        /// </summary>
        public override void Close()
        {
            _stream.Close();
        }

    }
}
