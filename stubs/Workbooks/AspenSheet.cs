// Stand-in for the workbook library's sheet object behind IAspenSheet: wraps an NPOI sheet.
using NPOI.SS.UserModel;

namespace Belnelia.SupplyChain.PIMS
{
    internal class AspenSheet : IAspenSheet
    {
        private readonly ISheet m_Sheet;

        internal AspenSheet(ISheet sheet)
        {
            m_Sheet = sheet;
        }

        /// <summary>The cell (row, col), created when missing.</summary>
        internal ICell GetCell(int row, int col)
        {
            IRow sheetRow = m_Sheet.GetRow(row) ?? m_Sheet.CreateRow(row);
            return sheetRow.GetCell(col) ?? sheetRow.CreateCell(col);
        }

        public void SetCellValue(int row, int col, string value)
        {
            GetCell(row, col).SetCellValue(value);
        }

        public object[,] GetUsedRange()
        {
            if (m_Sheet.PhysicalNumberOfRows == 0)
            {
                return new object[0, 0];
            }
            int rows = m_Sheet.LastRowNum + 1;
            int cols = 0;
            for (int r = 0; r < rows; r++)
            {
                IRow sheetRow = m_Sheet.GetRow(r);
                if (sheetRow != null && sheetRow.LastCellNum > cols)
                {
                    cols = sheetRow.LastCellNum;
                }
            }
            object[,] range = new object[rows, cols];
            for (int r = 0; r < rows; r++)
            {
                IRow sheetRow = m_Sheet.GetRow(r);
                if (sheetRow == null)
                {
                    continue;
                }
                foreach (ICell cell in sheetRow.Cells)
                {
                    CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
                    object value = null;
                    switch (type)
                    {
                        case CellType.Numeric:
                            value = cell.NumericCellValue;
                            break;
                        case CellType.String:
                            value = cell.StringCellValue;
                            break;
                        case CellType.Boolean:
                            value = cell.BooleanCellValue;
                            break;
                        case CellType.Error:
                            value = FormulaError.ForInt(cell.ErrorCellValue).String;
                            break;
                    }
                    range[r, cell.ColumnIndex] = value;
                }
            }
            return range;
        }
    }
}
