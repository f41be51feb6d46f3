/*
 * Runs extraction on the sample database into CSV, a CSV with a DAT file, and XML, then parses
 * each output back. The tests compare what they parse with ItemsExtracted, which is six items for
 * the sample. The last test checks the quoting of a single CSV row.
 */
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using Belverex.SearchIndexExaminerWizard;
using Microsoft.VisualBasic.FileIO;
using Xunit;

namespace Belverex.SearchIndexExaminer.Tests
{
    public class WriterTests
    {
        [Fact]
        public void csvHasOneRowPerItemAndTheSummaryLast()
        {
            string folder = BehindTheCheck.newFolder();
            WizardSettings settings = BehindTheCheck.settings(BehindTheCheck.sample, Path.Combine(folder, "items.csv"), 1, true);

            BehindTheCheck.extract(settings);

            using (TextFieldParser parser = new TextFieldParser(settings.OutputFilePath, Encoding.UTF8))
            {
                parser.SetDelimiters(",");
                // Summaries hold newlines, so rows can only be read with quoted fields honoured.
                parser.HasFieldsEnclosedInQuotes = true;
                string[] header = parser.ReadFields();
                Assert.Equal(15, header.Length);
                Assert.Equal("DocID", header[0]);
                Assert.Equal("Summary", header[14]);
                string[] first = parser.ReadFields();
                Assert.Equal("7", first[0]);
                Assert.Contains("System_Title: Quarterly report\n", first[14]);
                int rows = 1;
                while (parser.ReadFields() != null)
                {
                    rows++;
                }
                // Counting from the first row read above, the parsed rows must match
                // ItemsExtracted.
                Assert.Equal((int)settings.ItemsExtracted, rows);
            }
            Assert.Equal(6u, settings.ItemsExtracted);
        }

        [Fact]
        public void datHoldsEachSummaryWhereItsRowSays()
        {
            string folder = BehindTheCheck.newFolder();
            // Given items.txt, the writer produces items.csv and items.dat beside it.
            WizardSettings settings = BehindTheCheck.settings(BehindTheCheck.sample, Path.Combine(folder, "items.txt"), 2, true);

            BehindTheCheck.extract(settings);

            byte[] dat = File.ReadAllBytes(Path.Combine(folder, "items.dat"));
            string[] lines = File.ReadAllLines(Path.Combine(folder, "items.csv"));
            // The header and six rows; the summaries live in the DAT file, so each row takes one
            // line.
            Assert.Equal(7, lines.Length);
            Assert.EndsWith("StartOfData,LengthOfData", lines[0]);
            // The first summary starts at offset 3, and each later one starts where the previous
            // one ended. For example, lengths 100 and 80 give starts of 3 and 103.
            long expectedStart = 3;
            using (TextFieldParser parser = new TextFieldParser(Path.Combine(folder, "items.csv"), Encoding.UTF8))
            {
                parser.SetDelimiters(",");
                parser.ReadFields();
                string[] row;
                while ((row = parser.ReadFields()) != null)
                {
                    long start = long.Parse(row[14]);
                    int length = int.Parse(row[15]);
                    Assert.Equal(expectedStart, start);
                    string summary = Encoding.UTF8.GetString(dat, (int)start, length);
                    Assert.StartsWith("DocID: " + row[0] + "\n", summary);
                    Assert.Contains("System_ItemName: " + row[5] + "\n", summary);
                    expectedStart = start + length;
                }
            }
            // The last summary must end exactly at the end of the DAT file.
            Assert.Equal(dat.Length, expectedStart);
        }

        [Fact]
        public void xmlHasOneItemPerItem()
        {
            string folder = BehindTheCheck.newFolder();
            WizardSettings settings = BehindTheCheck.settings(BehindTheCheck.sample, Path.Combine(folder, "items.xml"), 3, false);

            BehindTheCheck.extract(settings);

            XmlDocument document = new XmlDocument();
            document.Load(settings.OutputFilePath);
            XmlNodeList items = document.SelectNodes("/Items/Item");
            Assert.Equal(6, items.Count);
            Assert.Equal("report.docx", items[0]["System_ItemName"].InnerText);
            // a column without a value gets no element
            Assert.Null(items[2]["System_Message_FromName"]);
        }

        [Fact]
        public void createRowStringQuotesWhatACsvReaderNeeds()
        {
            // A plain string, a string holding a comma, quotes and a newline, a null and a long.
            ArrayList values = new ArrayList { "plain", "a, \"b\"\nc", null, 42L };

            string row = IaCsvWriter.createRowString(values, ',');

            // Only the second value is quoted, with its inner quotes doubled; null becomes an
            // empty field and 42L becomes 42.
            Assert.Equal("plain,\"a, \"\"b\"\"\nc\",,42", row);
            using (TextFieldParser parser = new TextFieldParser(new StringReader(row)))
            {
                parser.SetDelimiters(",");
                parser.HasFieldsEnclosedInQuotes = true;
                // Parsed back, each value returns unchanged, except that null comes back as an
                // empty string.
                Assert.Equal(new[] { "plain", "a, \"b\"\nc", "", "42" }, parser.ReadFields());
            }
        }
    }
}
