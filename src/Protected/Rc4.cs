using System;

namespace Belverex.Protected
{
	/// <summary>
	/// RC4 Cipher implementation.
	/// </summary>
	public class Rc4
	{
		/// <summary>
		/// state is always a permutation of 0..255. x and y index it and stay within 0..255.
		/// </summary>
		private const UInt32 numRc4StateSize = 256;
		private byte [] state;
		private UInt32 x;
		private UInt32 y;
		private bool ready;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Rc4()
		{
			x = 0;
			y = 0;
			ready = false;
		}

		/// <summary>
		/// Constructor. Initializes cipher with given key.
		/// </summary>
		/// <param name="key">Key to initialize cipher.</param>
		public Rc4(byte [] key)
		{
			x = 0;
			y = 0;
			ready = false;
			init(key);
		}

		/// <summary>
		/// Initializes cipher with given key.
		/// </summary>
		/// <param name="key">Key to initialize cipher.</param>
		public void init(byte [] key)
		{
			y = 0;

			state = new byte[numRc4StateSize];
			for (Int16 n = 0; n < numRc4StateSize; n++)
			{
				state[n] = (byte)n;
			}
			int keyLength = key.Length;
			int j = 0;

			// Key scheduling cycles through the key bytes. An empty key makes key[0] throw.
			for (x = 0; x < numRc4StateSize; x++)
			{
				if (j >= keyLength)
					j -= keyLength;
				y = y + key[j] + state[x];
				j++;
				y &= 0xFF;
				swap(x, y);
			}
			// The counters are reset so the keystream starts at its first byte after scheduling.
			x = 0;
			y = 0;
			ready = true;
		}

		/// <summary>
		/// Encrypts/decrypts byte array.
		/// </summary>
		/// <param name="src">Byte array to encrypt/decrypt.</param>
		/// <returns>Byte array.</returns>
		public byte [] crypt(byte [] src)
		{
			// XOR with the keystream is symmetric, so the same key and call order decrypts. State
			// carries over between calls, so two calls equal one call on the joined input.
			if (!ready)
				throw new ApplicationException("RC4 not initialized");
			int len = src.Length;
			byte [] output = new byte[len];

			for (uint n = 0; n < len; n++)
			{
				x = (x + 1) & 0xFF;
				y = (y + state[x]) & 0xFF;
				swap(x, y);
				byte v = state[(state[x] + state[y]) & 0xFF];
				output[n] = (byte)(src[n] ^ v);
			}
			return output;
		}
		/// <summary>
		/// Encrypts/decrypts string.
		/// </summary>
		/// <param name="src">String to encrypt.</param>
		/// <returns>String.</returns>
		public byte [] crypt(string src)
		{
			// Allocates one extra char's worth of zero bytes, so "ab" yields 6 bytes, the last two
			// encrypting a terminating zero.
			byte [] arr = new byte[(src.Length + 1)* 2];
			for (int n = 0; n < src.Length; n++)
			{
				byte [] charBytes = BitConverter.GetBytes(src[n]);
				arr[2 * n] = charBytes[0];
				arr[2 * n + 1] = charBytes[1];
			}
			return crypt(arr);
		}

		/// <summary>
		/// Makes cipher ignore specified amount of bytes in the stream.
		/// </summary>
		/// <param name="amount">Amount of bytes to skip.</param>
		public void skip(UInt32 amount)
		{
			// Advances the keystream without output, e.g. skip(4) then crypt(b) matches the tail
			// of a single crypt over 4 + b.Length bytes.
			if (!ready)
				throw new ApplicationException("RC4 not initialized");
			UInt32 n;

			for (n = 0; n < amount; n++)
			{
				x = (x + 1) & 0xFF;
				y = (y + state[x]) & 0xFF;
				swap(x, y);
			}
		}

		private void swap(UInt32 a, UInt32 b)
		{
			if ((a ^ b) != 0)
			{
				byte tmp = state[b];
				state[b] = state[a];
				state[a] = tmp;
			}
		}
	}
}
