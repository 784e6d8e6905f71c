// Stand-in for the workbook library's sheet interface (Aspen workbook wrapper), backed by NPOI.
namespace Belnelia.SupplyChain.PIMS
{
    public interface IAspenSheet
    {
        /// <summary>Writes <paramref name="value"/> as text into the 0-based cell (row, col).</summary>
        void SetCellValue(int row, int col, string value);

        /// <summary>
        /// The used range from A1 to the last used row and column, 0-based ([0,0] = A1): numbers as
        /// double, text as string, booleans as bool, error cells as their text (e.g. "#N/A"), empty
        /// cells null; formula cells give their cached value. An empty sheet gives object[0,0].
        /// </summary>
        object[,] GetUsedRange();
    }
}
