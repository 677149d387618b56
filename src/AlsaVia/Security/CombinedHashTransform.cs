/*
 * Runs up to three hash transforms over the same input. An MD5 and a SHA-1 transform together form
 * the 36-byte MD5 plus SHA-1 result, and a third transform serves a single selected algorithm. The
 * constructor decides which of them exist, Process and Reset fan out to each one present, and
 * GetHashById or ComputeHmac read the results. ReleaseTransforms disposes the ones a given version
 * no longer needs, so later calls skip them.
 */
using System;

namespace AlsaVia.Security
{
	internal class CombinedHashTransform : IDisposable, IHashTransform
	{
		////////////////////////////////////////////////////
		#region Instance Fields

		private HashingAlgorithmId	selectedAlgorithm;
		private IHashTransform		md5Transform;
		private IHashTransform		sha1Transform;
		private IHashTransform		selectedTransform;

		#endregion

		////////////////////////////////////////////////////
		#region Construction and Destruction

		public CombinedHashTransform(HashingAlgorithmId selectedHash, bool includeSha1, bool isTls)
		{
			// Example: selectedHash Sha1 with includeSha1 true and isTls false creates
			// sha1Transform plus a separate SHA-1 selectedTransform, and no MD5 transform. Md5Sha1
			// creates MD5 and SHA-1 but no selected transform.
			if (selectedHash == HashingAlgorithmId.Md5Sha1 || isTls)
			{
				md5Transform	= new HashingAlgorithm(HashingAlgorithmId.Md5).CreateTransform();
			}
			if (selectedHash == HashingAlgorithmId.Md5Sha1 || includeSha1)
			{
				sha1Transform	= new HashingAlgorithm(HashingAlgorithmId.Sha1).CreateTransform();
			}
			
			if (selectedHash != HashingAlgorithmId.Md5Sha1)	
			{
				selectedAlgorithm	= selectedHash;
				selectedTransform	= new HashingAlgorithm(selectedHash).CreateTransform();
			}
		}

		#endregion

		////////////////////////////////////////////////////
		#region Public Methods

		public int HashSize
		{
			get
			{
				// This is 36 bytes times 8: 16 bytes of MD5 followed by 20 bytes of SHA-1.
				return 288;
			}
		}

		public void Reset()
		{
			if (selectedTransform != null)
			{
				selectedTransform.Reset();
			}
			if (md5Transform != null)
			{
				md5Transform.Reset();
			}
			if (sha1Transform != null)
			{
				sha1Transform.Reset();
			}
		}

		public void Process(byte[] array, int ibStart, int cbSize)
		{
			if (selectedTransform != null)
			{
				selectedTransform.Process(array, ibStart, cbSize);
			}
			if (md5Transform != null)
			{
				md5Transform.Process(array, ibStart, cbSize);
			}
			if (sha1Transform != null)
			{
				sha1Transform.Process(array, ibStart, cbSize);
			}
		}

		byte[] IHashTransform.GetHash()
		{
			return GetHashById(HashingAlgorithmId.Md5Sha1);
		}
		
		public byte[] GetHashById(HashingAlgorithmId algorithmId)
		{
			if (algorithmId == HashingAlgorithmId.Md5Sha1)
			{
				if (md5Transform != null && sha1Transform != null)
				{
					byte[] buffer	= new byte[36];
					
					Array.Copy(md5Transform.GetHash(),	0, buffer, 0, 16);
					Array.Copy(sha1Transform.GetHash(),	0, buffer, 16, 20);

					return buffer;
				}
				return null;
			}
			// A request for an algorithm other than the selected one can only be served by the
			// SHA-1 transform; anything else yields null.
			if (algorithmId != selectedAlgorithm)
			{
				if (algorithmId == HashingAlgorithmId.Sha1 && sha1Transform != null)
				{
					return sha1Transform.GetHash();
				}
				return null;
			}
			return selectedTransform.GetHash();
		}

		public byte[] ComputeHmac(byte[] secret)
		{
			// A transform that is absent leaves its part of the 36 bytes as zeros.
			byte[] array = new byte[36];
			if (md5Transform != null)
			{
				HmacTransform md5Hmac = new HmacTransform(HashingAlgorithmId.Md5, secret, SecurityState.Enabled);
				// FinishHmac feeds the secret and inner pad into md5Transform itself, so this call
				// changes the running hash.
				byte[] value = md5Hmac.FinishHmac(md5Transform);
				Array.Copy(value, 0, array, 0, 16);
			}
			if (sha1Transform != null )
			{
				HmacTransform sha1Hmac = new HmacTransform(HashingAlgorithmId.Sha1, secret, SecurityState.Enabled);
				byte[] value = sha1Hmac.FinishHmac(sha1Transform);
				Array.Copy(value, 0, array, 16, 20);
			}
			return array;
		}

		public void Dispose()
		{
			if (selectedTransform != null)
			{
				selectedTransform.Dispose();
			}
			if (md5Transform != null)
			{
				md5Transform.Dispose();
			}
			if (sha1Transform != null)
			{
				sha1Transform.Dispose();
			}
		}

		#endregion

		////////////////////////////////////////////////////
		#region Private Methods

		public void ReleaseTransforms(int version, bool keepSha1)
		{
			// At 771 and above, the MD5 transform and (unless keepSha1) the SHA-1 transform are
			// dropped and the selected one is kept; below 771 only the selected one is dropped.
			if (version >= 771)
			{
				if (md5Transform != null)
				{
					md5Transform.Dispose();
					md5Transform	= null;
				}
				if (sha1Transform != null && !keepSha1)
				{
					sha1Transform.Dispose();
					sha1Transform	= null;
					return;
				}
			}
			else if (selectedTransform != null)
			{
				selectedTransform.Dispose();
				selectedTransform	= null;
			}
		}

		#endregion
	}
}
