using System;
using System.Collections;
using System.Linq;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// PimsTablePERIODS PIMS Problem Table (Standard)
    /// </summary>
    public class PimsTablePERIODS : PimsTableStandard
    {
        #region Constructors

        /// <summary>
        /// Construct from table name and data array
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="Data"></param>
        public PimsTablePERIODS(PimsModel Model, System.Array Data)
            :
            base(Model, "PERIODS", Data)
        {
            // Period tags are built as soon as the table is loaded, so tables parsed later can
            // resolve periods.
            AddGlobalTags();
            ValidationReportGroupOrder = "20000";
        }

        /// <summary>
        /// Default (Parameterless) constructor
        /// </summary>
        protected PimsTablePERIODS()
        {
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Replicate a table
        /// </summary>
        /// <param name="replicaName"></param>
        /// <returns></returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            // The subclass instance has to be set before base.ReplicateTable runs, so the replica
            // keeps the PERIODS handling.
            m_Clone = new PimsTablePERIODS();

            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// PimsTablePERIODS specific parsing of row and column fields only
        /// </summary>
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();

            // Only in short tags need we copy the row name and
            // put it in the Field[] array
            if (Model.Settings.ExtendedTags == false)
            {
                foreach (PimsTableRow pRow in Rows)
                {
                    pRow.Field.Add(pRow.Name);
                }

                foreach (PimsTableColumn pCol in Columns)
                {
                    pCol.Field.Add(pCol.Name);
                }
            }

            // Connect the periods to the rows
            foreach (PimsTableRow pRow in Rows)
            {
                // Each row's first field is its period name. AddGlobalTags reads it back from
                // here.
                pRow.Period.Value = pRow.Field[0];
            }

            // Create and Name System Columns
            foreach (PimsTableColumn pCol in Columns)
            {
                if (systemColumnKeys.ContainsKey(pCol.Field[0]))
                {
                    // The system key and column type are set only for names found in
                    // systemColumnKeys. AddGlobalTags switches on ColumnTypeCode.
                    pCol.SystemKey.Value = pCol.Field.Value;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.Field[0]];
                }
            }
        }

        /// <summary>
        /// PimsTablePERIODS System Key Columns
        /// </summary>
        public override void LoadSystemKeys()
        {
            ArrayList coltypes = new ArrayList();

            // The codes index Model.Keys. The order matters because each code is also the value
            // stored for its key.
            coltypes.Add(20);	// LEN (needs to stay at the same place as in the ColTypes Table!!)

            // Add additional codes that have effect on what the column means ...
            coltypes.Add(31); // PVF
            coltypes.Add(24); // MIP
            coltypes.Add(34); // RE
            coltypes.Add(37); // TIME -- for flow uniformity
            // Keep these ordered!!!

            foreach (int i in coltypes)
            {
                // Dictionary.Add throws if two codes map to the same key name, or if this runs
                // twice on the same dictionary.
                systemColumnKeys.Add(Model.Keys[i], i);
            }
        }

        /// <summary>
        /// PimsTablePERIODS specific implementation of AddGlobalTags
        /// </summary>
        protected override void AddGlobalTags()
        {
            int order = 0;
            // This is the index of the last period, used to mark the final SXRestPeriods periods
            // as rest periods.
            int EndOrder = Rows.RowList.Count - 1;
            if (Rows.RowList.Count == 0)
            {
                return;
            }

            // First, get out if samemodeltype False (and therefore non-periodic)
            m_ParentModel.Tags.PeriodTagList.Clear();
            m_ParentModel.Tags.PeriodTagHash.Clear();

            if (!m_ParentModel.IsPeriodic)
            {
                // A model that is not periodic has exactly one period, named ".", whatever rows
                // the table holds.
                m_ParentModel.Tags.AddPeriod(".", null);
                return;
            }

            foreach (PimsTableRow row in Rows)
            {
                // Create a New Period Tag
                // allowing for space-padding creep
                PimsPeriod pPer = Model.Tags.AddPeriod(row.Period.Value, this);
                pPer.PeriodName = pPer.Name;
                pPer.Order = order;

                // For example, 6 rows and SXRestPeriods = 2 give EndOrder 5, so orders 4 and 5
                // become rest periods.
                if (order > EndOrder - Model.Settings.SXRestPeriods)
                {
                    pPer.RestPeriod = true;
                }
                foreach (PimsTableColumn col in Columns)
                {
                    switch (col.ColumnTypeCode)
                    {
                        case 20: // Length of time of period
                            pPer.Length = row[Model.Keys[col.ColumnTypeCode]];
                            break;

                        case 31: // PVF
                            // 1e+30 stands for a blank cell. A blank keeps the PVF or start date
                            // already held by the period.
                            if (row[Model.Keys[col.ColumnTypeCode]] != 1e+30)
                            {
                                pPer.PVFFactor = row[Model.Keys[col.ColumnTypeCode]];
                            }
                            break;

                        case 24: // MIP
                            // Any entry other than 1e+30, including 0, turns the MIP flag on.
                            pPer.MIPFlag = (row[Model.Keys[col.ColumnTypeCode]] == 1e+30) ? false : true;
                            break;

                        case 34: // RE
                            // The RE flag is on only for an exact value of 1.
                            pPer.RecurseFlag = (row[Model.Keys[col.ColumnTypeCode]] == 1);
                            break;

                        case 37: // TIME (for flow uniformity)
                            if (row[Model.Keys[col.ColumnTypeCode]] != 1e+30)
                            {
                                pPer.StartDate = row[Model.Keys[col.ColumnTypeCode]];
                            }
                            break;
                    }
                }
                order++;
            }
        }

        /// <summary>
        /// PimsTablePERIODS specific validation
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // Nothing here is checked unless the main model is periodic, not even the base checks.
            if (!m_ParentModel.MainModel.IsPeriodic)
            {
                return true;
            }
            bool validate = base.Validate();
            // First, if SameModelType False, then we don't need the table at all!
            if (!m_ParentModel.IsPeriodic)
            {
                return validate;
            }

            // There has to be some rows to go on ...
            if (Rows.RowList.Count == 0)
            {
                PimsMessage pM = new PimsMessage("IDS_E325", new string[] { TableName }, "", "");
                PimsSession.Singleton.PimsMessages.Add(pM);
                return false;
            }
            // More than 36 periods is rejected outright.
            if (Rows.RowList.Count > 36)
            {
                PimsMessage pM = new PimsMessage("IDS_E210", new string[] { TableName }, "", "");
                PimsSession.Singleton.PimsMessages.Add(pM);
                return false;
            }
            // A case model must match the main model in period count, names, lengths and PVF,
            // where a blank PVF counts as 1.
            if (Model != MainModel)
            {
                // Check same periods as in main case
                bool failed = false;
                if (Model.Tags.PeriodTagList.Count != MainModel.Tags.PeriodTagList.Count)
                {
                    failed = true;
                }
                else
                {
                    foreach (PimsTableRow pRow in Rows)
                    {
                        PimsPeriod pPer = MainModel.Tags.Periods(pRow.Name);
                        if (pPer == null)
                        {
                            failed = true;
                            break;
                        }
                        if (pPer.Length != pRow["LEN"])
                        {
                            failed = true;
                            break;
                        }
                        double pPVF = pRow["PVF"];
                        if (pPVF == PimsTable.EMPTYVAL)
                        {
                            pPVF = 1d;
                        }
                        if (pPer.PVFFactor != pPVF)
                        {
                            failed = true;
                            break;
                        }
                    }
                }
                if (failed)
                {
                    PimsMessage pM = new PimsMessage("IDS_E145_3", new string[] { TableName }, "", "", Model.Name);
                    PimsSession.Singleton.PimsMessages.Add(pM);
                    return false;
                }
            }
            if (!hasTextCol)
            {
                PimsMessage pM = new PimsMessage("IDS_E320", new string[] { TableName }, "", "");
                PimsSession.Singleton.PimsMessages.Add(pM);
                return false;
            }
            foreach (PimsTableRow pRow in Rows)
            {
                // Short tags limit each period name to a single character.
                if (!(MainModel.Settings.ExtendedTags) && (pRow.Name.Length != 1))
                {
                    PimsMessage pM = new PimsMessage("IDS_E225", new string[] { TableName }, pRow.Name, "", pRow.Name);
                    PimsSession.Singleton.PimsMessages.Add(pM);
                    validate = false;
                }

                // Check for zero length names
                if (pRow.Text.Length == 0)
                {
                    PimsMessage pM = new PimsMessage("IDS_W060", new string[] { TableName }, pRow.Name, "", pRow.Name);
                    PimsSession.Singleton.PimsMessages.Add(pM);
                    validate = false;
                }
            }

            // See if we are missing any system columns
            bool wError = true;
            PimsTableColumn pCol = Columns["LEN"];
            if (pCol == null)
            {
                // We really need this column, so add it
                PimsMessage pM = new PimsMessage("IDS_W126", new string[] { TableName }, "", "", "");
                PimsSession.Singleton.PimsMessages.Add(pM);
                validate = false;

                pCol = AddColumn("LEN");
                wError = false;
            }
            foreach (PimsTableRow pRow in Rows)
            {
                // A blank, zero or negative length is forced to 1.
                if (pRow[pCol] == PimsTable.EMPTYVAL || pRow[pCol] <= 0.0)
                {
                    pRow[pCol] = 1;
                    if (wError)
                    {
                        PimsMessage pM = new PimsMessage("IDS_W055", new string[] { TableName }, pRow.Name, "", pRow.Name);
                        PimsSession.Singleton.PimsMessages.Add(pM);
                        validate = false;
                    }
                }
            }

            // Add PresentValue, if not there yet. Without discount rate, these are 1.
            bool wTime = false;
            double totalTime = 0;
            // APDR is an annual percentage applied per day. For example, APDR = 10 gives discount
            // 1/(1 + 10/36500), about 0.999726.
            double discount = 1.0 / (1 + MainModel.Settings.APDR / 36500);
            PimsTableColumn pColPVF = AddColumn("PVF");
            foreach (PimsTableRow pRow in Rows)
            {
                if (pRow[pColPVF] == PimsTable.EMPTYVAL)
                {
                    // The PVF uses the time elapsed before the period starts. With lengths 30 and
                    // 31, the PVFs are discount^0 = 1 and then discount^30.
                    pRow[pColPVF] = Math.Pow(discount, totalTime);
                    if (discount != 1)
                    {
                        wTime = true;
                    }
                }
                // Time accumulates over every row, including rows whose PVF was given, so later
                // default PVFs still reflect the full elapsed time.
                totalTime += pRow[pCol];
            }
            if (wTime)
            {
                PimsMessage pM = new PimsMessage("IDS_W129", new string[] { TableName }, "", "", MainModel.Settings.APDR.ToString());
                PimsSession.Singleton.PimsMessages.Add(pM);
            }

            PimsTableThirdNorm pimsSEQ = (PimsTableThirdNorm)MainModel.GetTable("SEQUENCE");
            // When SEQUENCE has rows, the MIP column is rewritten. Every period except the last
            // SXRestPeriods becomes MIP, and the rest are cleared to 1e+30.
            if (pimsSEQ != null && pimsSEQ.Rows.RowList.Count > 0)
            {
                PimsTableColumn pCol2 = Columns["MIP"];
                int numRows = Rows.RowList.Count;
                int numRest = MainModel.Settings.SXRestPeriods;

                int count = 0;
                foreach (PimsTableRow pRow in Rows)
                {
                    count++;
                    // The flag on the period tag is kept matching the table value.
                    PimsPeriod pPer = MainModel.Tags.Periods(pRow.Name);
                    if (count <= numRows - numRest)
                    {
                        pRow[pCol2] = 1.0;
                        pPer.MIPFlag = true;
                    }
                    else
                    {
                        pRow[pCol2] = 1e+30;
                        pPer.MIPFlag = false;
                    }
                }
            }
            return validate;
        }

        /// <summary>
        /// Called from Validation View to see if the Table generates an item for the report
        /// </summary>
        public override bool IsToValidationReport
        {
            get
            {
                return true;
            }
        }
        #endregion
    }
}
