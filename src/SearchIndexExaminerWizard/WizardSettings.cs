using System;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Belverex.SearchIndexExaminerWizard
{
	/// <summary>
	/// Holds every choice the wizard steps share: paths, output format, recovery state and item
	/// counters.
	/// </summary>
	[Serializable]
	class WizardSettings
	{
		private uint itemsTotal         = 0,
		             itemsExtracted     = 0;
		private bool showFirstPage      = true,
		             extractContent     = true;
		/// <summary>
		/// Until setDefaultFilenames runs, both paths hold only the bare example file names from
		/// the string table, not full paths.
		/// </summary>
		private string inputFilePath    = Resources.StringTable.exampleEdbFile,
		               outputFilePath   = Resources.StringTable.exampleCsvFile;
		/// <summary>
		/// One-based, matching the save dialog's FilterIndex; createAssociatedWriter maps 1 to CSV,
		/// 2 to raw blob and 3 to XML.
		/// </summary>
		private int saveTypeFilterIndex = 1;

		private bool isDatabaseRecoveryNeeded;
		private string recoveryFolder;

		public WizardSettings()
		{
			
		}

		[DefaultValue(false)]
		public bool IsDatabaseRecoveryNeeded
		{
			get { return isDatabaseRecoveryNeeded; }
			set { isDatabaseRecoveryNeeded = value; }
		}

		public string RecoveryFolder
		{
			get { return recoveryFolder; }
			set { recoveryFolder = value; }
		}

		/// <summary>
		/// Output name follows the input name, so the input must be chosen first.
		/// </summary>
		public void setDefaultFilenames()
		{
			inputFilePath  = getDefaultSourceFile();
			outputFilePath = getDefaultTargetFile(inputFilePath);
		}

		// gets path to real Windows default edb file OR example file
		// (one with the program on the premise that the input file is in the same folder as the app)
		static private string getDefaultSourceFile()
		{
			string filename = getWdsDefaultFile();      // first try to get default wds edb file
			if (filename == String.Empty || !exists(filename))
				filename = getExampleSourceFile();      // if failed, use the examples edb file included into zip package

			return filename;
		}

		/// <summary>
		/// Relies on the current process's startup folder, not the working directory.
		/// </summary>
		static private string getExampleSourceFile()
		{
			string appPath = Application.StartupPath;
			string edbFile = Resources.StringTable.exampleEdbFile;
			return appPath + '\\' + edbFile;
		}

		/// <summary>
		/// Returns false for null, empty or any path that throws while being checked, so callers
		/// fall back instead of failing.
		/// </summary>
		static private bool exists(string filename)
		{
			bool result = false;

			if (filename != null)
			{
				if (filename != string.Empty)
				{
					try
					{
						result = System.IO.File.Exists(filename);
					}
					catch (Exception)
					{
						// We don't care why file can't be examined, it just can't be examined
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns an empty string, never null, when neither registry location is found;
		/// getDefaultSourceFile tests for that empty string.
		/// </summary>
		static private string getWdsDefaultFile()
		{
			string result = "";

			string keyPath = @"SOFTWARE\Microsoft\Windows Search\Databases\Windows";
			string valueName = "FileName";

			string filename = openRegistryKey (keyPath, valueName);
		
			if (filename == null)
			{
				// Fallback key holds a folder, not a file, so the database name is appended.
				keyPath = @"SOFTWARE\Microsoft\Windows Search\Gathering Manager\Applications\Windows";
				valueName = "ApplicationPath";

				filename = openRegistryKey (keyPath, valueName);

				// Plain concatenation assumes ApplicationPath ends with a separator; without one
				// the name is glued onto the last folder.
				if (filename != null)
					filename += "Windows.edb";
			}

			if (filename != null)
				result = filename;

			return result;
		}

		// reads a string value from HKLM, trying the default view first and the 64-bit view next
		static private string openRegistryKey(string keyPath, string valueName)
		{
			string result = null;

			// On a 32-bit process under 64-bit Windows the default view is redirected, so the
			// 64-bit view is tried when the key is missing there.
			RegistryKey defaultView = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
			RegistryKey view64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

			RegistryKey key = defaultView.OpenSubKey(keyPath);
			if (key == null)
				key = view64.OpenSubKey(keyPath);

			if (key != null)
			{
				result = (string)key.GetValue(valueName);
				key.Close();
			}
			defaultView.Close();
			view64.Close();

			return result;
		}


		// gets default target file path/name
		static private string getDefaultTargetFile(string srcFilename)
		{
			// Defaults to the user's documents folder; a stand-alone run writes next to the
			// executable instead.
			string targetPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (MainForm.IsStandAlone)
			{
				Assembly assemblyInfo;
				assemblyInfo = Assembly.GetExecutingAssembly();
				string exeFileName = assemblyInfo.Location;
				targetPath = System.IO.Path.GetDirectoryName(exeFileName);
			}

			string csvFile = Resources.StringTable.exampleCsvFile;
			// Example: input C:\Data\Windows.edb gives Windows.csv in the target folder.
			if (srcFilename != String.Empty)
			{
				string tmp = System.IO.Path.GetFileNameWithoutExtension(srcFilename);
				if (tmp != String.Empty)
					csvFile = tmp + ".csv";
			}

			return targetPath + '\\' + csvFile;
		}

		public int FilterIndex
		{
			get { return saveTypeFilterIndex; }
			set { saveTypeFilterIndex = value; }
		}

		// creates an object that will format the output
		public OutputWriter createAssociatedWriter()
		{
			OutputWriter result;

			// Any index outside 1 to 3 returns null, so callers must check the result before
			// writing.
			switch (saveTypeFilterIndex)
			{
			case 1:
				// creating CSV
				result = new IaCsvWriter(outputFilePath);
				break;
			case 2:
				result = new IaBlobWriter(outputFilePath);
				break;
			case 3:
				result = new IaXmlWriter(outputFilePath);
				break;
			default:
				// should never happen
				result = null;
				break;
			}
			return result;
		}

		public uint ItemsTotal
		{
			get { return itemsTotal; }
			set { itemsTotal = value; }
		}

		public uint ItemsExtracted
		{
			get { return itemsExtracted; }
			set { itemsExtracted = value; }
		}

		public string InputFilePath
		{
			get { return inputFilePath; }
			set { inputFilePath = value; }
		}

		public string OutputFilePath
		{
			get { return outputFilePath; }
			set { outputFilePath = value; }
		}

		public bool ShowFirstPage
		{
			get { return showFirstPage; }
			set { showFirstPage = value; }
		}

		public bool ExtractContent
		{
			get { return extractContent; }
			set { extractContent = value; }
		}

		/// <summary>
		/// Returns the path extraction should open: the copy in the recovery folder when recovery
		/// is needed, otherwise the input itself.
		/// </summary>
		public string getTargetDatabasePath()
		{
			string pathToSrcDatabase = inputFilePath;
			if (IsDatabaseRecoveryNeeded && RecoveryFolder != null)
			{
				string dbFilename = System.IO.Path.GetFileName(pathToSrcDatabase);
				// The recovered copy keeps the source file name. Until a recovery folder is
				// chosen, as when Finish skips the recovery, the input itself is opened.
				pathToSrcDatabase = System.IO.Path.Combine(RecoveryFolder, dbFilename);
			}
			return pathToSrcDatabase;
		}
	}
}
