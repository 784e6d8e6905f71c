using System;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// One table of the model file with the spreadsheet files and sheets it is loaded from.
    /// </summary>
    public class PimsModelTableFile
    {
        private string m_TableName;
        private PimsModelTableType m_TableType;
        private DataImportAction m_ImportAction;
        private Dictionary<string, PimsTableSheetList> m_SpreadSheets = new Dictionary<string, PimsTableSheetList>();

        public PimsModelTableFile(string tableName, PimsModelTableType tableType, DataImportAction importAction)
        {
            m_TableName = tableName;
            m_TableType = tableType;
            m_ImportAction = importAction;
        }

        /// <summary>
        /// Registers a sheet of a file. A sheet given again keeps its place and takes the new
        /// enabled flag; the file keeps the latest write time given for it.
        /// </summary>
        public void AddTableSheet(string file, string sheet, bool enabled, DateTime lastWriteTime)
        {
            PimsTableSheetList sheetList;
            if (!m_SpreadSheets.TryGetValue(file, out sheetList))
            {
                sheetList = new PimsTableSheetList(lastWriteTime);
                m_SpreadSheets.Add(file, sheetList);
            }
            else if (lastWriteTime > sheetList.LastWriteTime)
            {
                sheetList.LastWriteTime = lastWriteTime;
            }
            sheetList.Sheets[sheet] = enabled;
        }

        public string TableName
        {
            get { return m_TableName; }
        }

        public PimsModelTableType TableType
        {
            get { return m_TableType; }
        }

        public DataImportAction ImportAction
        {
            get { return m_ImportAction; }
        }

        /// <summary>
        /// File name (as written in the model file) to its sheets.
        /// </summary>
        public Dictionary<string, PimsTableSheetList> SpreadSheets
        {
            get { return m_SpreadSheets; }
        }
    }
}
