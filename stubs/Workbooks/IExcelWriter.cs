// Stand-in for the reporting library's Excel cell writer interface.
using System;

namespace PimsReporting
{
    public interface IExcelWriter : IDisposable
    {
        /// <summary>Writes text into the 0-based cell (row, col) with the given alignment.</summary>
        void WriteSingleCell(int row, int col, string value, ExcelCellAlignment alignment);

        /// <summary>Writes a number into the 0-based cell (row, col), shown with <paramref name="decimals"/> decimals.</summary>
        void WriteSingleCell(int row, int col, double value, int decimals);
    }
}
