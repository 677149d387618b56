/*
 * Keeps resumable TLS session state (secrets, certificate messages, cipher suite) in one
 * process-wide Hashtable keyed by an encoded session id. A caller can first reserve an id with a
 * placeholder entry, and StoreSession later replaces that placeholder with the real session.
 * GetSession bumps the use count and access tick. RemoveExpiredSessions prunes entries by idle
 * time, use and age, locking CacheLock.
 */
namespace AlsaVia.Net
{
	using System;
	using System.Collections;
	public class TlsSession
	{
		private string sessionId;

		private int lastAccessTick;

		private int createdTick;

		private byte[] masterSecret;

		private byte[] sessionKey;

		private CertificateMessage peerContext;

		private CertificateMessage localContext;

		private int cipherSuite;

		private int useCount;

		private static Hashtable sessionCache = new Hashtable();

		private static int lastCleanupTick = Environment.TickCount;

		internal TlsSession(string sessionId, byte[] masterSecret, byte[] sessionKey, CertificateMessage localContext, CertificateMessage peerContext, int cipherSuite)
		{
			this.sessionId = sessionId;
			lastAccessTick = (createdTick = Environment.TickCount);
			this.masterSecret = masterSecret;
			this.sessionKey = sessionKey;
			this.localContext = localContext;
			this.peerContext = peerContext;
			this.cipherSuite = cipherSuite;
			useCount = 0;
		}

		internal string SessionId
		{
			get
			{
				return sessionId;
			}
		}

		internal int LastAccessTick
		{
			get
			{
				return lastAccessTick;
			}
		}

		internal int CreatedTick
		{
			get
			{
				return createdTick;
			}
		}

		internal void Touch()
		{
			// The cap keeps useCount from overflowing to a negative value.
			if (useCount < int.MaxValue)
			{
				useCount++;
			}
			lastAccessTick = Environment.TickCount;
		}

		internal static object CacheLock
		{
			get
			{
				return sessionCache.SyncRoot;
			}
		}

		internal static bool ContainsSession(string sessionId)
		{
			lock (CacheLock)
			{
				return sessionCache.ContainsKey(sessionId);
			}
		}

		internal static void StoreSession(string sessionId, TlsSession session)
		{
			lock (CacheLock)
			{
				// A placeholder from ReserveSession has a null SessionId, so it may be
				// overwritten. Only a populated entry under the same id throws.
				TlsSession existing = sessionCache[sessionId] as TlsSession;
				if (existing != null && existing.SessionId != null)
				{
					throw new ArgumentException("This session was already added into session cache.");
				}
				sessionCache[sessionId] = session;
			}
		}

		internal static void ReserveSession(string sessionId)
		{
			lock (CacheLock)
			{
				// Hashtable.Add throws ArgumentException if the id is already present. The
				// placeholder has UseCount 0, so cleanup drops it after 300000 ms idle.
				sessionCache.Add(sessionId, new TlsSession(null, null, null, null, null, 0));
			}
		}

		internal static TlsSession GetSession(string sessionId)
		{
			TlsSession session = sessionCache[sessionId] as TlsSession;
			if (session != null)
			{
				session.Touch();
			}
			return session;
		}

		internal static string EncodeSessionId(byte[] id)
		{
			if (id != null && id.Length != 0)
			{
				// Padding is trimmed, so a 32-byte id gives 44 Base64 characters ending in one
				// '=', and 43 are returned.
				return Convert.ToBase64String(id, 0, id.Length).TrimEnd(new char[]
				{
					'='
				});
			}
			return null;
		}

		internal static void RemoveExpiredSessions()
		{
			lock (CacheLock)
			{
				int tickCount = Environment.TickCount;
				// Differences stay correct across the TickCount wrap because unchecked int
				// subtraction wraps too.
				int num = tickCount - lastCleanupTick;
				// Pruning runs only when at least 60000 ms have passed since lastCleanupTick and
				// at least 100 entries are cached.
				if (num >= 60000 && sessionCache.Count >= 100)
				{
					ArrayList arrayList = new ArrayList();
					foreach (DictionaryEntry entry in sessionCache)
					{
						TlsSession session = (TlsSession)entry.Value;
						int num2 = tickCount - session.LastAccessTick;
						// Unused entries expire after 300000 ms idle. Used ones expire after
						// 1800000 ms idle or 86400000 ms since creation.
						if (session.UseCount == 0)
						{
							if (num2 > 300000)
							{
								arrayList.Add(entry.Key);
							}
						}
						else if (num2 > 1800000)
						{
							arrayList.Add(entry.Key);
						}
						else
						{
							int num3 = tickCount - session.CreatedTick;
							if (num3 > 86400000)
							{
								arrayList.Add(entry.Key);
							}
						}
					}
					// Keys are removed only after enumeration ends, because changing a Hashtable
					// invalidates its enumerator.
					string[] array = (string[])arrayList.ToArray(typeof(string));
					for (int i = 0; i < array.Length; i++)
					{
						sessionCache.Remove(array[i]);
					}
				}
			}
		}

		internal byte[] MasterSecret
		{
			get
			{
				return masterSecret;
			}
		}

		internal byte[] SessionKey
		{
			get
			{
				return sessionKey;
			}
		}

		internal CertificateMessage PeerContext
		{
			get
			{
				return peerContext;
			}
		}

		internal CertificateMessage LocalContext
		{
			get
			{
				return localContext;
			}
		}

		internal int CipherSuite
		{
			get
			{
				return cipherSuite;
			}
		}

		internal int UseCount
		{
			get
			{
				return useCount;
			}
		}
	}
}
