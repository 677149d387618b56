using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace AlsaVia.Net
{
	/// <summary>
	/// Client side of SASL DIGEST-MD5 (RFC 2831, qop "auth"), written from Imap's calls: takes the
	/// server's base64 challenge (parsed as Smtp's DIGEST-MD5 does), answers it in base64 and
	/// checks the server's rspauth.
	/// </summary>
	internal class DigestMd5Client
	{
		private readonly Dictionary<string, string> challenge;
		private readonly string service;
		private string prefix;
		private string digestUri;

		public DigestMd5Client(string challenge, string service)
		{
			this.challenge = Smtp.ParseDigestChallenge(Encoding.UTF8.GetString(Convert.FromBase64String(challenge.Trim())));
			this.service = service;
			if (!this.challenge.ContainsKey("nonce"))
				throw new CryptographicException("DIGEST-MD5 challenge has no nonce.");
		}

		public string CreateResponse(string userName, string password)
		{
			string realm, nonce = challenge["nonce"];
			challenge.TryGetValue("realm", out realm);
			realm = realm ?? "";
			string cnonce = Convert.ToHexString(Guid.NewGuid().ToByteArray()).ToLowerInvariant();
			digestUri = service + "/" + (realm.Length > 0 ? realm : "localhost");
			byte[] secret = MD5.HashData(Encoding.UTF8.GetBytes(userName + ":" + realm + ":" + password));
			byte[] tail = Encoding.UTF8.GetBytes(":" + nonce + ":" + cnonce);
			byte[] a1 = new byte[secret.Length + tail.Length];
			secret.CopyTo(a1, 0);
			tail.CopyTo(a1, secret.Length);
			prefix = Hex(a1) + ":" + nonce + ":00000001:" + cnonce + ":auth:";
			string answer = "charset=utf-8,username=\"" + userName + "\",realm=\"" + realm + "\",nonce=\"" + nonce + "\",nc=00000001,cnonce=\"" + cnonce
				+ "\",digest-uri=\"" + digestUri + "\",response=" + Hex(Encoding.UTF8.GetBytes(prefix + Hex(Encoding.UTF8.GetBytes("AUTHENTICATE:" + digestUri)))) + ",qop=auth";
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(answer));
		}

		public bool VerifyServerResponse(string response)
		{
			string rspauth;
			Smtp.ParseDigestChallenge(Encoding.UTF8.GetString(Convert.FromBase64String(response.Trim()))).TryGetValue("rspauth", out rspauth);
			return rspauth == Hex(Encoding.UTF8.GetBytes(prefix + Hex(Encoding.UTF8.GetBytes(":" + digestUri))));
		}

		private static string Hex(byte[] data)
		{
			return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
		}
	}
}
