/*
 * Reads the BLNPROP table, turning each row tag into a material with an optional period and each
 * column tag into a quality. After the base parsing, periodic models gather the rows of one
 * material into a period-keyed dictionary on a single base row, and each column quality is
 * registered in the model's global tags. When the table is named BLNXXX it also fills a static
 * quality-to-material value cache, with fallback lookups in PGUESS and in the model's recursion
 * data. Without extended tags, load validation folds columns whose names exceed three characters
 * into three-character columns and posts warnings or errors.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

using Microsoft.Win32;

using Belnelia.SupplyChain.PIMS.PimsModelData;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;

using DotNetUtil;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableBLNPROP : PimsTableStandard
    {
        /// <summary>
        /// Static, so one cache is shared by every instance; it stays null until BuildBlnXXXMap
        /// runs on a table named BLNXXX, so calls from other tables leave it empty and a later call
        /// retries.
        /// </summary>
        private static Dictionary<string, Dictionary<string, double>> m_BlnXXMap = null;

        public PimsTableBLNPROP(PimsModel Model, Array Data)
            : base(Model, "BLNPROP", Data)
        {
            return;
        }

        /// <summary>
        /// Parameterless form used only by ReplicateTable to create the replica instance.
        /// </summary>
        protected PimsTableBLNPROP()
        {
            return;
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            // The replica of this subclass is stored in m_Clone before the base method runs and
            // returns the copy.
            m_Clone = new PimsTableBLNPROP();

            return base.ReplicateTable(replicaName);
        }

        public override void LoadSystemKeys()
        {
            ArrayList aList = new ArrayList();
            // Quality and Material are the system columns, looked up by position in the model's
            // key list and stored with that position.
            aList.Add((int)SystemColumnPosition.Quality);
            aList.Add((int)SystemColumnPosition.Material);

            foreach (int i in aList)
            {
                systemColumnKeys.Add(m_ParentModel.Keys[i], i);
            }

            return;
        }

        public override void ParseRowTag(PimsTableRow pRow)
        {

            base.ParseRowTag(pRow);

            // With extended tags the base parser has already split the name into fields: the first
            // is the material, and a second one, if present, is the period.
            if (MainModel.Settings.ExtendedTags)
            {
                pRow.Material.Add(pRow.Field[0]);
                if (pRow.Field.Count > 1)
                {
                    pRow.Period.Add(pRow.Field[1]);
                }
            }
            else
            {
                // Old school tags
                // quality initial|period(xxx)

                if (pRow.Name.Length > 3)
                {
                    // Example: "ABC01" gives fields "ABC" and "01", period "01" and material
                    // "ABC"; a name of three characters or fewer becomes a single field with no
                    // period.
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    pRow.Field.Add(pRow.Name.Substring(3));
                    pRow.Period.Add(pRow.Field[1]);
                }
                else
                {
                    pRow.Field.Add(pRow.Name);
                }
                pRow.Material.Add(pRow.Field[0]);
            }
            return;
        }

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);

            // A column tag is its whole name, used as both the only field and the quality.
            pCol.Field.Add(pCol.Name);

            pCol.Quality.Add(pCol.Field[0]);

            return;
        }

        public override void ParseRowColTags()
        {
            // Base parsing must come first, because both periodicity passes read the Material and
            // Period lists filled there.
            base.ParseRowColTags();
            ProcessPeriodicity();
            ProcessRowTagPeriodicity();
            return;
        }
        public void ProcessRowTagPeriodicity()
        {

            // Runs only when this model is PPIMS or the main model is XPIMS; other models get no
            // Periodicity dictionaries.
            if ((m_ParentModel.ModelType != PimsModelType.PPIMS)
            && (m_ParentModel.MainModel.ModelType != PimsModelType.XPIMS)
            )
            {
                return;
            }

            PimsTableRow tempRow;

            List<PimsTableRow> rowFromSameMaterial = new List<PimsTableRow>();
            List<string> distinctMatRow = new List<string>();
            // Find distinct materials
            foreach (PimsTableRow row in Rows)
            {
                // Distinct materials are collected in first-seen order with a list search, so the
                // cost grows with the square of the row count.
                if (!distinctMatRow.Contains((string)row.Material))
                {
                    distinctMatRow.Add((string)row.Material);
                }
            }
            foreach (string distMat in distinctMatRow)
            {
                rowFromSameMaterial.Clear();
                tempRow = null;
                // Identify all rows with the same material name and add them to the sorted list
                foreach (PimsTableRow row in Rows)
                {
                    if ((string)row.Material == distMat)
                    {
                        rowFromSameMaterial.Add(row);
                        if (row.Period.Count == 0)
                        {
                            // If several rows of this material have no period, the last of them
                            // becomes the base row.
                            tempRow = row;
                        }
                    }
                }

                // Every entry of distinctMatRow came from Rows, so at least one row always matches
                // here.
                if (rowFromSameMaterial.Count == 0)
                {
                    // This should not occur since we have to have at least one material available
                    Debug.Assert(false, "ProcessRowTagPeriodicity: Did not find any rows with matching rowname");
                    continue;
                }
                else if (rowFromSameMaterial.Count == 1)
                {
                    // A lone row without a period needs no dictionary; a lone row with a period
                    // falls through and gets a dictionary holding itself.
                    if (tempRow != null)
                    {
                        // All in order
                        continue;
                    }
                    // Have to create periodic dictionary for single unit
                }
                // Take First Entry as default
                if (tempRow == null)
                {
                    // Take First from the list of similar materials
                    tempRow = rowFromSameMaterial[0];
                }

                // Create Periodic Dictionary
                tempRow.Periodicity = new Dictionary<string, PimsTableRow>();
                // Example: rows "ABC", "ABC01" and "ABC02" make "ABC" the base row with
                // Periodicity {"01": ABC01, "02": ABC02}; with no period-less row the first row
                // holds the dictionary, itself included.
                foreach (PimsTableRow row in rowFromSameMaterial)
                {
                    if (row.Period.Count != 0)
                    {
                        // Dictionary.Add throws ArgumentException if two rows of the same material
                        // share a first period.
                        tempRow.Periodicity.Add(row.Period[0], row);
                    }
                }
            }
        }

        protected override void AddGlobalTags()
        {
            foreach (PimsTableColumn aCol in Columns)
            {
                foreach (string aStr in aCol.Quality)
                {
                    // Each quality of each column is registered in the model's tag collection with
                    // this table as its source.
                    m_ParentModel.Tags.AddQuality(aStr, this);
                }
            }

            return;
        }
        /// <summary>
        /// Builds the cache lazily on the first call and returns the cached map afterwards, even
        /// when later called on another table; only a table named BLNXXX fills it.
        /// </summary>
        public Dictionary<string, Dictionary<string, double>> BuildBlnXXXMap()
        {
            try
            {
                if (m_BlnXXMap == null)
                {
                    Dictionary<string, Dictionary<string, double>> aMap = null;
                    if (TableName == "BLNXXX")
                    {
                        foreach (PimsTableColumn col in Columns)
                        {
                            // The outer key is the column name, so the map is indexed quality
                            // first, then material.
                            string quality = col.Name;
                            Dictionary<string, double> materialMap = null;
                            foreach (PimsTableRow row in Rows)
                            {
                                // Values are copied as stored, so 1e30 entries enter the map too;
                                // GetBlnXXXValue treats them as missing.
                                double qValue = row[col];
                                string matName = row.Name;
                                if (materialMap == null)
                                {
                                    materialMap = new Dictionary<string, double>();
                                }
                                // Dictionary.Add throws if two rows share a name within this
                                // column.
                                materialMap.Add(matName, qValue);
                            }
                            // With no rows materialMap stays null and the column is left out, so a
                            // row-less table leaves the cache null.
                            if (materialMap != null)
                            {
                                if (aMap == null)
                                {
                                    aMap = new Dictionary<string, Dictionary<string, double>>();
                                }
                                aMap.Add(quality, materialMap);
                            }
                        }
                    }
                    m_BlnXXMap = aMap;
                }

                return m_BlnXXMap;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the cached value, or the recursed fallback (which can be 1e30); returns null for
        /// a null name or an empty cache, and throws on any table not named BLNXXX.
        /// </summary>
        public double? GetBlnXXXValue(string colName, string rowName)
        {
            if (TableName == "BLNXXX")
            {
                if ((colName != null) && (rowName != null))
                {
                    Dictionary<string, Dictionary<string, double>> aMap = BuildBlnXXXMap();
                    if (aMap != null)
                    {
                        Dictionary<string, double> matMap;
                        if (aMap.TryGetValue(colName, out matMap))
                        {
                            double value;
                            // A stored 1e30 counts as no entry and sends the lookup to the
                            // fallback.
                            if (matMap.TryGetValue(rowName, out value) && (value != 1e30))
                            {
                                return value;
                            }
                            else
                            {
                                return GetRecursedValue(colName, rowName);
                            }
                        }
                        else
                        {
                            return GetRecursedValue(colName, rowName);
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                throw new InvalidOperationException(PimsTableStrings.InvalidTableMethodOnlyOnBLNXXX);
            }
        }
        /// <summary>
        /// Lets outside code replace or clear the shared cache; setting it to null makes the next
        /// BuildBlnXXXMap call rebuild it.
        /// </summary>
        public static Dictionary<string, Dictionary<string, double>> BlnXXXMap
        {
            get { return m_BlnXXMap; }
            set { m_BlnXXMap = value; }
        }

        /// <summary>
        /// Tries sources in order: PGUESS for periodic models, then the recursion's first initial
        /// value, then a PCALC-derived value; returns 1e30 when none applies.
        /// </summary>
        private double GetRecursedValue(string qualityname, string materialname)
        {
            if ((qualityname != null) && (materialname != null))
            {
                PimsModel myModel = this.Model;

                // Get PGUESS Value first
                if (myModel.IsPeriodic)
                {
                    PimsTableRow pgRow = myModel.PGUESS.Rows[materialname];
                    PimsTableColumn pgCol = myModel.PGUESS.Columns[qualityname];
                    // A PGUESS entry is skipped when it is 1e30 or when its magnitude equals that
                    // of BooleanYN.Yes cast to double.
                    if ((pgRow != null) && (pgCol != null) && (pgRow[pgCol] != 1e30) && (Math.Abs(pgRow[pgCol]) != Math.Abs((double)BooleanYN.Yes)))
                    {
                        return pgRow[pgCol];
                    }
                }

                // Get Sub Table Value 
                PimsTagCollections theTags = myModel.Tags;
                string partialstring = myModel.nameConcat("Q", qualityname, materialname);
                // find in Tags
                if (theTags != null)
                {
                    // Initials are read from the recursion found for this quality and material; no
                    // recursion leaves 1e30.
                    PimsRecursion rec = myModel.GetRecursion(qualityname, materialname);
                    if (rec != null)
                    {
                        // Only a boxed double at index 0 is accepted; any other type falls through
                        // to the PCALC case.
                        if ((rec.Initials != null) && (rec.Initials.Count > 0) && (rec.Initials[0] is double))
                        {
                            return (double)rec.Initials[0];
                        }
                        else if ((rec.PCALCed == true) && (rec.PCALCingQuality != null) && (rec.PCALCingQuality.Initials != null) && (rec.PCALCingQuality.Initials.Count > 0))
                        {
                            // Linear mapping from the PCALC quality's first initial: with initial
                            // 2, PcalcA 0.5 and PcalcB 1 the result is 2.
                            return ((double)rec.PCALCingQuality.Initials[0] * rec.PcalcA + rec.PcalcB);
                        }
                    }
                }
            }
            return 1e30;
        }

        /// <summary>
        /// Always returns true; problems are reported only as messages. With extended tags it does
        /// nothing.
        /// </summary>
        public override bool ValidateDuringLoad(int nCase)
        {
            if (!MainModel.Settings.ExtendedTags)
            {
                // Load Case should not be invoked multiple times
                Dictionary<string, PimsTableColumn> longerThanThreeColumns = new Dictionary<string, PimsTableColumn>();
                foreach (PimsTableColumn column in Columns)
                {
                    if (column.Name.Length > 3)
                    {
                        string sub3Col = column.Name.Substring(0, 3);
                        // Every column longer than three characters is removed at the end, whether
                        // or not its values are moved.
                        column.MarkColForDelete = true;
                        // Check if the sub3 quality is defined
                        if ((Columns[sub3Col] == null) && (!longerThanThreeColumns.ContainsKey(sub3Col)))
                        {
                            // possible info since we can still proceed
                            // we need to error out during the load case and warn out during build
                            if (nCase > 0)
                            {
                                // A positive nCase picks the message variant that carries the case
                                // number; case 0 uses the base-model variant.
                                PimsMessage pimsMsg = new PimsMessage("IDS_W741_1", new string[] { "CASE" }, "", "", new string[] { column.Name, TableName, nCase.ToString() });
                                PimsSession.Singleton.PimsMessages.Add(pimsMsg);
                            }
                            else
                            {
                                PimsMessage pimsMsg = new PimsMessage("IDS_W741_2", new string[] { }, "", "", new string[] { column.Name, TableName });
                                PimsSession.Singleton.PimsMessages.Add(pimsMsg);
                            }
                            // Only the first long column for a prefix is queued, so it alone
                            // supplies the values for the new column.
                            longerThanThreeColumns.Add(sub3Col, column);
                        }
                        else
                        {
                            // error
                            if (nCase > 0)
                            {
                                // Reached when a three-character column already exists or the
                                // prefix is already queued; that column's values are dropped.
                                PimsMessage pimsMsg = new PimsMessage("IDS_E688_2", new string[] { "CASE" }, "", "", new string[] { column.Name, TableName, nCase.ToString() });
                                PimsSession.Singleton.PimsMessages.Add(pimsMsg);
                            }
                            else
                            {
                                PimsMessage pimsMsg = new PimsMessage("IDS_E688_3", new string[] { }, "", "", new string[] { column.Name, TableName });
                                PimsSession.Singleton.PimsMessages.Add(pimsMsg);
                            }
                        }
                    }
                }
                // Now process the columns identified as longer than 3 characters
                PimsTableColumn processedCol = null;
                // Example: "SULA" and "SULB" with no "SUL": SULA warns and is queued, SULB errors,
                // the new "SUL" receives SULA's values, and both long columns are deleted.
                foreach (string aStr in longerThanThreeColumns.Keys)
                {
                    PimsTableColumn newCol = AddColumn(aStr);
                    longerThanThreeColumns.TryGetValue(aStr, out processedCol);
                    foreach (PimsTableRow row in processedCol.SparseRowEntries)
                    {
                        // Check for null
                        if (row[processedCol] != 1e30)
                        {
                            // Only entries other than 1e30 are copied, so empty cells stay empty
                            // in the new column.
                            row[newCol] = row[processedCol];
                        }
                    }
                }
                // Deletion runs after copying, because the marked columns are still read in the
                // loop above.
                ClearDeletedColumns();
            }
            return true;
        }
        public override bool Validate()
        {
            // Validation outside a load case is the same check with case 0, which selects the
            // base-model messages.
            return ValidateDuringLoad(0);
        }

    }
}
