/*
 * Writes extracted rows as a UTF-8 CSV file of the simple columns and, when summaries are
 * extracted, a companion .dat file holding each row's summary text. The CSV then gains two
 * trailing columns that give the offset and length of that row's record in the .dat file. begin
 * must run before nextRow, and end closes both files.
 */
using System.Collections;
using System.IO;
using System.Text;

namespace Belverex.SearchIndexExaminerWizard
{
    class IaBlobWriter : OutputWriter
    {
        string nameOfOutputFile;
        ColumnInfo columnInfo;
        StreamWriter csvWriter;
        StreamWriter datWriter;
        ArrayList summaryColNames;
        ArrayList header;
        /// <summary>
        /// Offset at which the next .dat record starts; the first row gets StartOfData 3.
        /// </summary>
        long currentBlobLength = 3;

        public IaBlobWriter(string outputFileName)
        {
            nameOfOutputFile = outputFileName;
        }

        public void begin(ColumnInfo info)
        {
            columnInfo = info;
            summaryColNames = columnInfo.SummaryColumnsNames;
            header = columnInfo.SimpleColumnsNames;

            // Both files use the folder and base name of the output path with their own
            // extensions, so any extension given is replaced.
            string basePath = Path.GetDirectoryName(nameOfOutputFile);
            basePath += "\\";
            basePath += Path.GetFileNameWithoutExtension(nameOfOutputFile);
            
            UTF8Encoding utfEncoding = new UTF8Encoding(true /* with BOM */);

            FileStream csvStream = File.Open(basePath + ".csv", FileMode.Create, FileAccess.Write, FileShare.Read);
            csvWriter = new StreamWriter(csvStream, utfEncoding);
            if (columnInfo.ExtractSummary)
            {
                header.Add("StartOfData");
                header.Add("LengthOfData");
                try
                {
                    FileStream blobStream = File.Open(basePath + ".dat", FileMode.Create, FileAccess.Write, FileShare.Read);
                    datWriter = new StreamWriter(blobStream, utfEncoding);
                }
                catch (System.Exception)
                {
                    // runSearch calls begin outside its try, so end() would not close the .csv.
                    csvWriter.Close();
                    throw;
                }
            }
            string headerRow = IaCsvWriter.createRowString(header, ',');
            csvWriter.WriteLine(headerRow);
        }

        public void end()
        {
            csvWriter.Flush();
            csvWriter.Close();
            if (datWriter != null)
            {
                datWriter.Close();
            }
		}

        public void nextRow(ArrayList dataRow)
        {
            ArrayList data = columnInfo.getSimpleRowData(dataRow);

            if (columnInfo.ExtractSummary)
            {
                long oldBlobLength = currentBlobLength;
                ArrayList summaryRowData = columnInfo.getSummaryRowData(dataRow);
 
                IaCsvWriter.writeSummary(summaryRowData, summaryColNames, datWriter);
                datWriter.Flush();
                // Flushing first makes the stream length include this row's text. Example: if the
                // length goes from 3 to 120, the row gets StartOfData 3 and LengthOfData 117, and
                // the next row starts at 120.
                currentBlobLength = datWriter.BaseStream.Length;
                long length = currentBlobLength - oldBlobLength;
                data.Add(oldBlobLength);
                data.Add(length);
            }
            csvWriter.WriteLine(IaCsvWriter.createRowString(data, ','));

        }

    }
}
