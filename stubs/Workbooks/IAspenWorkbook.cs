// Stand-in for the workbook library's workbook interface (Aspen workbook wrapper), backed by NPOI.
namespace Belnelia.SupplyChain.PIMS
{
    public interface IAspenWorkbook
    {
        /// <summary>
        /// The sheet of that name (case-insensitive). A workbook opened for writing adds a missing
        /// sheet; one opened for reading only returns null for it.
        /// </summary>
        IAspenSheet getAspenSheet(string name);

        /// <summary>Writes the workbook to <paramref name="file"/> (format as opened/created).</summary>
        void Save(string file);

        /// <summary>The names of the sheets, in workbook order.</summary>
        string[] SheetNames { get; }
    }
}
