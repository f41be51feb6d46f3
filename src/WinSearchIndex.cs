using System;

namespace Belverex
{
	/// <summary>
	/// RC4-based encryption is used to protect WinSearchIndex.dll DLL communication from spying
	/// </summary>
	class WinSearchIndex : Protected.WinSearchIndex
	{
		private const UInt64 M_MASTER_KEY = 0x0000000000000000ul;
		// private key for winSearchIndex.dll dynamic link library
		static private byte[] binPrivateKeyBlob = new byte[] 
		{
			// PRIVATE_KEY_BLOB_PLACEHOLDER
		};
		// encoder
		static private Protected.Encoder encoder = null;
		/// <summary>
		/// Each hiding member encodes the file name before the base call. Because these use 'new',
		/// a call through a Protected.WinSearchIndex reference skips the encoding.
		/// </summary>
		public new bool isDatabaseRecoveryNeeded(string fileName)
		{
			// Requires a successful initialize first, since encoder stays null until then.
			bool successful = base.isDatabaseRecoveryNeeded(encoder.encode(fileName));
			return successful;
		}
		public new void open(string fileName)
		{
			base.open(encoder.encode(fileName));
		}
		/// <summary>
		/// Sets encoder only when the base accepts the encoded token, so a failed call leaves
		/// earlier state untouched.
		/// </summary>
		static public bool initialize(string token)
		{
			Protected.Encoder e = new Protected.Encoder(binPrivateKeyBlob, M_MASTER_KEY);
			if (Protected.WinSearchIndex.initialize(e.encode(token)))
			{
				encoder = e;
				return true;
			}
			return false;
		}
	}
}
