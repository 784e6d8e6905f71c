// Stand-in for the reporting library's Excel report writer (OleExcelWriter), which wrote one sheet
// of a workbook through Excel; here the workbook is written with NPOI through CommonWorkbook.
using System;
using System.Collections.Generic;
using System.IO;
using Belnelia.SupplyChain.PIMS;
using NPOI.SS.UserModel;

namespace PimsReporting
{
    public class OleExcelWriter : IExcelWriter, IReportWriter
    {
        private readonly string m_SheetName;
        private string m_File;
        private AspenWorkbook m_Book;
        private AspenSheet m_Sheet;
        private readonly Dictionary<int, ICellStyle> m_Styles = new Dictionary<int, ICellStyle>();

        public OleExcelWriter(string sheetName)
        {
            m_SheetName = sheetName;
        }

        /// <summary>
        /// Opens (or creates) the workbook <paramref name="path"/> and its sheet. A path without a
        /// workbook extension gets ".xlsx", as Excel's SaveAs does.
        /// </summary>
        public void OpenReportFile(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            m_File = (ext == ".xls" || ext == ".xlsx" || ext == ".xlsm") ? path : path + ".xlsx";
            m_Book = (AspenWorkbook)new CommonWorkbook().getWorkbook(m_File, true);
            m_Sheet = (AspenSheet)m_Book.getAspenSheet(m_SheetName);
            m_Styles.Clear();
        }

        public void WriteSingleCell(int row, int col, string value, ExcelCellAlignment alignment)
        {
            ICell cell = m_Sheet.GetCell(row, col);
            cell.SetCellValue(value);
            if (alignment == ExcelCellAlignment.xlCenter)
            {
                // Key -1: the centred text style.
                cell.CellStyle = GetStyle(-1, s => s.Alignment = HorizontalAlignment.Center);
            }
        }

        public void WriteSingleCell(int row, int col, double value, int decimals)
        {
            ICell cell = m_Sheet.GetCell(row, col);
            cell.SetCellValue(value);
            string format = decimals > 0 ? "0." + new string('0', decimals) : "0";
            cell.CellStyle = GetStyle(decimals, s => s.DataFormat = m_Book.Book.CreateDataFormat().GetFormat(format));
        }

        /// <summary>Writes the workbook to its file.</summary>
        public void CloseReportFile()
        {
            m_Book.Save(m_File);
        }

        public void Dispose()
        {
            m_Sheet = null;
            m_Book = null;
            m_Styles.Clear();
        }

        private ICellStyle GetStyle(int key, Action<ICellStyle> setup)
        {
            ICellStyle style;
            if (!m_Styles.TryGetValue(key, out style))
            {
                style = m_Book.Book.CreateCellStyle();
                setup(style);
                m_Styles.Add(key, style);
            }
            return style;
        }
    }
}
