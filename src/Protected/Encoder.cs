using System;
using System.Text;
using System.Security.Cryptography;

namespace Belverex.Protected
{
	/// <summary>
	/// Encoder encrypts and decrypts data using public 
	/// key cryptography and RC4 stream cipher.
	/// </summary>
	public class Encoder
	{
		/// <summary>
		/// RSA Crypto Service.
		/// </summary>
		private RSACryptoServiceProvider rsa;
		/// <summary>
		/// Master key
		/// </summary>
		private byte [] masterKey;
		/// <summary>
		/// Random number generator.
		/// </summary>
		private RandomNumberGenerator	random;
		/// <summary>
		/// Initializes Encoder with given private key and master key.
		/// </summary>
		/// <param name="privateKey">Private key</param>
		/// <param name="masterKey">Master key</param>
		public	Encoder(byte [] privateKey, UInt64 masterKey)
		{
			// Encoder output is Base64 of an RSA signature followed by RC4 ciphertext of the
			// UTF-16 message. Each call uses a fresh random IV, so equal inputs give different
			// outputs.
			rsa = new RSACryptoServiceProvider();
			random = RandomNumberGenerator.Create();

			// set a new private key
			rsa.ImportCspBlob(privateKey);

			// Stores the key least significant byte first, e.g. 0x0102030405060708 becomes 08 07
			// 06 05 04 03 02 01.
			this.masterKey = new byte[8];
			for (int n = 0; n < 8; n++)
			{
				this.masterKey[n] = (byte)(masterKey & 0xFF);
				masterKey >>= 8;
			}
		}

		/// <summary>
		/// Encodes the specified message.
		/// </summary>
		/// <param name="message">Message to encrypt.</param>
		/// <returns>Encrypted message.</returns>
		public string encode(string message)
		{
			// encrypted data delivery structure:
			// RSA sign
			// data                - encrypted with RC4

			// generate 8 random bytes ( IV = Initial Vector )
			byte [] IV = new byte[8];
			random.GetBytes(IV);

			// calculate hash of the key
			byte [] hashData = new byte[20];
			// SignHash with the SHA1 OID expects a 20-byte hash, so the 8-byte IV is padded to 20.
			System.Buffer.BlockCopy(IV, 0, hashData, 0, 8);
			byte val = 12;
			for (int n = 8; n < 20; n++)
			{
				hashData[n] = val;
			}

			// encrypt the hash with private RSA key
			byte [] output = rsa.SignHash(hashData, CryptoConfig.MapNameToOID("SHA1"));

			// encrypt the message
			byte [] src = System.Text.Encoding.Unicode.GetBytes(message);
			// The session key is IV plus master key, 16 bytes, new for every message.
			Rc4 Rc4State = new Rc4(getSessionKey(IV));
			byte [] encrypted = Rc4State.crypt(src);

			// append encrypted data to the result
			append(ref output, encrypted);
			// The signature length equals the RSA modulus size, so a reader splits there. For "ab"
			// it is the signature plus 4 cipher bytes.
			return Convert.ToBase64String(output);
		}

		/// <summary>
		/// Replaces a with a longer array holding a then b. An empty b leaves the contents
		/// unchanged.
		/// </summary>
		private void append(ref byte [] a, byte [] b) 
		{
			int aLength = a.Length;

			// resize a
			System.Array.Resize<byte>(ref a, a.Length + b.Length);

			// append b
			for (uint n = 0; n < b.Length; n++)
			{
				a[aLength + n] = b[n];
			}
		}

		private byte [] getSessionKey(byte [] IV)
		{
			byte [] sessionKey = (byte [])IV.Clone();
			append(ref sessionKey, masterKey);
			return sessionKey;
		}
	}
}
