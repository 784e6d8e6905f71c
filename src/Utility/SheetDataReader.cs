using System;
using System.Globalization;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Utility
{
    /// <summary>
    /// Reads model table sheets from the workbooks named in the model file into the 0-based
    /// object[,] the table loaders take: row 0 is the header row and column 0 holds the row
    /// names (both as strings), numbers are double and empty cells null.
    /// </summary>
    public static class SheetDataReader
    {
        /// <summary>
        /// A file name with a drive ("X:\") or a UNC prefix is used as it is; any other name is
        /// taken relative to the model directory, which ends with its separator.
        /// </summary>
        public static string GetFullPath(string modelDir, string fileName)
        {
            if (fileName.Contains(":\\") || fileName.Contains("\\\\"))
            {
                return fileName;
            }
            return modelDir + fileName;
        }

        /// <summary>
        /// Opens the workbook and returns the used range of the sheet; an empty sheet name reads
        /// the first sheet. Returns null when the sheet does not exist.
        /// </summary>
        public static object[,] ReadSheet(string fullPath, string sheetName)
        {
            CommonWorkbook factory = new CommonWorkbook();
            IAspenWorkbook book = factory.getWorkbook(fullPath, false);

            if (string.IsNullOrEmpty(sheetName))
            {
                string[] names = book.SheetNames;
                if (names.Length == 0)
                {
                    return null;
                }
                sheetName = names[0];
            }

            IAspenSheet sheet = book.getAspenSheet(sheetName);
            if (sheet == null)
            {
                return null;
            }

            object[,] data = sheet.GetUsedRange();
            int nRows = data.GetLength(0);
            int nCols = data.GetLength(1);

            for (int i = 0; i < nRows; i++)
            {
                for (int j = 0; j < nCols; j++)
                {
                    object value = data[i, j];
                    if (value == null)
                    {
                        continue;
                    }
                    if (value is string)
                    {
                        // A cell holding only blanks counts as empty.
                        if (((string)value).Trim().Length == 0)
                        {
                            data[i, j] = null;
                        }
                    }
                    else if (i == 0 || j == 0)
                    {
                        // Headers and row names are names, even when typed as numbers.
                        data[i, j] = Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                    else if (!(value is double) && !(value is DateTime))
                    {
                        data[i, j] = Convert.ToString(value, CultureInfo.InvariantCulture);
                    }
                }
            }
            return data;
        }
    }
}
