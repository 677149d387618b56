namespace AlsaVia.Mail
{
	/// <summary>
	/// A file attached to a message, as MsExchange.GetAttachment returns it.
	/// </summary>
	public class Attachment
	{
		internal Attachment(string fileName, string contentType, byte[] data)
		{
			FileName = fileName;
			ContentType = contentType;
			Data = data;
		}

		public string FileName { get; private set; }

		public string ContentType { get; private set; }

		public byte[] Data { get; private set; }
	}
}
