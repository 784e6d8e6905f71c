/*
 * Drives the model data service's jobs end to end on the model that ServiceSession keeps in
 * s.ModelFolder. Each test opens a session in a using block and may first edit a workbook or the
 * .pimx file in that folder. It then calls Loaded(), runs jobs and checks three things: the
 * ended-event arguments, table cells read back as text through s.Cell, and the generated matrix
 * through XLPManager lookups. Asynchronous jobs go through s.Run, whose result exposes each job's
 * ended arguments; queries are called on s.Service directly. The first region follows the jobs in
 * a client's order. The second covers error codes, cancellation, missing files and calls made out
 * of order.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer.Callback;
using Xunit;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Tests
{
    /// <summary>
    /// The server's jobs run through AOModelDataService on tests/TestModel, in a client's order.
    /// </summary>
    public class ModelDataServiceTests
    {
        /// <summary>
        /// Assert.Superset in the first test checks that the name of each table the load reports is
        /// one of these ten.
        /// </summary>
        private static readonly string[] s_InputTables = { "BUY", "SELL", "SUBMODS", "SCD1", "CAPS", "ROWS", "BLENDS", "BLNMIX", "BLNSPEC", "BLNPROP" };

        #region Jobs

        [Fact]
        public void LoadData_ReadsEveryTableAndReportsTheCases()
        {
            using (ServiceSession s = new ServiceSession())
            {
                LoadDataEndedEventArgs ended = s.LoadData();

                // Each failure message joins the job's ErrorMessage with every message the session
                // collected, so a failing assertion shows what the service reported.
                Assert.False(ended.LoadError, ended.ErrorMessage + " " + string.Join(" | ", s.Errors));
                // 1 and 2 are the numbers of the cases defined in the model's case sheet.
                Assert.Equal(new[] { 1, 2 }, ended.CasesToGenerate);
                Assert.Superset(s_InputTables.ToHashSet(), s.Tables().ToHashSet());
            }
        }

        [Fact]
        public void OpenModel_DropsTheModelLoadedBefore()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                // Reopening the model that is already loaded leaves no tables until the next load.
                s.Service.OpenModel("PimsModel", Path.Combine(s.ModelFolder, "PimsModel.pimx"));

                Assert.Empty(s.Tables());
            }
        }

        [Fact]
        public void GetBasicModelInfo_DescribesTheCasesAndTheTableFiles()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                string name;
                string[] title, period, settingName, settingText, tableXML;
                int[] number, loadSol, loadXlp, saveSol, saveXlp, modifies, generate, generateKeyword, fbrKeyword, expertKeyword, settingOffset;
                double[] settingValue;
                // The outputs are parallel arrays with one entry per case, except tableXML, which
                // has one XML fragment per table of the .pimx file.
                s.Service.GetBasicModelInfo(out name, out title, out number, out loadSol, out loadXlp, out saveSol, out saveXlp,
                                            out modifies, out period, out generate, out generateKeyword, out fbrKeyword,
                                            out expertKeyword, out settingOffset, out settingName, out settingText,
                                            out settingValue, out tableXML);

                Assert.Equal("PimsModel", name);
                Assert.Equal(new[] { 1, 2 }, number);
                Assert.Equal(new[] { "Higher Brent price", "Diesel demand up, crude unit debottlenecked" }, title);
                // Case 1 modifies nothing (0, the base), while case 2 modifies case 1.
                Assert.Equal(new[] { 0, 1 }, modifies);
                // The expected count is taken from the .pimx file itself, so adding a table to the
                // sample model does not break this test.
                Assert.Equal(XDocument.Load(Path.Combine(s.ModelFolder, "PimsModel.pimx")).Descendants("Table").Count(), tableXML.Length);
                Assert.Contains(tableXML, x => x.Contains("<Name>BUY</Name>") && x.Contains("Supply.xlsx"));
            }
        }

        [Fact]
        public void LoadCases_ReloadsTheCasesFromTheGivenSheet()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                // Reads the cases again from sheet CASE of Cases.xlsx. BRT's COST in case 1 reads
                // 88 afterwards, against 84 in the base (see the table query test), so case 1's
                // change was applied again.
                LoadCasesEndedEventArgs ended = s.Run(() => s.Service.LoadCasesAsync(true, false, string.Empty, new[] { "Cases.xlsx" }, new[] { "CASE" })).LoadCasesArgs;

                Assert.False(ended.LoadError, ended.ErrorMessage + " " + string.Join(" | ", s.Errors));
                Assert.Equal(new[] { 1, 2 }, ended.CasesToGenerate);
                Assert.Equal("88", s.Cell("BUY", 1, "BRT", "COST"));
            }
        }

        [Fact]
        public void ValidateModel_PassesTheTestModel()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                // The third argument names the report. It appears as Validation.txt in the model
                // folder, next to the ERRMSG.xlsx error workbook.
                ValidateModelEndedEventArgs ended = s.Run(() => s.Service.ValidateModelAsync(true, false, "Validation")).ValidateModelArgs;

                Assert.False(ended.ValidateError, ended.ErrorMessage + " " + string.Join(" | ", s.Errors));
                Assert.False(ended.Canceled);
                // BLNXXX is a table the validation creates, so it is reported in NewTables rather
                // than loaded from a sheet.
                Assert.Contains("BLNXXX", ended.NewTables);
                Assert.True(File.Exists(Path.Combine(s.ModelFolder, "ERRMSG.xlsx")));
                string report = File.ReadAllText(Path.Combine(s.ModelFolder, "Validation.txt"));
                // The report lists ARL with its description and the value 60 written with four
                // decimals.
                Assert.Matches(@"ARL\s+Arab Light crude\s+60\.0000", report);
            }
        }

        [Fact]
        public void ValidateModel_FillsBLNXXXFromThePropertyFormulas()
        {
            using (ServiceSession s = new ServiceSession(open: false))
            {
                string file = Path.Combine(s.ModelFolder, "PimsModel.pimx");
                XDocument pimx = XDocument.Load(file);
                // Adds a property formula to the model file: MON = RON - 10 + 0.5 * RVP, together
                // with its starting and ending ranges.
                pimx.Root.Add(XElement.Parse(
                    "<Formulas><Formula><PropertyName>MON</PropertyName><Expression>RON - 10 + 0.5 * RVP</Expression>" +
                    "<Ranges><StartingRanges><StartingRange>50</StartingRange><StartingRange>0</StartingRange></StartingRanges>" +
                    "<EndingRanges><EndingRange>110</EndingRange><EndingRange>60</EndingRange></EndingRanges></Ranges></Formula></Formulas>"));
                pimx.Save(file);
                // The session was opened with open: false, so the model is opened only here, after
                // the formula was saved. The service therefore reads the edited file.
                s.Service.OpenModel("PimsModel", file);
                s.Loaded();

                ValidateModelEndedEventArgs ended = s.Run(() => s.Service.ValidateModelAsync(false, false, string.Empty)).ValidateModelArgs;

                Assert.False(ended.ValidateError, ended.ErrorMessage + " " + string.Join(" | ", s.Errors));
                // The MON values expected for NAP and NC4 come from the formula applied to each
                // component's RON and RVP in the model's sheets.
                Assert.Equal("79.75", s.Cell("BLNXXX", 0, "NAP", "MON"));
                Assert.Equal("109", s.Cell("BLNXXX", 0, "NC4", "MON"));
            }
        }

        [Fact]
        public void GenerateModel_ValidatesAndGeneratesTheBaseModel()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                // Generates the base model only. The matrix is then read from s.Model.pXLP.
                GenerateModelEndedEventArgs ended = s.Run(() => s.Service.GenerateModelAsync(new string[0], 1)).GenerateModelArgs;
                XLPManager xlp = s.Model.pXLP;

                Assert.False(ended.GenerateError, ended.ErrorMessage + " " + string.Join(" | ", s.Errors));
                Assert.False(ended.Canceled);
                // BUY's MAX and COST, SCD1's yield, CAPS's MAX and the ROWS row reach the matrix.
                Assert.Equal(50, xlp.FindVariableObject("PURCBRT").UpperBnd);
                // The objective coefficient is BRT's COST of 84 in BUY with its sign flipped. The
                // upper bound of 50 is BRT's MAX.
                Assert.Equal(-84, xlp.FindNonZeroObject(xlp.FindEquationObject("OBJFN"), xlp.FindVariableObject("PURCBRT")).Value);
                Assert.Equal(-0.02, xlp.FindNonZeroObject(xlp.FindEquationObject("WBALLPG"), xlp.FindVariableObject("SCD1ARL")).Value);
                Assert.Equal(100, xlp.FindVariableObject("CCAPCD1").UpperBnd);
                Assert.Equal(3, xlp.FindEquationObject("LCRDMIX").Type);
            }
        }

        [Fact]
        public void ProcessCases_GeneratesTheBaseAndStacksBothCases()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                // Case 0 stands for the base, which is generated alongside cases 1 and 2.
                ProcessCasesEndedEventArgs ended = s.Run(() => s.Service.ProcessCasesAsync(new[] { 0, 1, 2 }, new string[0], 1, false, true, false, false)).ProcessCasesArgs;

                XLPManager baseXlp = s.Model.pXLP;
                // ApplyEdits gives case 2's matrix with its edits on top of the base matrix, which
                // stays in s.Model.pXLP.
                XLPManager case2 = s.Model.Cases.GetCaseByNumber(2).CaseMgr.ApplyEdits();

                Assert.False(ended.ProcessError, ended.ErrorMessage + " " + string.Join(" | ", s.Errors));
                Assert.Equal(new[] { 0, 1, 2 }, ended.CasesToGenerate);
                // Case 2 stacks its own bounds on case 1's Brent price; the base keeps its own.
                Assert.Equal(-88, case2.FindNonZeroObject(case2.FindEquationObject("OBJFN"), case2.FindVariableObject("PURCBRT")).Value);
                // -88 comes from case 1's BRT COST of 88. The SELLDSL bound of 40 is DSL's MAX in
                // SELL for case 2, against 30 in the base.
                Assert.Equal(40, case2.FindVariableObject("SELLDSL").UpperBnd);
                Assert.Equal(110, case2.FindVariableObject("CCAPCD1").UpperBnd);
                Assert.Equal(-84, baseXlp.FindNonZeroObject(baseXlp.FindEquationObject("OBJFN"), baseXlp.FindVariableObject("PURCBRT")).Value);
                Assert.Equal(30, baseXlp.FindVariableObject("SELLDSL").UpperBnd);
            }
        }

        [Fact]
        public void TableQueries_ReturnTheSheetValuesAndTheCaseChanges()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                string[] columns;
                int[] counts;
                // counts is returned but not checked. The columns come back in sheet order, as
                // COST, MIN, MAX.
                s.Service.GetModelTableColumnsInfo("BUY", out columns, out counts);
                DataTable sell;
                s.Service.GetModelTableData("SELL", out sell);
                string[] listed;
                int nListed;
                // "TABLES" asks for the list of table names. The assertion at the end expects it
                // to match s.Tables() in content and order.
                s.Service.GetModelListData("TABLES", out listed, out nListed);

                // s.Cell reads a cell as text, per case. 84 is the base value, and 88 is case 1's
                // value in its CASE sheet.
                Assert.Equal("84", s.Cell("BUY", 0, "BRT", "COST"));
                Assert.Equal("88", s.Cell("BUY", 1, "BRT", "COST"));
                Assert.Equal("30", s.Cell("SELL", 0, "DSL", "MAX"));
                Assert.Equal("40", s.Cell("SELL", 2, "DSL", "MAX"));
                Assert.Equal(new[] { "COST", "MIN", "MAX" }, columns);
                // The SELL table of the sample model has four material rows.
                Assert.Equal(4, sell.Rows.Count);
                Assert.Equal(s.Tables(), listed);
            }
        }

        [Fact]
        public void CrossReferences_NameTheTablesOfARowAndOfEachTag()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                // The references are queried after a validation run of the model.
                s.Run(() => s.Service.ValidateModelAsync(false, false, string.Empty));
                string[] rowTables;
                bool extendedTags;
                // extendedTags is returned but not checked.
                s.Service.GetRowTableReferences("LCRDMIX", out rowTables, out extendedTags);
                string[] materials, submodels;
                string[][] materialTables, submodelTables;
                s.Service.GetMaterialsTableReferences(out materials, out materialTables);
                s.Service.GetSubModelsTableReferences(out submodels, out submodelTables);

                Assert.Contains("ROWS", rowTables);
                // The reference arrays run parallel to the name arrays. A name missing from the
                // list gives index -1, which throws and fails the test.
                Assert.Contains("BUY", materialTables[Array.IndexOf(materials, "BRT")]);
                Assert.Contains("SUBMODS", submodelTables[Array.IndexOf(submodels, "SCD1")]);
            }
        }

        [Fact]
        public void SelectedModelAndCase_AreTheOnesTheTableQueriesShow()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                // Reads DSL's MAX from the SELL table for whichever model and case are selected at
                // the time of the call. Single throws unless exactly one row has DSL in its first
                // column.
                Func<string> dieselMax = () =>
                {
                    DataTable sell;
                    s.Service.GetModelTableData("SELL", out sell);
                    return Convert.ToString(sell.Rows.Cast<DataRow>().Single(r => Equals(r[0], "DSL"))["MAX"], CultureInfo.InvariantCulture);
                };

                s.Service.SetSelectedModel("PimsModel");
                // The selection lasts across calls. With case 2 selected, MAX reads 40, and
                // switching back to case 0 returns it to the base value of 30.
                s.Service.SetSelectedCase(2);
                Assert.Equal("40", dieselMax());
                s.Service.SetSelectedCase(0);
                Assert.Equal("30", dieselMax());
            }
        }

        [Fact]
        public void DestroyXLPObject_UnloadsTheModel()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                // A model is generated first, so there is a matrix object to destroy.
                s.Run(() => s.Service.GenerateModelAsync(new string[0], 1));

                s.Service.DestroyXLPObject();
                int[] caseNumbers;
                string[] caseNames;
                s.Service.GetModelCasesInfo(out caseNumbers, out caseNames);

                // After DestroyXLPObject, neither tables nor cases remain.
                Assert.Empty(s.Tables());
                Assert.Empty(caseNumbers);
            }
        }

        #endregion

        #region Rules and error paths

        /// <summary>
        /// Renames a header cell of a sheet in place and saves over the workbook. The file must
        /// exist, since create is false. Single needs exactly one row-0 cell equal to header, and
        /// the cast throws InvalidCastException if it meets a number there.
        /// </summary>
        private static void RenameHeader(string file, string sheetName, string header, string newHeader)
        {
            IAspenWorkbook book = new CommonWorkbook().getWorkbook(file, false);
            object[,] cells = book.getAspenSheet(sheetName).GetUsedRange();
            int col = Enumerable.Range(0, cells.GetLength(1)).Single(c => (string)cells[0, c] == header);
            // getAspenSheet is called again and returns a new wrapper over the same sheet, so the
            // write reaches the workbook that is saved next.
            book.getAspenSheet(sheetName).SetCellValue(0, col, newHeader);
            book.Save(file);
        }

        [Fact]
        public void BlendWithoutItsBLNMIXColumn_FailsValidationWithE020()
        {
            using (ServiceSession s = new ServiceSession())
            {
                // A broken copy of the BLNMIX sheet: its URG column renamed, so blend URG has no recipe.
                RenameHeader(Path.Combine(s.ModelFolder, "Blending.xlsx"), "BLNMIX", "URG", "UXX");
                // Loaded() runs after the edit, so the load reads the renamed header.
                s.Loaded();

                ValidateModelEndedEventArgs ended = s.Run(() => s.Service.ValidateModelAsync(false, false, string.Empty)).ValidateModelArgs;

                Assert.True(ended.ValidateError);
                // The message carries the code E020 and the blend name URG.
                Assert.Contains(s.Errors, m => m.Contains("E020") && m.Contains("URG"));
            }
        }

        [Fact]
        public void BlendWithoutItsBLNSPECColumn_FailsValidationWithE270()
        {
            using (ServiceSession s = new ServiceSession())
            {
                // A broken copy of the BLNSPEC sheet: its URG column renamed, so blend URG has no specifications.
                RenameHeader(Path.Combine(s.ModelFolder, "Blending.xlsx"), "BLNSPEC", "URG", "UXX");
                s.Loaded();

                ValidateModelEndedEventArgs ended = s.Run(() => s.Service.ValidateModelAsync(false, false, string.Empty)).ValidateModelArgs;

                Assert.True(ended.ValidateError);
                // As with BLNMIX, but the missing column in BLNSPEC gives E270.
                Assert.Contains(s.Errors, m => m.Contains("E270") && m.Contains("URG"));
            }
        }

        [Fact]
        public void BlankHeaderColumn_LeavesEachValueUnderItsOwnHeader()
        {
            using (ServiceSession s = new ServiceSession())
            {
                // The BUY sheet with an empty column inserted before MIN, so MIN and MAX move one column right.
                string file = Path.Combine(s.ModelFolder, "Supply.xlsx");
                // The workbook is read into memory first, so saving over the same file is
                // possible.
                IAspenWorkbook book = new CommonWorkbook().getWorkbook(file, false);
                IAspenSheet sheet = book.getAspenSheet("BUY");
                object[,] cells = sheet.GetUsedRange();
                // Example: with MIN in column 2, its values move to column 3, MAX moves to column
                // 4, and column 2 is left blank in every row, header included.
                int min = Enumerable.Range(0, cells.GetLength(1)).Single(c => (string)cells[0, c] == "MIN");
                for (int r = 0; r < cells.GetLength(0); r++)
                {
                    // Columns left of MIN stay as they are. Because cells is a snapshot taken
                    // before any write, the right-to-left order does not affect the values copied.
                    for (int c = cells.GetLength(1) - 1; c >= min; c--)
                    {
                        // Everything is written back as text: a null becomes an empty string and
                        // 84.0 becomes "84". The load therefore has to read numbers from text
                        // cells too.
                        sheet.SetCellValue(r, c + 1, Convert.ToString(cells[r, c], CultureInfo.InvariantCulture));
                    }
                    sheet.SetCellValue(r, min, string.Empty);
                }
                book.Save(file);

                s.Loaded();

                // Values must stay under their own headers even though one header is blank;
                // otherwise COST and MAX would shift by a column.
                Assert.Equal("84", s.Cell("BUY", 0, "BRT", "COST"));
                Assert.Equal("50", s.Cell("BUY", 0, "BRT", "MAX"));
            }
        }

        [Fact]
        public void PCALCRowsThatLeadBackToEachOther_StillEndValidation()
        {
            using (ServiceSession s = new ServiceSession(open: false))
            {
                // PCALC rows RESDSL and DSLRES lead to each other from DSLURG, each with its value in another column.
                string file = Path.Combine(s.ModelFolder, "Process.xlsx");
                // create true lets getAspenSheet add the PCALC sheet if the workbook lacks it.
                IAspenWorkbook book = new CommonWorkbook().getWorkbook(file, true);
                // Row 0 holds the headers. DSLURG has its 1 under RON, RESDSL under RVP and DSLRES
                // under SPG. Shorter rows leave their remaining cells unwritten.
                string[][] cells = { new[] { "ROWNAMES", "TEXT", "RON", "RVP", "SPG" }, new[] { "DSLURG", "", "1" }, new[] { "RESDSL", "", "", "1" }, new[] { "DSLRES", "", "", "", "1" } };
                for (int r = 0; r < cells.Length; r++)
                {
                    for (int c = 0; c < cells[r].Length; c++)
                    {
                        book.getAspenSheet("PCALC").SetCellValue(r, c, cells[r][c]);
                    }
                }
                book.Save(file);
                string model = Path.Combine(s.ModelFolder, "PimsModel.pimx");
                XDocument pimx = XDocument.Load(model);
                // Registers PCALC in the model file, where File names the workbook and, in
                // brackets, the sheet.
                pimx.Root.Element("Tables").Add(XElement.Parse("<Table><Name>PCALC</Name><File>Process.xlsx[PCALC]</File><Enabled>1</Enabled><TableType>1</TableType></Table>"));
                pimx.Save(model);
                // The model is opened again so the service sees both the new sheet and the new
                // table entry.
                s.Service.OpenModel("PimsModel", model);
                s.Loaded();

                ValidateModelEndedEventArgs ended = s.Run(() => s.Service.ValidateModelAsync(false, false, string.Empty)).ValidateModelArgs;

                // Validation must end without an error even though the PCALC rows refer to one
                // another.
                Assert.False(ended.ValidateError, ended.ErrorMessage + " " + string.Join(" | ", s.Errors));
            }
        }

        [Fact]
        public void CancelDuringLoad_EndsCanceledAndKeepsTheModelLoadedBefore()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                // Cancels on the first message the load sends, so the load stops partway through.
                s.OnMessage = m => s.Service.CancelCurrentTask();

                LoadDataEndedEventArgs ended = s.LoadData();

                // A cancelled load is reported both as Canceled and as LoadError.
                Assert.True(ended.Canceled);
                Assert.True(ended.LoadError);
                // The data loaded before the cancellation stays in place, so BRT's COST still
                // reads 84.
                Assert.Equal("84", s.Cell("BUY", 0, "BRT", "COST"));
            }
        }

        [Fact]
        public void MissingTableFile_IsALoadErrorAndTheOtherTablesLoad()
        {
            using (ServiceSession s = new ServiceSession())
            {
                // Blending.xlsx holds the blending tables (BLENDS, BLNMIX, BLNSPEC) that the other
                // tests use.
                File.Delete(Path.Combine(s.ModelFolder, "Blending.xlsx"));

                LoadDataEndedEventArgs ended = s.LoadData();

                Assert.True(ended.LoadError);
                // The error names both the table and its missing file. BUY, held in Supply.xlsx,
                // still loads.
                Assert.Contains(s.Errors, m => m.Contains("BLENDS") && m.Contains("Blending.xlsx"));
                Assert.Equal("84", s.Cell("BUY", 0, "BRT", "COST"));
            }
        }

        [Fact]
        public void SubmodelTableListedBeforeTheOthersAndMissing_IsALoadErrorWithE284()
        {
            using (ServiceSession s = new ServiceSession())
            {
                // SUBMODS lists a table XYZ that no sheet holds, ahead of SCD1.
                string file = Path.Combine(s.ModelFolder, "Process.xlsx");
                IAspenWorkbook book = new CommonWorkbook().getWorkbook(file, false);
                // Overwrites rows 1 and 2 of SUBMODS, keeping its header row, so XYZ comes first
                // and SCD1 second.
                string[][] cells = { new[] { "XYZ", "No such table" }, new[] { "SCD1", "Crude distillation unit" } };
                for (int r = 0; r < cells.Length; r++)
                {
                    for (int c = 0; c < cells[r].Length; c++)
                    {
                        book.getAspenSheet("SUBMODS").SetCellValue(r + 1, c, cells[r][c]);
                    }
                }
                book.Save(file);

                LoadDataEndedEventArgs ended = s.LoadData();

                Assert.True(ended.LoadError);
                // E284 names the table that no sheet holds.
                Assert.Contains(s.Errors, m => m.Contains("E284") && m.Contains("XYZ"));
            }
        }

        [Fact]
        public void CasesThatCantBeStacked_AreProcessErrorsAndTheOthersAreGenerated()
        {
            using (ServiceSession s = new ServiceSession().Loaded())
            {
                // Sheet ORPHAN: cases 10 and 30, and case 20 that MODIFIES a case 15 that doesn't exist.
                s.Run(() => s.Service.LoadCasesAsync(true, false, string.Empty, new[] { "Cases.xlsx" }, new[] { "ORPHAN" }));

                // 20 fails because the case it modifies, 15, does not exist, and 99 is not a case
                // at all. 10 and 30 are still generated, in the order given.
                ProcessCasesEndedEventArgs ended = s.Run(() => s.Service.ProcessCasesAsync(new[] { 10, 20, 99, 30 }, new string[0], 1, false, true, false, false)).ProcessCasesArgs;

                Assert.True(ended.ProcessError);
                Assert.Equal(new[] { 10, 30 }, ended.CasesToGenerate);
                // The messages name the missing case numbers in parentheses.
                Assert.Contains(s.Errors, m => m.Contains("(15)"));
                Assert.Contains(s.Errors, m => m.Contains("(99)"));
            }
        }

        [Fact]
        public void LoadBeforeOpenModel_EndsWithALoadError()
        {
            using (ServiceSession s = new ServiceSession(open: false))
            {
                LoadDataEndedEventArgs ended = s.LoadData();

                // With no model open, the load ends as an error, not as a cancellation, and leaves
                // no tables.
                Assert.True(ended.LoadError);
                Assert.False(ended.Canceled);
                Assert.Empty(s.Tables());
            }
        }

        [Fact]
        public void StepAfterCloseModel_IsTheContractsFaultUntilTheModelIsOpenedAgain()
        {
            using (ServiceSession s = new ServiceSession())
            {
                // After CloseModel, a job is refused before it starts.
                s.Service.CloseModel();

                // The refusal is a fault of the service contract that carries an
                // ApplicationException, thrown by the call itself rather than reported through an
                // ended event.
                FaultException<ApplicationException> fault = Assert.Throws<FaultException<ApplicationException>>(() => s.Service.LoadDataAsync(true, false, false));
                Assert.Equal("Please call OpenModel first.", fault.Detail.Message);

                // Opening and loading again brings back the base value of 84 for BRT's COST.
                s.Service.OpenModel("PimsModel", Path.Combine(s.ModelFolder, "PimsModel.pimx"));
                s.Loaded();
                Assert.Equal("84", s.Cell("BUY", 0, "BRT", "COST"));
            }
        }

        #endregion
    }
}
