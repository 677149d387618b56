/*
 * Computes a one-time-password response. It hashes the lowercased seed followed by the password,
 * and folds each 16-byte digest to 8 bytes by XORing its halves. This is done sequence + 1 times,
 * and the 8 bytes are returned as lowercase hex.
 */
using System;

namespace AlsaVia.Net {

	internal class OtpGenerator {

		public static String ComputeResponse(___ddYGA algorithm, Int32 sequence, String password, String seed) {
			Byte[] data1 = ___ddNV.___ddCW.GetBytes(password);
			Byte[] data2 = ___ddNV.___ddCW.GetBytes(seed.ToLower(System.Globalization.CultureInfo.InvariantCulture));

			Byte[] data = new Byte[data2.Length + data1.Length];

			data2.CopyTo(data, 0);
			data1.CopyTo(data, data2.Length);

			data2 = data;

			for (Int32 i = 0; i <= sequence; i++) {
				data = algorithm.___ddZGA(data2);

				data2 = new Byte[8];
				for (Int32 j = 0; j < 8; j++)
					data2[j] = (Byte) (data[j] ^ data[j + 8]);
			}

			return BitConverter.ToString(data2).Replace("-", "").ToLower(System.Globalization.CultureInfo.InvariantCulture);
		}

	}

}
