// STAND-IN for WinSearchIndex.dll, the maker's library over the Windows database engine (ESE),
// which can't be had. It holds only the members the program calls and reads the plain text
// stand-in database format of DESIGN.md in place of an ESE database:
//     State: Clean Shutdown | State: Dirty Shutdown
//     DocID<TAB>System_ItemName...
//     one item a line, values in that order; an empty line is an item that can't be read
// File names arrive as Protected.Encoder output and are decoded with this stand-in's public key.
// initialize, the serial check, refuses every serial.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace Belverex.Protected
{
	public class WinSearchIndex : IEnumerable
	{
		private const string cleanState = "State: Clean Shutdown";
		private const string dirtyState = "State: Dirty Shutdown";
		/// <summary>
		/// Public half of the key pair whose private blob is binPrivateKeyBlob in the program.
		/// </summary>
		private static readonly BigInteger modulus = BigInteger.Parse("00F77DB177783D248B8CC1E7E8764D3E479454FFC11244423FD19E5C38473A68E9204B74140050CED36DE809BD218C5FF8DC06587BE81C8A96A3BF2D1F64DAB444282EF2E796D7F97071EB5DFD102AE1C77811C8B959059905F1A13D5AF6DA9EE19873A531CB0814C4A265BE705527578483817EA1F7AFBE74CD6E3CE7AAA74A15", NumberStyles.HexNumber);
		private static readonly BigInteger exponent = 65537;
		private const int signatureLength = 128;
		private static readonly byte[] masterKey = new byte[8];

		private volatile bool stopRequested = false;
		private FileStream stream = null;
		private string[] fileColumns = new string[0];
		private ArrayList items = new ArrayList();
		private ArrayList columns = new ArrayList();

		/// <summary>
		/// The serial check. No licence server stands behind this stand-in, so every serial is
		/// refused.
		/// </summary>
		public static bool initialize(string token)
		{
			return false;
		}

		public bool isDatabaseRecoveryNeeded(string fileName)
		{
			using (StreamReader reader = new StreamReader(new FileStream(decode(fileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				return reader.ReadLine() == dirtyState;
			}
		}

		/// <summary>
		/// Holds the file with a lock until Close, as the engine holds an open database.
		/// </summary>
		public void open(string fileName)
		{
			this.stream = new FileStream(decode(fileName), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
			try
			{
				this.stream.Lock(0, Math.Max(this.stream.Length, 1));
			}
			catch (IOException)
			{
				this.stream.Close();
				this.stream = null;
				throw new JetDatabaseLockedException("The database is locked by another process.");
			}

			StreamReader reader = new StreamReader(this.stream, Encoding.UTF8);
			ArrayList lines = new ArrayList();
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if (this.stopRequested)
				{
					throw new StopException();
				}
				lines.Add(line);
			}
			if (lines.Count == 0 || ((string)lines[0] != cleanState && (string)lines[0] != dirtyState))
			{
				throw new WrongDatabaseFormatException("The file is not a Windows Search database.");
			}
			if ((string)lines[0] == dirtyState)
			{
				throw new JetRepairableException("The database was not shut down cleanly and needs recovery.");
			}
			if (lines.Count > 1)
			{
				this.fileColumns = ((string)lines[1]).Split('\t');
				this.items = lines.GetRange(2, lines.Count - 2);
			}
		}

		/// <summary>
		/// The names wanted, in the order each row's values follow.
		/// </summary>
		public ArrayList Columns
		{
			set { this.columns = value; }
		}

		public uint RowsCount
		{
			get { return (uint)this.items.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			foreach (string item in this.items)
			{
				if (item == "")
				{
					yield return null;
					continue;
				}
				string[] values = item.Split('\t');
				ArrayList row = new ArrayList();
				foreach (string name in this.columns)
				{
					int index = Array.IndexOf(this.fileColumns, name);
					row.Add(index >= 0 && index < values.Length ? values[index] : "");
				}
				yield return row;
			}
		}

		public void Close()
		{
			if (this.stream != null)
			{
				this.stream.Close();
				this.stream = null;
			}
		}

		public void stopOpening()
		{
			this.stopRequested = true;
		}

		/// <summary>
		/// The stand-in's engine and format are both version 1; 0 while nothing is open.
		/// </summary>
		public uint getJetVersion()
		{
			return this.stream == null ? 0u : 1u;
		}

		public ulong getDatabaseVersion()
		{
			return this.stream == null ? 0ul : 1ul;
		}

		/// <summary>
		/// Undoes Protected.Encoder: raw RSA over the signature recovers the padded hash whose first
		/// 8 bytes are the IV, then RC4 keyed with IV + master key gives the UTF-16 name.
		/// </summary>
		private static string decode(string message)
		{
			byte[] data = Convert.FromBase64String(message);
			byte[] signature = new byte[signatureLength + 1];
			for (int n = 0; n < signatureLength; n++)
			{
				signature[n] = data[signatureLength - 1 - n];
			}
			// little-endian: the hash ends the block, so its first byte is at index 19
			byte[] block = BigInteger.ModPow(new BigInteger(signature), exponent, modulus).ToByteArray();
			byte[] key = new byte[16];
			for (int n = 0; n < 8; n++)
			{
				key[n] = block[19 - n];
				key[8 + n] = masterKey[n];
			}

			byte[] state = new byte[256];
			for (int n = 0; n < 256; n++)
			{
				state[n] = (byte)n;
			}
			for (int n = 0, j = 0; n < 256; n++)
			{
				j = (j + state[n] + key[n % key.Length]) & 0xFF;
				swap(state, n, j);
			}
			byte[] text = new byte[data.Length - signatureLength];
			for (int n = 0, x = 0, y = 0; n < text.Length; n++)
			{
				x = (x + 1) & 0xFF;
				y = (y + state[x]) & 0xFF;
				swap(state, x, y);
				text[n] = (byte)(data[signatureLength + n] ^ state[(state[x] + state[y]) & 0xFF]);
			}
			return Encoding.Unicode.GetString(text);
		}

		private static void swap(byte[] state, int a, int b)
		{
			byte tmp = state[a];
			state[a] = state[b];
			state[b] = tmp;
		}
	}
}

namespace Belverex
{
	public class StopException : Exception
	{
	}

	public class JetException : Exception
	{
		public JetException(string message) : base(message)
		{
		}
	}

	public class JetDatabaseLockedException : JetException
	{
		public JetDatabaseLockedException(string message) : base(message)
		{
		}
	}

	public class JetRepairableException : JetException
	{
		public JetRepairableException(string message) : base(message)
		{
		}
	}

	public class JetIncompatibleEngineException : JetException
	{
		public JetIncompatibleEngineException(string message) : base(message)
		{
		}
	}

	public class WrongDatabaseFormatException : Exception
	{
		public WrongDatabaseFormatException(string message) : base(message)
		{
		}
	}

	public class UnsupportedDatabaseVersionException : Exception
	{
	}

	public class InternalErrorException : Exception
	{
	}
}
