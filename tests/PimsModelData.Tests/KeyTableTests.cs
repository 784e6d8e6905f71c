/*
 * Checks how PimsModel.LoadTable types what it loads through the key table. BUY's column headers
 * and VPOOL's row names get the codes the enums name, and blank cells read back as
 * PimsTable.EMPTYVAL. A last test walks eleven enums and requires every non-negative value to be a
 * key of Const().KeysTable. A code added to an enum without a key-table entry therefore fails
 * there, and the failure message names the enum and the code.
 */
using System;
using System.Linq;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using Xunit;

namespace PimsModelData.Tests
{
    /// <summary>
    /// The key table through the model's own loader: system columns and keyword rows of loaded
    /// tables are recognised by their names, and every key code the enums name is in the table.
    /// </summary>
    public class KeyTableTests
    {
        /// <summary>
        /// Turns jagged rows into the rectangular grid LoadTable takes. The width comes from the
        /// first row, so every row passed in must have that many cells: a longer row would throw
        /// IndexOutOfRangeException, and a shorter one would leave nulls.
        /// </summary>
        private static object[,] Grid(object[][] rows)
        {
            var data = new object[rows.Length, rows[0].Length];
            for (int i = 0; i < rows.Length; i++)
                for (int j = 0; j < rows[i].Length; j++)
                    data[i, j] = rows[i][j];
            return data;
        }

        /// <summary>A main model, constructed the way the model loader does it.</summary>
        private static PimsModel NewModel()
        {
            var model = new PimsModel();
            model.MainModel = model;
            return model;
        }

        [Fact]
        public void BuyColumnsAreRecognisedByTheirKeyNames()
        {
            var model = NewModel();
            // Row 0 holds the headers and column 0 the material codes. The blank cell under FIX
            // tests how an empty value reads back.
            model.LoadTable("BUY", Grid(new[]
            {
                new object[] { null, "TEXT", "MIN", "MAX", "FIX", "COST" },
                new object[] { "ABC", "Crude A", 10.0, 50.0, null, 25.5 },
            }));

            PimsTable buy = model.Tables["BUY"];
            // MIN and MAX are typed by their header names alone. PimsColumnTypes values need a
            // cast to compare with ColumnTypeCode, while Column.COST is compared as it is.
            Assert.Equal((int)PimsColumnTypes.PC_MIN, buy.Columns["MIN"].ColumnTypeCode);
            Assert.Equal((int)PimsColumnTypes.PC_MAX, buy.Columns["MAX"].ColumnTypeCode);
            Assert.Equal(Column.COST, buy.Columns["COST"].ColumnTypeCode);

            PimsTableRow row = buy.Rows["ABC"];
            Assert.Equal(10.0, row.MIN);
            Assert.Equal(50.0, row.MAX);
            // The null cell under FIX reads back as EMPTYVAL rather than 0 or null.
            Assert.Equal(PimsTable.EMPTYVAL, row.FIX);
            // COST is read through the row's indexer, keyed by whatever model.Keys holds for
            // Column.COST, rather than by a property like MIN and MAX.
            Assert.Equal(25.5, row[model.Keys[Column.COST]]);
        }

        [Fact]
        public void VpoolKeywordRowsGetTheirRowTypes()
        {
            var model = NewModel();
            // Only the row names matter here. The TEXT cells are empty and every SCR value is 1.
            model.LoadTable("VPOOL", Grid(new[]
            {
                new object[] { null, "TEXT", "SCR" },
                new object[] { "SELL", "", 1.0 },
                new object[] { "Sabc", "", 1.0 },
                new object[] { "XYZ", "", 1.0 },
            }));

            PimsTable vpool = model.Tables["VPOOL"];
            // The row names decide the types. SELL matches a keyword row and gets code 63. S
            // followed by a material gets code 64, with the rest of the name, "abc", as its
            // Material. XYZ matches neither and gets -1.
            Assert.Equal(63, vpool.Rows["SELL"].RowTypeCode);
            Assert.Equal(64, vpool.Rows["Sabc"].RowTypeCode);
            Assert.Equal("abc", (string)vpool.Rows["Sabc"].Material);
            Assert.Equal(-1, vpool.Rows["XYZ"].RowTypeCode);
        }

        [Fact]
        public void EveryEnumKeyCodeIsInTheTable()
        {
            var keys = new Const().KeysTable;
            // Both PimsColumnType and PimsColumnTypes are listed. Nested enums are reached through
            // their declaring types.
            Type[] enums =
            {
                typeof(SysKeys), typeof(KeyCode), typeof(ModelKeyValues), typeof(DISTTYPE),
                typeof(PimsColumnType), typeof(PimsColumnTypes), typeof(PIMSPAMColTypes),
                typeof(StringCode), typeof(Keys.RowTypes), typeof(Keys.ColumnTypes), typeof(PimsModel.Key),
            };
            // Negative enum values are skipped, so they need no key-table entry. Cast<int> works
            // only for enums whose underlying type is int; another base type would throw
            // InvalidCastException here.
            foreach (Type e in enums)
                foreach (int code in Enum.GetValues(e).Cast<int>().Where(c => c >= 0))
                    Assert.True(keys.ContainsKey(code), e.Name + " " + code);
        }
    }
}
