/*
 * Writer contract: begin receives column info; nextRow receives each row as an ArrayList.
 */
using System.Collections;

namespace Belverex.SearchIndexExaminerWizard
{
	interface OutputWriter
	{
		void begin(ColumnInfo columnInfo);
		void end();
		void nextRow(ArrayList rowData);
	}
}
