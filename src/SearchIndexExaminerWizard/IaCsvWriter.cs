using System.Collections;
using System.IO;
using System.Text;

namespace Belverex.SearchIndexExaminerWizard
{
    /// <summary>
    /// Writes one CSV row per item. When content is extracted, a last Summary column holds the
    /// item's summary as writeSummary writes it.
    /// </summary>
    class IaCsvWriter : OutputWriter
    {
        string nameOfOutputFile;
        ColumnInfo columnInfo;
        StreamWriter csvWriter;
        ArrayList summaryColNames;

        public IaCsvWriter(string outputFileName)
        {
            nameOfOutputFile = outputFileName;
        }

        public void begin(ColumnInfo info)
        {
            columnInfo = info;
            summaryColNames = columnInfo.SummaryColumnsNames;
            ArrayList header = columnInfo.SimpleColumnsNames;
            if (columnInfo.ExtractSummary)
            {
                header.Add("Summary");
            }

            FileStream csvStream = File.Open(nameOfOutputFile, FileMode.Create, FileAccess.Write, FileShare.Read);
            csvWriter = new StreamWriter(csvStream, new UTF8Encoding(true /* with BOM */));
            csvWriter.WriteLine(createRowString(header, ','));
        }

        public void end()
        {
            csvWriter.Flush();
            csvWriter.Close();
        }

        public void nextRow(ArrayList dataRow)
        {
            ArrayList data = columnInfo.getSimpleRowData(dataRow);

            if (columnInfo.ExtractSummary)
            {
                StringWriter summary = new StringWriter();
                writeSummary(columnInfo.getSummaryRowData(dataRow), summaryColNames, summary);
                data.Add(summary.ToString());
            }
            csvWriter.WriteLine(createRowString(data, ','));
        }

        /// <summary>
        /// Joins the values with the separator, null as empty. A value holding the separator, a
        /// double quote or a line break is enclosed in double quotes, its inner quotes doubled.
        /// </summary>
        public static string createRowString(ArrayList values, char separator)
        {
            StringBuilder row = new StringBuilder();
            for (int i = 0; i < values.Count; i++)
            {
                if (i > 0)
                {
                    row.Append(separator);
                }
                string value = values[i] == null ? "" : values[i].ToString();
                if (value.IndexOfAny(new char[] { separator, '"', '\r', '\n' }) >= 0)
                {
                    value = "\"" + value.Replace("\"", "\"\"") + "\"";
                }
                row.Append(value);
            }
            return row.ToString();
        }

        /// <summary>
        /// One line 'Name: value' for each non-empty value, in column order.
        /// </summary>
        public static void writeSummary(ArrayList summaryRowData, ArrayList summaryColNames, TextWriter writer)
        {
            for (int i = 0; i < summaryRowData.Count; i++)
            {
                string value = summaryRowData[i] == null ? "" : summaryRowData[i].ToString();
                if (value != "")
                {
                    writer.WriteLine(summaryColNames[i] + ": " + value);
                }
            }
        }
    }
}
