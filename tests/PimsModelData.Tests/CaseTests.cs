/*
 * Loads a small table MYTAB into a model that is its own main model, then feeds
 * PimsModel.LoadTableCASE a CASE sheet grid with two cases and checks each case's copy of MYTAB
 * against the base. Case 1 changes one cell. Case 2 stacks on case 1 and replaces a whole row. The
 * base table must keep the values it was loaded with.
 */
using Belnelia.SupplyChain.PIMS.PimsModelData;
using Xunit;

namespace PimsModelData.Tests
{
    /// <summary>
    /// Table CASE through PimsModel.LoadTableCASE: case 1 changes a cell of MYTAB, case 2 MODIFIES
    /// case 1 and REPLACEs a row. Each case sees its own table; the model keeps its own.
    /// </summary>
    public class CaseTests
    {
        /// <summary>
        /// Builds the shared fixture. Any message LoadTableCASE reports fails the build through the
        /// assertion at its end, so each test starts from a case sheet that loaded without
        /// complaint.
        /// </summary>
        private static PimsModel LoadModel()
        {
            PimsModel model = new PimsModel();
            model.MainModel = model;
            // The grid has headers in row 0 and row names in column 0, with a blank corner cell.
            // TEXT is the description column, and COL1 and COL2 hold the numbers.
            model.LoadTable("MYTAB", new object[,]
            {
                { null, "TEXT", "COL1", "COL2" },
                { "R1", "first", 1.0, 2.0 },
                { "R2", "second", 3.0, 4.0 },
            });
            // A CASE row opens a case with its title. TABLE names the table whose cells change,
            // followed by a header row and then rows of values. MODIFIES 1 makes case 2 start from
            // case 1. REPLACE rewrites row R2 as a whole: COL1 is 7 and COL2 is left blank.
            object[,] caseSheet = new object[,]
            {
                { "CASE 1", "Cell change", null },
                { "TABLE", "MYTAB", null },
                { null, "COL1", null },
                { "R1", 5.0, null },
                { "CASE 2", "Row replaced", null },
                { "MODIFIES 1", null, null },
                { "REPLACE", "MYTAB", null },
                { null, "COL1", "COL2" },
                { "R2", 7.0, null },
            };
            string errors = "";
            // The callback appends each message and a newline, so the assertion that follows fails
            // on any message at all and shows every text in its output.
            model.LoadTableCASE("test.xls", "CASE", caseSheet, (type, text) => errors += text + "\n");
            Assert.Equal("", errors);
            return model;
        }

        [Fact]
        public void EachCaseSeesItsOwnTable()
        {
            PimsModel model = LoadModel();

            // Case 1 changes only R1/COL1, from 1 to 5. Every other cell keeps the value from the
            // base grid.
            PimsTable case1 = model.GetTable("MYTAB", 1);
            Assert.Equal(5.0, case1["R1", "COL1"]);
            Assert.Equal(2.0, case1["R1", "COL2"]);
            Assert.Equal(3.0, case1["R2", "COL1"]);
            Assert.Equal(4.0, case1["R2", "COL2"]);

            // Case 2 inherits R1/COL1 = 5 from case 1. Its REPLACE sets R2 to COL1 = 7 and leaves
            // COL2 blank instead of keeping 4, so that cell reads back as EMPTYVAL.
            PimsTable case2 = model.GetTable("MYTAB", 2);
            Assert.Equal(5.0, case2["R1", "COL1"]);
            Assert.Equal(2.0, case2["R1", "COL2"]);
            Assert.Equal(7.0, case2["R2", "COL1"]);
            Assert.Equal(PimsTable.EMPTYVAL, case2["R2", "COL2"]);

            // Case 0 is the base. GetTable returns the model's own MYTAB object, not a copy, and
            // its values are those of the grid, with neither case applied.
            PimsTable baseTable = model.GetTable("MYTAB", 0);
            Assert.Same(model.Tables["MYTAB"], baseTable);
            Assert.Equal(1.0, baseTable["R1", "COL1"]);
            Assert.Equal(3.0, baseTable["R2", "COL1"]);
            Assert.Equal(4.0, baseTable["R2", "COL2"]);
        }
    }
}
