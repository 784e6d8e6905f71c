using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;
using Belnelia.SupplyChain.PIMS.PimsModelData.Util;
using Belnelia.SupplyChain.PIMS.PimsModelData.Utility;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Data
{
    /// <summary>
    /// The model's validator and matrix generator, in the shapes of Delegates.ValidateModelCase,
    /// Delegates.ValidateCaseModifications and Delegates.GenerateModel. Messages are collected
    /// in PimsSession.Singleton.PimsMessages (and written to the ERRMSG workbook beside the
    /// model); the caller hands them on to its client.
    /// </summary>
    public static class PimsModelProcessor
    {
        // Row type code of a free (non-constraining) row, as PimsTableROWS uses it.
        private const int FreeRow = 5;

        #region Validation
        /// <summary>
        /// Validates the model in the context of its current case (0 for the base model) and
        /// marks it validated when no error remains.
        /// </summary>
        public static void ValidateModelCase(PimsModel model, CancellationToken cancelToken)
        {
            PimsSession session = PimsSession.Singleton;
            session.ResetCounters(model);
            session.PimsMessages.Clear();
            model.IsValidated = false;

            bool bValid = RunValidation(model, cancelToken);

            CloseValidation(model);
            model.IsValidated = bValid && session.NumberOfErrors == 0;
        }

        /// <summary>
        /// Validates the changes of a case: the caller has made the case the model's current
        /// case, so every table is checked as the case sees it.
        /// </summary>
        public static void ValidateCaseModifications(PimsCase pCase, CancellationToken cancelToken)
        {
            PimsModel model = pCase.PimsModel.MainModel != null ? pCase.PimsModel.MainModel : pCase.PimsModel;
            ValidateModelCase(model, cancelToken);
        }

        /// <summary>
        /// The validation steps: required tables, the standard tables, tags, the model-level
        /// translations the tables rely on, then every table's own validation and the
        /// model-level checks that read the validated tables.
        /// </summary>
        private static bool RunValidation(PimsModel model, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            if (model.MainModel == null)
            {
                model.MainModel = model;
            }

            bool bValid = model.CheckRequiredTables();
            model.bldAllTables();

            model.ClearTags();
            model.AddTags();
            cancelToken.ThrowIfCancellationRequested();

            model.RemoveDisabledSubmodels();
            model.HandleInfeasibilityBreakers();
            model.ProcessLimits();
            if (model.IfDistillation)
            {
                model.ProcessCrudeUnits();
                model.GenDst();
            }
            // The SCD run sets the PGUESS guesses and recursion initials of the crude cuts, and
            // GenRec sets the property bounds of the SCD model it leaves, so it comes before both.
            model.DestroySCD();
            model.iSCDModelOption = model.Settings.SCDModelOption;
            if (!model.GenScd(false, AddNotifiedMessage))
            {
                bValid = false;
            }
            model.GetAdditives();
            model.GenInt();
            model.GenRec();
            // BLNXXX, the working copy of BLNPROP that blending and the purchase tables read.
            model.ConBlnd();
            model.SetQualityScaleFactors();
            model.SetWeightQualities();
            cancelToken.ThrowIfCancellationRequested();

            if (!model.Tables.Validate())
            {
                bValid = false;
            }
            cancelToken.ThrowIfCancellationRequested();

            model.CheckMaterialTags();
            model.AddRatios();
            return bValid;
        }

        /// <summary>
        /// The message channel of the model-level steps: each message goes to the session
        /// messages as a free-text SCD warning (IDS_W772, the message GenScd posts its own SCD
        /// failures with); the step's result tells whether it failed.
        /// </summary>
        private static void AddNotifiedMessage(int status, string strMessage)
        {
            PimsSession.Singleton.PimsMessages.Add(new PimsMessage("IDS_W772", new string[0], "", "", strMessage));
        }

        /// <summary>
        /// Settles the session messages (WARNDOWN, WARNUP, ... and the repeat limits), puts them
        /// on the message stack, writes the validation report when asked and the ERRMSG workbook.
        /// </summary>
        private static void CloseValidation(PimsModel model)
        {
            PimsSession session = PimsSession.Singleton;
            session.AdjustMessages(true);
            foreach (PimsMessage msg in session.PimsMessages)
            {
                if (!msg.IsDeleted)
                {
                    session.ReportMessage(msg);
                }
            }

            if (model.DoValidationReport)
            {
                WriteValidationReport(model);
            }
            session.CloseReportFiles(model);
        }

        /// <summary>
        /// Writes the validation report beside the model: the error summary (one line per
        /// message on the message stack), then the recursed property ranges, the formula blends
        /// and the model tables that go to the report, in report group order under their group
        /// titles. Only tables of numbers can be printed (PimsTable.PrintValidation).
        /// </summary>
        private static void WriteValidationReport(PimsModel model)
        {
            PimsTableCollection report = new PimsTableCollection();
            report.Add(new PimsRptTableRecursedPropRange(model));
            if (model.HaveTable("BLENDS"))
            {
                List<PimsTable> formulaBlends = new PimsRptTableFormulaBlendComposite(model).PimsFormulaBlnTables;
                if (formulaBlends != null)
                {
                    foreach (PimsTable table in formulaBlends)
                    {
                        report.Add(table);
                    }
                }
            }
            foreach (PimsTable table in model.Tables)
            {
                if (table.IsToValidationReport && table.Rows.RowList.Count > 0)
                {
                    report.Add(table);
                }
            }
            report.SortByReportGroupOrder();

            string fileName = model.ValidationReportName;
            if (Path.GetExtension(fileName) == "")
            {
                fileName += ".txt";
            }
            using (StreamWriter writer = new StreamWriter(SheetDataReader.GetFullPath(model.FullModelPath, fileName)))
            {
                writer.WriteLine(Helper.GetValidationreportTitle("00000"));
                writer.WriteLine();
                foreach (PimsMessage msg in PimsSession.Singleton.MessageStack)
                {
                    if (!msg.IsSuppressed)
                    {
                        writer.WriteLine(msg.MessageID + "  " + msg.ToString());
                    }
                }

                string lastTitle = null;
                foreach (PimsTable table in report)
                {
                    if (!IsNumericTable(table))
                    {
                        continue;
                    }
                    string title = Helper.GetValidationreportTitle(table.ValidationReportGroupOrder);
                    if (title != lastTitle && title != "")
                    {
                        writer.WriteLine();
                        writer.WriteLine(title);
                        lastTitle = title;
                    }
                    table.PrintValidation(writer);
                }
            }
        }

        /// <summary>
        /// True when every printed column (all but the first) holds numbers.
        /// </summary>
        private static bool IsNumericTable(PimsTable table)
        {
            for (int i = 1; i < table.Columns.ColumnList.Count; i++)
            {
                if (((PimsTableColumn)table.Columns.ColumnList[i]).ColumnDataType != typeof(double))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Generation
        /// <summary>
        /// Builds the model's matrix in a new XLPManager: the objective rows, ROWS first, then the
        /// tables, then the tables PimsTableCollection.Generate leaves to the caller (TRANSFER,
        /// PINV, NONLIN, XBOUNDS and BOUNDS last, as bounds apply to columns that must exist) and
        /// the curve nonlinearities. nSolution is kept on the model.
        /// </summary>
        public static void GenerateModel(PimsModel model, string[] strModelGen, int nSolution, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            PimsSession session = PimsSession.Singleton;
            session.PimsMessages.Clear();
            model.m_nSolution = nSolution;

            model.DestroyXLP();
            XLPManager xlp = new XLPManager(model.ModelName);
            model.pXLP = xlp;
            foreach (PimsModel subModel in model.Tags.ModelTagList)
            {
                subModel.pXLP = xlp;
            }

            // MINOBJ collects every cost term as well as the objective rows.
            XLPEquation minObj = xlp.MakeAddReturnEquation("MINOBJ");
            minObj.Type = FreeRow;
            SetObjectiveRows(model, xlp);
            model.TempboundVars = new List<XLPVariable>();
            model.ComplementSets = new List<CompSet>();
            cancelToken.ThrowIfCancellationRequested();

            // Penalty structures change the tables, so they come before the tables generate.
            model.AddAutomaticPenalties();

            bool bGenerated = GenerateTable(model, "ROWS");
            if (!model.Tables.Generate())
            {
                bGenerated = false;
            }
            if (!GenerateScd(model, xlp))
            {
                bGenerated = false;
            }
            cancelToken.ThrowIfCancellationRequested();
            foreach (string tableName in new string[] { "TRANSFER", "PINV", "NONLIN", "XBOUNDS", "BOUNDS" })
            {
                if (!GenerateTable(model, tableName))
                {
                    bGenerated = false;
                }
            }
            model.HandleCurveNonlin(xlp);

            model.m_bErrorGenerate = !bGenerated;
            session.AdjustMessages(true);
        }

        /// <summary>
        /// Points model.ObjEqns at the objective rows of the matrix, making them when missing:
        /// ObjEqns[0] is the objective (OBJFN) and periodic models add one objective row per
        /// period at [period + 1]. Case stacking uses it to find the rows of the parent matrix.
        /// </summary>
        internal static void SetObjectiveRows(PimsModel model, XLPManager xlp)
        {
            List<string> names = new List<string>();
            names.Add("OBJFN");
            if (model.IsPeriodic)
            {
                foreach (PimsPeriod period in model.Tags.PeriodTagList)
                {
                    names.Add(model.nameConcat("OBJFN", period.PeriodName));
                }
            }
            model.ObjEqns = new List<XLPEquation>();
            foreach (string name in names)
            {
                XLPEquation objective = xlp.FindEquationObject(name);
                if (objective == null)
                {
                    objective = xlp.MakeAddReturnEquation(name);
                    objective.Type = FreeRow;
                }
                model.ObjEqns.Add(objective);
            }
        }

        /// <summary>
        /// Puts the crude-distillation (SCD) model that validation configured (GenScd) into the
        /// matrix, in the form model.iSCDModelOption asks for: the SCD model's own matrix appended
        /// (open form), or the closed-form input columns and output rows, with the external
        /// variables for the extended closed form. Nothing when the model has no SCD model;
        /// false when the SCD matrix cannot be appended.
        /// </summary>
        private static bool GenerateScd(PimsModel model, XLPManager xlp)
        {
            if (model.SCDModel == null)
            {
                return true;
            }
            switch (model.iSCDModelOption)
            {
                case PimsSCDModel.OPEN_FORM_MODEL:
                    return model.SCDModel.AugmentXLP(xlp, model.Name);
                case PimsSCDModel.CLOSED_FORM_EXT_MODEL:
                    model.AddSCDClosedFormEquations();
                    model.AddSCDClosedFormExtEquations();
                    return true;
                default:
                    model.AddSCDClosedFormEquations();
                    return true;
            }
        }

        private static bool GenerateTable(PimsModel model, string tableName)
        {
            PimsTable table = model.GetTable(tableName);
            if (table == null)
            {
                return true;
            }
            bool bGenerated = table.Generate();
            model.PeriodContext = null;
            return bGenerated;
        }
        #endregion
    }
}
