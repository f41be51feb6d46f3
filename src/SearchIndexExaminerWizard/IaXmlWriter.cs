using System.Collections;
using System.Text;
using System.Xml;

namespace Belverex.SearchIndexExaminerWizard
{
    /// <summary>
    /// Writes a UTF-8 XML file: root Items, one Item per row and in it one element per column
    /// that has a value, named after the column.
    /// </summary>
    class IaXmlWriter : OutputWriter
    {
        string nameOfOutputFile;
        ArrayList columnsNames;
        XmlWriter xmlWriter;

        public IaXmlWriter(string outputFileName)
        {
            nameOfOutputFile = outputFileName;
        }

        public void begin(ColumnInfo columnInfo)
        {
            columnsNames = columnInfo.ColumnsSet;

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(true /* with BOM */);
            settings.Indent = true;
            xmlWriter = XmlWriter.Create(nameOfOutputFile, settings);
            xmlWriter.WriteStartDocument();
            xmlWriter.WriteStartElement("Items");
        }

        public void end()
        {
            // Closes Items, so end is only valid after begin has run.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
        }

        public void nextRow(ArrayList rowData)
        {
            xmlWriter.WriteStartElement("Item");
            // rowData must hold at least as many entries as there are columns; any entries past
            // the last column are ignored.
            for (int i = 0; i < columnsNames.Count; i++)
            {
                // A null cell and a cell whose text is empty both leave no element, so a reader
                // sees them the same way as a missing column.
                string value = rowData[i] == null ? "" : rowData[i].ToString();
                if (value != "")
                {
                    // The column name becomes the element name, so it has to be a valid XML name
                    // or the XmlWriter rejects it.
                    xmlWriter.WriteElementString((string)columnsNames[i], value);
                }
            }
            xmlWriter.WriteEndElement();
        }
    }
}
