using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// This class is used to keep track of how many rows are used for each default tablenames.
	/// This is mainly because the way we store the rowdata, if we use 2 different tables and
	/// they both share a row name:
	/// 
	/// ROWS1
	///		<row-name> <some real data> <some meta data>  
	/// ROWS2
	///		<row-name> <some meta data>
	/// 
	/// The <Some real data> of ROWS1 will get stripped out and append to the <some meta data> section from
	/// ROWS2.  Since we are only able to keep track of the real data in ONE table, we are mangling that table
	///	with the other tables.. and cause other side effects that we don't want to deal with. So we need to
	///	keep track which table the row is associated with.
	/// </summary>
	public class RowTableReference
	{
		/// <summary>
		/// The row name is stored, but this class exposes only the table-name list.
		/// </summary>
		string rowName;
		/// <summary>
		/// Names of every table that declares this row; nothing here prevents the same name being
		/// added twice.
		/// </summary>
		ArrayList tableNames;

		public RowTableReference(string name)
		{
			rowName = name;
			tableNames = new ArrayList();
        }

        public ArrayList ReferenceTableNames
        {
            get { return tableNames; }
        }
    }
}
