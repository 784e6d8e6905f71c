using System;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// The sheets of one spreadsheet file that feed a model table, each with its enabled flag,
    /// and the last write time of the file when it was registered.
    /// </summary>
    public class PimsTableSheetList
    {
        private Dictionary<string, bool> m_Sheets = new Dictionary<string, bool>();
        private DateTime m_LastWriteTime;

        public PimsTableSheetList(DateTime lastWriteTime)
        {
            m_LastWriteTime = lastWriteTime;
        }

        /// <summary>
        /// Sheet name to enabled flag. An empty sheet name stands for the file as a whole.
        /// </summary>
        public Dictionary<string, bool> Sheets
        {
            get { return m_Sheets; }
        }

        public DateTime LastWriteTime
        {
            get { return m_LastWriteTime; }
            set { m_LastWriteTime = value; }
        }
    }
}
