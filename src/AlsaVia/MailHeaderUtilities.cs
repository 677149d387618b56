/*
 * Checks the characters of a header name and derives a message's received date from the raw
 * received header.
 */
using AlsaVia.Mime;
using AlsaVia.Mime.Headers;
using System;


namespace AlsaVia
{
	internal class MailHeaderUtilities
	{
		public MailHeaderUtilities()
		{
		}
		
		internal static bool IsValidHeaderName(string name, bool throwOnError)
		{
			int i = 0;
			
			while (i < name.Length)
			{
				// Space, control characters and anything from 127 up are rejected; an empty name
				// passes.
				if (name[i] <= ' ' || name[i] >= 127)
				{
					if (throwOnError)
					{
						throw new ArgumentException("Header name contains invalid characters.", name);
					}
					
					return false;
				}
				
				i++;
			}
			
			return true;
		}
		
		internal static MailDateTime GetReceivedDate(MimeHeaderCollection headers)
		{
			DateTime universalTime;
			MailDateTime mailDateTime = null;
			string raw = headers.GetRaw("received");

			if (raw != null)
			{
				// The date follows the last semicolon; without one, the whole value is parsed as a
				// date.
				int lastIndexOf = raw.LastIndexOf(';');

				if (lastIndexOf >= 0)
				{
					raw = raw.Substring(lastIndexOf + 1);
				}
				
				try
				{
					MimeHeader mimeHeader = new MimeHeader("date", raw);
					mailDateTime = mimeHeader.Value as MailDateTime;
				}
				catch
				{
				}
			}
			if (mailDateTime != null)
			{
				universalTime = mailDateTime.UniversalTime;
				// A date more than ten years beyond the current year is rejected and yields null,
				// as does a missing header or a parse failure.
				if (universalTime.Year <= DateTime.Now.Year + 10)
				{
					return mailDateTime;
				}
			}
			
			return null;
		}
	}
}
