/*
 * Implements the traditional PKWARE stream cipher as byte-at-a-time ICryptoTransform objects. The
 * constructor seeds three 32-bit keys from fixed constants and then mixes in the password. Each
 * transformed byte is XORed with a keystream byte from GetKeyByte, and the keys are then advanced
 * with the plaintext byte. Encryptor and decryptor therefore stay in step only if they process the
 * same bytes in the same order.
 */
using System;
using System.Security.Cryptography;

namespace AlsaVia.Zip
{
	abstract class ZipCryptoTransform : ICryptoTransform
	{
		uint key0, key2, key1;
		/// <summary>
		/// crc0 and crc2 carry the running state behind key0 and key2, and each ___ddDM is kept as
		/// the complement of its key.
		/// </summary>
		___ddRK crc0, crc2;

		public abstract int TransformBlock( byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset );

		public ZipCryptoTransform( string password )
		{
			if( ___ddC8.___ddCZA )
				throw new CryptographicException( "Traditional PKWARE encryption is not available in FIPS mode." );

			ResetKeys();
			crc0 = new ___ddRK();
			crc0.___ddDM = ~key0;
			crc2 = new ___ddRK();
			crc2.___ddDM = ~key2;

			// Each char is cast to byte, so only its low 8 bits reach the keys.
			for( int x = 0; x < password.Length; x++ )
				UpdateKeys( ( byte )password[ x ] );
		}

		void ResetKeys()
		{
			key0 = 0x12345678;
			key1 = 0x23456789;
			key2 = 0x34567890;
		}

		protected void UpdateKeys( byte value )
		{
			crc0.___ddTK( value );
			key0 = ( uint )~crc0.___ddDM;
			// key1 uses the freshly updated key0, and key2 uses the new key1, so these three steps
			// must run in this order.
			key1 = ( key1 + ( key0 & 0xFF ) ) * 0x08088405 + 0x01;
			crc2.___ddTK( ( byte )( key1 >> 24 ) );
			key2 = ( uint )~crc2.___ddDM;
		}

		protected byte GetKeyByte()
		{
			// Only bits 8 to 15 of the product survive the byte cast, so overflow in the int
			// multiply doesn't change the result.
			ushort x = ( ushort )( key2 | 2 );
			return ( byte )( ( x * ( x ^ 1 ) ) >> 8 );
		}

		public byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount )
		{
			byte[] output = new byte[ inputCount ];
			TransformBlock( inputBuffer, inputOffset, inputCount, output, 0 );
			return output;
		}

		public bool CanReuseTransform { get { return true; } }
		public bool CanTransformMultipleBlocks { get { return true; } }
		public int InputBlockSize { get { return 1; } }
		public int OutputBlockSize { get { return 1; } }

		protected virtual void Dispose( bool disposing )
		{
			if( disposing )
			{
				ResetKeys();
				crc0 = crc2 = null;
			}
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
	}


	class ZipCryptoEncryptor : ZipCryptoTransform
	{
		public ZipCryptoEncryptor( string password ) : base( password )
		{
		}

		public override int TransformBlock( byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset )
		{
			for( int remaining = inputCount; remaining > 0; remaining-- )
			{
				byte value = inputBuffer[ inputOffset++ ];
				outputBuffer[ outputOffset++ ] = ( byte )( value ^ GetKeyByte() );
				UpdateKeys( value );
			}

			return inputCount;
		}
	}


	class ZipCryptoDecryptor : ZipCryptoTransform
	{
		public ZipCryptoDecryptor( string password ) : base( password )
		{
		}

		public override int TransformBlock( byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset )
		{
			for( int remaining = inputCount; remaining > 0; remaining-- )
			{
				// The plaintext byte must be recovered before UpdateKeys, because the encryptor
				// advanced its keys with plaintext.
				byte value = ( byte )( inputBuffer[ inputOffset++ ] ^ GetKeyByte() );
				UpdateKeys( value );
				outputBuffer[ outputOffset++ ] = value;
			}

			return inputCount;
		}
	}
}
