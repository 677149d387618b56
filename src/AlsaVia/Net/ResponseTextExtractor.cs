/*
 * Strips the reply code prefix from every line of a raw SMTP response and drops trailing spaces,
 * tabs and CRs; returns null when there is no raw text.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AlsaVia.Net
{
	internal sealed class ResponseTextExtractor
	{
		private ResponseTextExtractor()
		{
		}
		public static string GetResponseText(SmtpResponse response)
		{
			if (response.Raw == null)
			{
				return null;
			}
			CultureInfo invariantCulture = CultureInfo.InvariantCulture;
			// For code 250, the lines "250-a" and "250 b", each ending in CRLF, come out as "a"
			// and "b", each ending in LF alone.
			string format = "(?:^{0}(?:-{1}| )|[ \t\r]*$)";
			object[] array = new object[2];
			array[0] = response.Code;
			string pattern = string.Format(invariantCulture, format, array);
			Regex regex = new Regex(pattern, RegexOptions.Multiline);
			return regex.Replace(response.Raw, "");
		}
	}
}
