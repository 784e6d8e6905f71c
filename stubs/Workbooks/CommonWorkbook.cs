// Stand-in for the workbook library's workbook factory (CommonWorkbook), handing the work to NPOI:
// .xls files are HSSF workbooks, every other extension (.xlsx, .xlsm) XSSF.
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Belnelia.SupplyChain.PIMS
{
    public class CommonWorkbook
    {
        /// <summary>
        /// Opens <paramref name="file"/> when it exists (read fully into memory, so it may be saved
        /// over). A missing file gives a new, empty workbook when <paramref name="create"/> is true
        /// and throws FileNotFoundException otherwise. With <paramref name="create"/> true, missing
        /// sheets are added on request.
        /// </summary>
        public IAspenWorkbook getWorkbook(string file, bool create)
        {
            IWorkbook book;
            if (File.Exists(file))
            {
                using (MemoryStream data = new MemoryStream(File.ReadAllBytes(file)))
                {
                    book = WorkbookFactory.Create(data);
                }
            }
            else if (create)
            {
                if (string.Equals(Path.GetExtension(file), ".xls", System.StringComparison.OrdinalIgnoreCase))
                {
                    book = new HSSFWorkbook();
                }
                else
                {
                    book = new XSSFWorkbook();
                }
            }
            else
            {
                throw new FileNotFoundException("Workbook not found.", file);
            }
            return new AspenWorkbook(book, create);
        }
    }
}
