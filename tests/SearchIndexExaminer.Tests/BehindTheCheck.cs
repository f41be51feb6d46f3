using System;
using System.IO;
using System.Reflection;
using Belverex.SearchIndexExaminerWizard;
using Xunit;

// The tests share static state (the encoder, APPDATA, MAPI_OUTBOX, the current folder).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belverex.SearchIndexExaminer.Tests
{
    /// <summary>
    /// The tests begin behind the serial check: they set the encoder exactly as a successful
    /// WinSearchIndex.initialize does, and make stand-in databases in a folder of their own.
    /// </summary>
    static class BehindTheCheck
    {
        public static readonly FieldInfo encoder = typeof(WinSearchIndex).GetField("encoder", BindingFlags.NonPublic | BindingFlags.Static);

        public static void pass()
        {
            byte[] blob = (byte[])typeof(WinSearchIndex).GetField("binPrivateKeyBlob", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ulong masterKey = (ulong)typeof(WinSearchIndex).GetField("M_MASTER_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
            encoder.SetValue(null, new Protected.Encoder(blob, masterKey));
        }

        public static string newFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sie-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a stand-in database: the state line, the column names, then one line an item.
        /// </summary>
        public static string database(string path, string state, string columns, params string[] items)
        {
            File.WriteAllText(path, "State: " + state + "\n" + columns + "\n" + string.Join("\n", items) + "\n");
            return path;
        }

        /// <summary>
        /// Settings as the wizard leaves them for extraction: the database in, the file out.
        /// </summary>
        public static WizardSettings settings(string input, string output, int filterIndex, bool extractContent)
        {
            WizardSettings settings = new WizardSettings();
            settings.InputFilePath = input;
            settings.OutputFilePath = output;
            settings.FilterIndex = filterIndex;
            settings.ExtractContent = extractContent;
            return settings;
        }

        /// <summary>
        /// The extraction as Step4Control drives it.
        /// </summary>
        public static Engine extract(WizardSettings settings)
        {
            pass();
            Engine engine = new Engine();
            engine.init(settings);
            engine.OnUpdateStatistics += delegate { };
            engine.runSearch(settings.createAssociatedWriter());
            engine.close();
            return engine;
        }

        public static string sample
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Windows.edb"); }
        }
    }
}
