/*
 * Drives Engine and WinSearchIndex against small database files written as text: a State line, a
 * tab-separated column line, then one line per item. Every test that opens a database first sets
 * the encoder through BehindTheCheck.pass, directly or via extract. They cover counts and CSV
 * output, abort during the search, the shutdown-state check, init's exceptions, stopping before
 * open and the Rc4 keystream.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Belverex.Protected;
using Belverex.SearchIndexExaminerWizard;
using Xunit;

namespace Belverex.SearchIndexExaminer.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Column line for the item lines below; fields are tab-separated.
        /// </summary>
        private const string columns = "DocID\tSystem_ItemName\tSystem_Size";

        [Fact]
        public void extractsEveryReadableItem()
        {
            string folder = BehindTheCheck.newFolder();
            // Three item lines: a full one, an empty one and one without a size.
            string input = BehindTheCheck.database(Path.Combine(folder, "Windows.edb"), "Clean Shutdown", columns, "7\treport.docx\t100", "", "9\tnotes.txt");
            WizardSettings settings = BehindTheCheck.settings(input, Path.Combine(folder, "out.csv"), 1, false);

            BehindTheCheck.extract(settings);

            // The empty line counts toward the total but is not extracted, giving 3 and 2.
            Assert.Equal(3u, settings.ItemsTotal);
            Assert.Equal(2u, settings.ItemsExtracted);
            string[] lines = File.ReadAllLines(settings.OutputFilePath);
            Assert.Equal(3, lines.Length);
            // The CSV uses the program's wider column set: DocID is field 1, the name field 6 and
            // the size field 14, with empty fields between; StartsWith allows further columns.
            Assert.StartsWith("7,,,,,report.docx,,,,,,,,100", lines[1]);
            Assert.StartsWith("9,,,,,notes.txt,,,,,,,,", lines[2]);
        }

        [Fact]
        public void abortDuringRunSearchStopsTheLoop()
        {
            string folder = BehindTheCheck.newFolder();
            string[] items = Enumerable.Range(1, 1000).Select(n => n + "\titem" + n).ToArray();
            string input = BehindTheCheck.database(Path.Combine(folder, "Windows.edb"), "Clean Shutdown", columns, items);
            WizardSettings settings = BehindTheCheck.settings(input, Path.Combine(folder, "out.csv"), 1, false);
            BehindTheCheck.pass();
            Engine engine = new Engine();
            engine.init(settings);
            // the first progress report comes after 200 items
            engine.OnUpdateStatistics += delegate { engine.abort(); };

            engine.runSearch(settings.createAssociatedWriter());
            engine.close();

            // Aborting inside that first report leaves 200 extracted, while the total still
            // reports all 1000.
            Assert.Equal(200u, settings.ItemsExtracted);
            Assert.Equal(1000u, settings.ItemsTotal);
            // The header plus the 200 rows written before the abort.
            Assert.Equal(201, File.ReadAllLines(settings.OutputFilePath).Length);
        }

        [Fact]
        public void recoveryIsNeededForADirtyShutdownOnly()
        {
            string folder = BehindTheCheck.newFolder();
            BehindTheCheck.pass();

            Assert.True(new Engine().isDatabaseRecoveryNeeded(BehindTheCheck.database(Path.Combine(folder, "dirty.edb"), "Dirty Shutdown", columns)));
            Assert.False(new Engine().isDatabaseRecoveryNeeded(BehindTheCheck.database(Path.Combine(folder, "clean.edb"), "Clean Shutdown", columns)));
        }

        [Fact]
        public void nonAsciiFileNameReachesTheStandInIntact()
        {
            string folder = BehindTheCheck.newFolder();
            // Letters from several scripts and a symbol in the path; the single item must still be
            // read.
            string input = BehindTheCheck.database(Path.Combine(folder, "Ünïcödé файл ✓.edb"), "Clean Shutdown", columns, "1\ta");
            WizardSettings settings = BehindTheCheck.settings(input, Path.Combine(folder, "out.csv"), 1, false);

            BehindTheCheck.extract(settings);

            Assert.Equal(1u, settings.ItemsExtracted);
        }

        [Fact]
        public void initErrorPaths()
        {
            string folder = BehindTheCheck.newFolder();
            BehindTheCheck.pass();
            string dirty = BehindTheCheck.database(Path.Combine(folder, "dirty.edb"), "Dirty Shutdown", columns, "1\ta");
            string other = Path.Combine(folder, "other.edb");
            File.WriteAllText(other, "just some text\n");

            // A dirty shutdown fails init with a repairable error, while a file without the
            // expected layout fails as a wrong format.
            Assert.Throws<JetRepairableException>(() => new Engine().init(BehindTheCheck.settings(dirty, "", 1, false)));
            Assert.Throws<WrongDatabaseFormatException>(() => new Engine().init(BehindTheCheck.settings(other, "", 1, false)));
        }

        [Fact]
        public void initThrowsWhileAnotherProcessLocksTheDatabase()
        {
            string folder = BehindTheCheck.newFolder();
            string input = BehindTheCheck.database(Path.Combine(folder, "Windows.edb"), "Clean Shutdown", columns, "1\ta");
            BehindTheCheck.pass();
            // A python3 child takes an exclusive fcntl lock on the database and keeps it for up to
            // 60 seconds; this needs python3 and a POSIX system.
            ProcessStartInfo info = new ProcessStartInfo("python3", "-c \"import fcntl,sys,time; f=open(sys.argv[1],'r+'); fcntl.lockf(f, fcntl.LOCK_EX); print('locked', flush=True); time.sleep(60)\" " + input);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            Process locker = Process.Start(info);
            try
            {
                // Reading the child's line waits until the lock is actually held before init runs.
                Assert.Equal("locked", locker.StandardOutput.ReadLine());
                Assert.Throws<JetDatabaseLockedException>(() => new Engine().init(BehindTheCheck.settings(input, "", 1, false)));
            }
            finally
            {
                // Killing the child releases the lock, also when an assertion has failed.
                locker.Kill();
            }
        }

        [Fact]
        public void stopOpeningEndsOpenWithStopException()
        {
            string folder = BehindTheCheck.newFolder();
            string input = BehindTheCheck.database(Path.Combine(folder, "Windows.edb"), "Clean Shutdown", columns, "1\ta");
            BehindTheCheck.pass();
            WinSearchIndex index = new WinSearchIndex();

            // as Engine.abort does between init's new WinSearchIndex and open
            index.stopOpening();

            // A stop requested before open makes open throw StopException.
            Assert.Throws<StopException>(() => index.open(input));
        }

        [Fact]
        public void rc4MatchesThePublishedVectorAcrossCallsAndSkip()
        {
            byte[] key = Encoding.ASCII.GetBytes("Key");
            byte[] plain = Encoding.ASCII.GetBytes("Plaintext");
            byte[] expected = { 0xBB, 0xF3, 0x16, 0xE8, 0xD9, 0x40, 0xAF, 0x0A, 0xD3 };

            Assert.Equal(expected, new Rc4(key).crypt(plain));

            Rc4 twoCalls = new Rc4(key);
            // Encrypting in two pieces must match one call, so Rc4 keeps its keystream position
            // between calls.
            byte[] joined = twoCalls.crypt(plain.Take(4).ToArray()).Concat(twoCalls.crypt(plain.Skip(4).ToArray())).ToArray();
            Assert.Equal(expected, joined);

            Rc4 skipped = new Rc4(key);
            // skip(4) discards four keystream bytes, so the remaining plaintext lines up with the
            // last five expected bytes.
            skipped.skip(4);
            Assert.Equal(expected.Skip(4).ToArray(), skipped.crypt(plain.Skip(4).ToArray()));
        }
    }
}
