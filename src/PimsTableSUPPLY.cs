/*
 * Handles the SUPPLY table, whose rows each name a material and, optionally, a plant that is
 * either a submodel or a depot. Parsing splits row tags into material and plant and maps column
 * labels to system keys, with optional period suffixes. AddGlobalTags and Validate then register
 * purchased materials and check plants, bounds, purchase basis and primary against supplementary
 * prices, deleting rows that fail. Generate turns each surviving row into per-period purchase
 * variables with bounds, objective coefficients and balance-equation entries, converting between
 * bases where the global and plant tags differ. Modify maps case edits of MIN, FIX, MAX and COST
 * onto bound and coefficient edits. Validate and Generate set Model.PeriodContext while they walk
 * the periods and set it back to null after each row.
 */
#region UsingDirectives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
#endregion


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Table handler for SUPPLY. ParseColumnTag can resolve a label only against the keys that
    /// LoadSystemKeys has placed in systemColumnKeys, and Modify's IsModifiable check is given the
    /// same keys through Field[0].
    /// </summary>
    public class PimsTableSUPPLY : PimsTableStandard
    {
        #region Constructors

        /// <summary>
        /// Passes the fixed table name "SUPPLY" to the base constructor, so every instance built
        /// this way reads its rows and columns as that table.
        /// </summary>
        public PimsTableSUPPLY(PimsModel Model, Array Data)
            : base(Model, "SUPPLY", Data)
        {
        }

        ///<summary> Protected constructor to simplify copying for replication.  </summary>
		protected PimsTableSUPPLY() { }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Assigns m_Clone before the base call, so the object that the base replication fills is
        /// of this subclass and keeps these overrides. Swapping the two lines would leave the base
        /// working with whatever m_Clone held before.
        /// </summary>
        public override PimsTable ReplicateTable(String replicaName)
        {
            m_Clone = new PimsTableSUPPLY();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Fills two sets. systemColumnKeys maps each recognised column label to its key index.
        /// modifySet holds the four labels that case modifications may change: MIN, FIX, MAX and
        /// COST.
        /// </summary>
        public override void LoadSystemKeys()
        {
            // Indices into Model.Keys are gathered first, so that a single loop can register each
            // label against its index.
            System.Collections.ArrayList tmpArr = new System.Collections.ArrayList();

            tmpArr.Add(23);						// MIN
            tmpArr.Add(22);						// FIX
            tmpArr.Add(11);                     // MAX
            tmpArr.Add(7);						// COST
            tmpArr.Add(18);                     // IPRICE
            tmpArr.Add(43);                     // group column
            tmpArr.Add(46);                     // GMAX - time varying group constraint
            tmpArr.Add(3);                     // DEPOT - source of the supply row

            foreach (int key in tmpArr)
            {
                // The stored value is the numeric key index. ParseColumnTag casts it to int for
                // ColumnTypeCode, so the label text here has to match a column label exactly, or
                // as a prefix followed by a period name.
                systemColumnKeys.Add(Model.Keys[key],key);
            }

            // Only these four enter modifySet. IPRICE, the group column, GMAX and DEPOT are still
            // recognised during parsing, but they are left out of this set.
            modifySet.Add(m_ParentModel.Keys[23]);  // MIN
            modifySet.Add(m_ParentModel.Keys[22]);  // FIX
            modifySet.Add(m_ParentModel.Keys[11]);  // MAX
            modifySet.Add(m_ParentModel.Keys[7]);   // COST
        }

        #endregion Public Methods

        #region Parsing Methods

        /// <summary>
        /// Fills Material and, where there is one, Plant. With extended tags the base parse is
        /// expected to have filled Field. Otherwise the first three characters of the row name and
        /// the rest are appended to Field: a name "ABCXY" appends "ABC" and "XY", while a name of
        /// three characters or fewer appends only itself.
        /// </summary>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            base.ParseRowTag(pRow);
            if (!Model.Settings.ExtendedTags)
            {
                if (pRow.Name.Length > 3)
                {
                    pRow.Field.Add(pRow.Name.Substring(0, 3));
                    pRow.Field.Add(pRow.Name.Substring(3));
                }
                else
                {
                    pRow.Field.Add(pRow.Name);
                }
            }

            // Material is taken from Field[0] whichever branch ran above. A name that is at most
            // three characters long adds just one field, so the row ends up with no plant.
            pRow.Material.Value = pRow.Field[0];


            // Plant is set only when a second field exists. Validate later deletes any row whose
            // plant is unset or matches nothing.
            if (pRow.Field.Count > 1)
                pRow.Plant.Value = pRow.Field[1];
        }

        /// <summary>
        /// Resolves a column label to SystemKey, ColumnTypeCode and an optional Period. With
        /// extended tags only Field[0], which the base parse has already split off, is looked up,
        /// and Field[1] becomes the period. Otherwise the whole label is matched against the keys
        /// first exactly, then as a prefix. For example, if the MAX key's label is "MAX", a column
        /// "MAXP1" gets key "MAX" and period "P1".
        /// </summary>
        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            base.ParseColumnTag(pCol);

            if (Model.Settings.ExtendedTags)
            {
                // A Field[0] that is not a system key leaves ColumnTypeCode as the base left it.
                // This branch does not add the fallback field that the non-extended branch does.
                if (systemColumnKeys.ContainsKey(pCol.Field[0]))
                {
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                    if (pCol.Field.Count > 1)
                    {
                        pCol.Period.Value = pCol.Field[1];
                    }
                }
            }
            else
            {
                // Globalize the column key and time periods  
                if (systemColumnKeys.ContainsKey(pCol.Name))
                {
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Name;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                }
                else
                {
                    // Prefix matching takes the first key, in the enumeration order of
                    // systemColumnKeys, that begins the label. When two keys could both prefix the
                    // same label, that order decides the outcome.
                    String Dr = pCol.Name;
                    foreach (String str in systemColumnKeys.Keys)
                    {
                        // The comparison is case-sensitive (ignoreCase false) and uses the model's
                        // English culture, so the result does not depend on the machine's current
                        // culture.
                        if (Dr.StartsWith(str, false, m_ParentModel.englishCulture))
                        {
                            pCol.Field.Add(str);
                            pCol.SystemKey.Value = str;
                            pCol.ColumnTypeCode = (int)systemColumnKeys[str];
                            // The text after the key becomes the period. It is also written into
                            // the second field, which is the slot that the extended-tag branch
                            // reads the period from.
                            pCol.Period.Value = pCol.Name.Substring(str.Length);
                            pCol.Field[1] = pCol.Period.Value;
                            break;
                        }
                    }
                }

                // If unable to find valid key name, revert to the default storage of the label 
                if (pCol.ColumnTypeCode == -1)
                    pCol.Field.Add(pCol.Name);
            }
        }

        /// <summary>
        /// The base parse has to finish before ProcessPeriodicity runs, because that step works on
        /// the row and column tags the base has just produced.
        /// </summary>
        public override void ParseRowColTags()
        {
            base.ParseRowColTags();          // For periodicity

            ProcessPeriodicity();
        }

        #endregion

        #region Validate, Generate

        /// <summary>
        /// Registers each row's material as a purchased tag in the global model. When that succeeds
        /// and the row has a plant, the tag is also registered in the plant. The depot of that name
        /// is tried first and the submodel only when no depot matches, so a plant name used by both
        /// registers in the depot alone.
        /// </summary>
        protected override void AddGlobalTags()
        {
            foreach (PimsTableRow tmpRow in Rows)
            {
                // Material is enumerated as strings, and each value it yields is registered
                // separately.
                foreach (String tag in tmpRow.Material)
                {
                    // AddMaterial can return null. In that case nothing is registered for the
                    // plant either, because the plant step sits inside this null check.
                    PimsMaterial tmpTag = Model.Tags.AddMaterial(tag, this, Model.Settings.FIXBAL);
                    if (tmpTag != null)
                    {
                        tmpTag.TagType = MaterialType.Purchased;
                        if (tmpRow.Plant.Value != null)
                        {
                            PimsDepot tmpDepot = Model.Tags.Depots(tmpRow.Plant.Value);
                            if (tmpDepot != null)
                            {
                                // Depots are registered with the FIXBALG setting, not FIXBAL.
                                tmpTag = tmpDepot.Tags.AddMaterial(tag, this, Model.Settings.FIXBALG);
                                if (tmpTag != null)
                                    tmpTag.TagType = MaterialType.Purchased;
                            }
                            else
                            {
                                PimsModel tmpModel = Model.Tags.Models(tmpRow.Plant.Value);
                                if (tmpModel != null)
                                {
                                    // For a submodel, the FIXBAL flag passed on is true if either
                                    // the global model or that submodel has FIXBAL set.
                                    tmpTag = tmpModel.Tags.AddMaterial(tag, this, 
                                                Model.Settings.FIXBAL || tmpModel.Settings.FIXBAL);
                                    if (tmpTag != null)
                                        tmpTag.TagType = MaterialType.Purchased;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Clear disabled material effects
        public override void DisableMaterial(String disabledTag)
        {
            // GetGlobalDisabledTag splits the disabled tag into a material (nextTag) and a plant
            // (nextPlant). A plant of "." matches every row carrying that material and also forces
            // the global removal below.
            String nextTag = disabledTag;
            String nextPlant = "";
            Model.GetGlobalDisabledTag(disabledTag, out nextTag, out nextPlant);
            // removeMaterial becomes true when a matching row is recorded. validationFail stays
            // true once any other plant's row still uses the material, and from then on
            // removeMaterial cannot be set again.
            bool removeMaterial = false;
            bool validationFail = false;

            foreach (PimsTableRow tmpRow in Rows)
            {
                // Only rows whose Material contains the disabled material are considered. Rows
                // with other materials are left untouched.
                if (tmpRow.Material.Contains(nextTag))
                {
                    if (nextPlant == "." || tmpRow.Plant.Contains(nextPlant))
                    {
                        // A matching row is added to disabledRowCollection only while that
                        // collection has no entry under disabledTag. The first such add also
                        // allows global removal, unless a blocking row has already been seen.
                        if (disabledRowCollection[disabledTag] == null)
                        {
                            disabledRowCollection.Add(tmpRow);
                            if (!validationFail)
                                removeMaterial = true;
                        }

                        // The IDS_W023_2 warning is raised for every row whose plant matches,
                        // whether or not the row was added to the collection above.
                        PimsMessage tmpMsg = new PimsMessage("IDS_W023_2", new String[] { TableName }, tmpRow.Name, "", new String[] { disabledTag, tmpRow.Name, TableName });
                        PimsSession.Singleton.PimsMessages.Add(tmpMsg);
                    }
                    else
                    {
                        // This row carries the same material for another plant. Unless the row is
                        // already disabled under its own name, the material has to stay in the
                        // global lists, so removal is blocked.
                        if (disabledRowCollection[tmpRow.Name] == null)
                        {
                            removeMaterial = false;
                            validationFail = true;
                        }
                    }
                }
            }

            // Remove the material from the material rows
            if (nextPlant == "." || removeMaterial)
            {
                // Remove the material from the material rows
                Model.GSUPPLY.DisableMaterial(nextTag);
                // FilterDisabled runs after GSUPPLY's DisableMaterial, so that any filtering it
                // does takes in the rows that call has just disabled.
                Model.GSUPPLY.FilterDisabled();

                // Remove the tag from the global list of tags
                PimsMaterial rTag = Model.Tags.Materials(nextTag);
                // Only a tag typed as Purchased is removed and recorded in the disable list. A
                // global tag of any other type is left in place.
                if (rTag != null && rTag.TagType == MaterialType.Purchased)
                {
                    Model.Tags.RemoveMaterial(nextTag);
                    Model.Tags.AddDisableTag(nextTag);
                }
            }
        }

        /// <summary>
        /// Ensure that the tables has valid data, removing if necessary
        /// </summary>
        public override bool Validate()
        {
            // Starts from the base result. Each failed check clears bValidationSuccess, but no
            // check returns early, so messages for every row are collected before deleted rows are
            // cleared.
            bool bValidationSuccess = base.Validate();
            PimsMessage tmpMsg;
            // GSUPPLY supplies the primary (COST) price used in the primary against supplementary
            // price check further down.
            PimsTable GSUPPLY = Model.GetTable("GSUPPLY");
            bool warnedInvalidRows = false;

            foreach (PimsTableRow tmpRow in Rows)
            {
                PimsModel tmpModel = null;
                PimsDepot tmpDepot = null;
                // The plant is looked up as a submodel first, and only when none matches is it
                // looked up as a depot.
                if (tmpRow.Plant.Value != null)
                {
                    tmpModel = Model.Tags.Models(tmpRow.Plant.Value);
                    if (tmpModel == null)
                    {
                        tmpDepot = Model.Tags.Depots(tmpRow.Plant.Value);
                    }
                }

                // A row whose plant names neither a submodel nor a depot, including a row with no
                // plant at all, gets IDS_E125 and is marked for deletion. The checks below still
                // run for it.
                if (tmpModel == null && tmpDepot == null)
                {
                    bValidationSuccess = false;
                    tmpMsg = new PimsMessage("IDS_E125", new String[] { TableName }, tmpRow.Name, "", new String[] { tmpRow.Material.Value, tmpRow.Plant.Value });
                    PimsSession.Singleton.PimsMessages.Add(tmpMsg);
                    tmpRow.MarkRowForDelete = true;
                }
                
                // The material tag is looked up where the row delivers. In a submodel it is found
                // under the local name from GetLocalTag, in a depot under the raw material, and if
                // neither exists, in the global model.
                PimsMaterial matag = null;
                if (tmpModel != null)
                {
                    matag = tmpModel.Tags.Materials(Model.GetLocalTag(tmpRow.Material, tmpModel));
                }
                else if (tmpDepot != null)
                {
                    matag = tmpDepot.Tags.Materials(tmpRow.Material.Value);
                }
                else
                {
                    matag = Model.Tags.Materials(tmpRow.Material.Value);
                }

                // The row name may instead name a global group. The submodel's group named after
                // the material is tried only when neither the global group nor a material tag was
                // found.
                PimsGroup gtag = Model.Tags.Groups(tmpRow.Name);
                if (gtag == null && matag == null)
                {
                    if (tmpModel != null)
                        gtag = tmpModel.Tags.Groups(tmpRow.Material.Value);
                }

                // A row that matches neither a material nor a group gets IDS_W750 and is deleted.
                // A row already marked for deletion is skipped here, so it does not receive a
                // second message.
                if (matag == null && gtag == null && !tmpRow.MarkRowForDelete)
                {
                    bValidationSuccess = false;
                    tmpMsg = new PimsMessage("IDS_W750", new String[] { TableName }, tmpRow.Name, "", new String[] { tmpRow.Name, TableName, tmpRow.Material.Value, tmpRow.Plant.Value });
                    PimsSession.Singleton.PimsMessages.Add(tmpMsg);
                    tmpRow.MarkRowForDelete = true;
                }

                if (matag != null)
                {
                    // Mark the blend tags for mixed weight-volume basis
                    int iBuy;
                    // iBuy is 1 when the model is on volume basis and the WGT cell equals
                    // EMPTYVAL, or when the model is on weight basis and the VOL cell differs from
                    // EMPTYVAL; otherwise it is 0. For example, a weight-basis model with a VOL
                    // entry gives 1.
                    if ((Model.Settings.VolumeBasis && tmpRow["WGT"] == EMPTYVAL) ||
                        (!Model.Settings.VolumeBasis && tmpRow["VOL"] != EMPTYVAL))
                    {
                        iBuy = 1;
                    }
                    else
                    {
                        iBuy = 0;
                    }

                    // While the tag's IBuy is negative, the first row to reach it sets it. A later
                    // row for the same tag that yields the other value raises IDS_E730, which
                    // names both this table and GSUPPLY.
                    if (matag.IBuy < 0)
                        matag.IBuy = iBuy;
                    else if (matag.IBuy != iBuy)
                    {
                        bValidationSuccess = false;
                        tmpMsg = new PimsMessage("IDS_E730", new String[] { TableName, "GSUPPLY" }, tmpRow.Name, "", new String[] { tmpRow.Material, TableName, "GSUPPLY" });
                        PimsSession.Singleton.PimsMessages.Add(tmpMsg);
                    }
                }

                // The remaining checks run only while no error has been recorded. Once any row
                // fails, every later row skips the BUY, bound and price checks.
                if (bValidationSuccess)
                {
                    if (matag != null && tmpModel != null)
                    {
                        // Applies only to submodel rows that found a material tag. With no BUY
                        // table in the submodel, nothing is reported.
                        PimsTable BUY = tmpModel.BUY;

                        // Add a message on supply material not being called by the submodel
                        if (BUY != null && BUY.Rows[tmpRow.Material.Value] == null &&
                                BUY.Rows[Model.GetLocalTag(tmpRow.Material, tmpModel)] == null)
                        {
                            // IDS_W165_2 is raised when the submodel's BUY table lists the
                            // material under neither its plain name nor its local name.
                            tmpMsg = new PimsMessage("IDS_W165_2", new String[] { TableName }, tmpRow.Name, "", new String[] { tmpRow.Material.Value, tmpRow.Plant.Value });
                            PimsSession.Singleton.PimsMessages.Add(tmpMsg);
                        }
                    }

                    // Look for negative supply situations
                    foreach (PimsPeriod tmpPeriod in Model.Tags.PeriodTagList)
                    {
                        // Each period in turn is made current through Model.PeriodContext, so the
                        // row's MIN, MAX and FIX reads below are taken in that period's context.
                        Model.PeriodContext = tmpPeriod;
                        double MIN = tmpRow.MIN;
                        // A MIN equal to EMPTYVAL counts as 0 in this comparison only. With MIN 12
                        // and MAX 10 the row fails in that period, gets IDS_E152 or, for periodic
                        // models, IDS_E152_1 with the period name, and is marked for deletion.
                        if (MIN == EMPTYVAL)
                            MIN = 0;
                        if (MIN > tmpRow.MAX)
                        {
                            // Raise error warning
                            bValidationSuccess = false;
                            if (Model.IsPeriodic)
                                tmpMsg = new PimsMessage("IDS_E152_1", new String[] { TableName }, tmpRow.Name, "", new String[] { tmpRow.Name, tmpPeriod.PeriodName, TableName });
                            else
                                tmpMsg = new PimsMessage("IDS_E152", new String[] { TableName }, tmpRow.Name, "", new String[] { tmpRow.Name, TableName });
                            PimsSession.Singleton.PimsMessages.Add(tmpMsg);
                            tmpRow.MarkRowForDelete = true;
                        }

                        // A FIX outside its non-empty MIN and MAX is reported as IDS_W363 or
                        // IDS_W363_1 and clears the result, but the row is not deleted. For
                        // example, MIN 5 with FIX 3 fails, while an empty MIN is not tested.
                        if (tmpRow.FIX != EMPTYVAL)
                        {
                            if ((tmpRow.MAX != EMPTYVAL && tmpRow.MAX < tmpRow.FIX) || (tmpRow.MIN != EMPTYVAL && tmpRow.MIN > tmpRow.FIX))
                            {
                                bValidationSuccess = false;
                                if (Model.IsPeriodic)
                                    tmpMsg = new PimsMessage("IDS_W363_1", new String[] { TableName }, tmpRow.Name, "", new String[] { tmpRow.Name, tmpPeriod.PeriodName, TableName });
                                else
                                    tmpMsg = new PimsMessage("IDS_W363", new String[] { TableName }, tmpRow.Name, "", new String[] { tmpRow.Name, TableName });
                                PimsSession.Singleton.PimsMessages.Add(tmpMsg);
                            }
                        }

                        // Primary vs supplementary checks
                        String pri = Model.Keys[7];
                        // pri is the label of key 7 and supp the label of key 18, which are COST
                        // and IPRICE in LoadSystemKeys' list.
                        String supp = Model.Keys[18];
                        // Only rows with a supplementary price are checked. The primary price is
                        // the GSUPPLY COST for this material, if any, plus this row's own COST.
                        if (tmpRow[supp] != EMPTYVAL)
                        {
                            double priValue = 0;
                            PimsTableRow priRow = GSUPPLY.Rows[tmpRow.Material];
                            if (priRow != null && priRow[pri] != EMPTYVAL)
                                priValue = priRow[pri];

                            // The second lookup uses the global tag name and happens only for
                            // submodel rows. A depot row that has no GSUPPLY row keeps just its
                            // own COST as the primary price.
                            if (priRow == null)       // On a submodel, update to get the global table name
                            {
                                if (tmpModel != null)
                                    priRow = GSUPPLY.Rows[Model.GetGlobalTag(tmpRow.Material, tmpModel)];

                                if (priRow != null && priRow[pri] != EMPTYVAL)
                                    priValue = priRow[pri];
                            }

                            if (tmpRow[pri] != EMPTYVAL)
                                priValue += tmpRow[pri];

                            // Example: a GSUPPLY COST of 4 plus a row COST of 1 gives priValue 5,
                            // and an IPRICE of 6 then raises IDS_W758. That is only a warning, so
                            // the result flag is left as it was.
                            if (priValue < tmpRow[supp])
                            {
                                // G4 formats both prices to at most four significant digits for
                                // the message text.
                                String priString = priValue.ToString("G4");
                                String suppString = tmpRow[supp].ToString("G4");
                                tmpMsg = new PimsMessage("IDS_W758", new String[] { TableName }, tmpRow.Name, supp, new String[] { "less", supp, pri, suppString, priString, tmpRow.Name, TableName });
                                PimsSession.Singleton.PimsMessages.Add(tmpMsg);
                            }
                        }
                    }
                    // Reset the Period context after possibly iterating over days in a PERIODICITY > 0 MODE 2 case, above
                    m_ParentModel.PeriodContext = null;
                }
            }
            // With an SPG column present, each row's global material gets VTW set to SPG times
            // GVTW for gas tags, or SPG times XVTW otherwise. For example, SPG 0.8 with XVTW 1.5
            // gives 1.2. Cells equal to 1e30 are skipped, and rows marked for deletion still take
            // part because ClearDeletedRows has not yet run.
            PimsTableColumn tmpCol = Columns["SPG"];
            if (tmpCol != null)
            {
                foreach (PimsTableRow tmpRow in Rows)
                {
                    PimsMaterial tmpTag = Model.Tags.Materials(tmpRow.Material.Value);
                    if (tmpTag != null && tmpRow[tmpCol] != 1e30)
                    {
                        if (tmpTag.IsGas)
                            tmpTag.VTW = Model.Settings.GVTW * tmpRow[tmpCol];
                        else
                            tmpTag.VTW = Model.Settings.XVTW * tmpRow[tmpCol];
                    }
                }
            }

            // Rows marked during the checks above are removed only here, after every check and the
            // SPG pass have seen them.
            ClearDeletedRows();
            // Run after row deletion
            if (warnedInvalidRows)
                GSUPPLY.Validate();

            return bValidationSuccess;
        }

        /// <summary>
        /// Create supporting XLP constructs based on the data in this table, assuming that data is valid
        /// </summary>
        public override bool Generate()
        {
            // The result comes from the base Generate and is returned unchanged, since nothing
            // below assigns it again.
            bool bValidationSuccess = base.Generate();
            String nameRow;
            // GSUPPLY is used only further down, to decide which plant-less groups receive the
            // supplementary variable.
            PimsTable GSUPPLY = Model.GetTable("GSUPPLY");

            foreach (PimsTableRow tmpRow in Rows)
            {
                // offset restarts at 0 for each row. It picks the per-period objective and balance
                // equation and advances at the end of the period body, so periods left through
                // continue do not advance it.
                int offset = 0;
                PimsModel subModel = null;
                PimsDepot subDepot = null;
                PimsMaterial subTag = null;
                XLPVariable tmpVar;
                XLPVariable tmpVar1 = null;
                XLPVariable PrirsdVar = null;
                XLPEquation eqn;

                String materialBase = "";

                // Plant resolution matches Validate: submodel first, then depot. Rows that resolve
                // to neither produce no variables.
                if (tmpRow.Plant.Value != null)
                {
                    subModel = Model.Tags.Models(tmpRow.Plant.Value);
                    if (subModel == null)
                    {
                        subDepot = Model.Tags.Depots(tmpRow.Plant.Value);
                    }
                }

                if (subModel != null || subDepot != null)
                {
                    // Depot tags are looked up by the raw material and submodel tags by the local
                    // name from GetLocalTag. A null subTag sends the row down the group branch
                    // below.
                    if (subModel == null)
                    {
                        subTag = subDepot.Tags.Materials(tmpRow.Material);
                    }
                    else
                    {
                        subTag = subModel.Tags.Materials(Model.GetLocalTag(tmpRow.Material, subModel));
                    }

                    // vtwConv is the submodel's XVTW, or its GVTW when the plant tag is gas. Depot
                    // rows keep 1, which makes the gvtw/vtwConv scaling below a plain gvtw.
                    double vtwConv = 1;
                    if (subModel != null)
                    {
                        vtwConv = subModel.Settings.XVTW;
                        if (subTag != null && subTag.IsGas)
                            vtwConv = subModel.Settings.GVTW;
                    }

                    // Process the main tag for global volume requirement 
                    PimsMaterial mTag = Model.Tags.Materials(tmpRow.Material);
                    // materialBase stays empty for depot rows. For submodel rows it holds the
                    // global name, which serves as the fallback global balance when mTag is not
                    // referenced by GSUPPLY.
                    if (subModel != null)
                        materialBase = Model.GetGlobalTag(tmpRow.Material, subModel);

                    // gvtw is the global factor for the global tag. Comparing it with the plant
                    // tag's VTW below decides whether the extra gvtw/vtwConv scaling applies.
                    double gvtw = Model.Settings.XVTW;
                    if (mTag != null && mTag.IsGas)
                        gvtw = Model.Settings.GVTW;

                    // Pass through all the periods in the submodel
                    foreach (PimsPeriod tmpPeriod in Model.Tags.PeriodTagList)
                    {
                        // Each period becomes the model's current period while its variables and
                        // coefficients are built.
                        Model.PeriodContext = tmpPeriod;

                        // Check for group name in the material column.  If this is 
                        // present, enforce the group constraint
                        if (subTag == null || Model.Tags.Groups(tmpRow.Name) != null)
                        {
                            // Group branch: it is taken when the plant has no material tag or the
                            // row name is a global group. A row that meets that condition but has
                            // no group simply skips the period.
                            PimsGroup gTag = Model.Tags.Groups(tmpRow.Name);
                            if (gTag == null)
                                continue;

                            // subTag is cleared, so once a period has gone through the group
                            // branch, every later period of this row takes it too.
                            subTag = null;
                            nameRow = Model.nameConcat(new String[] { gTag.Name, tmpPeriod.PeriodName });
                            // Handle when the group is at the global level rather than refined at the model level
                            if (Model.Tags.Groups(gTag.Name) != null)
                            {
                                // The group purchase variable is named from the LP_PURG prefix,
                                // the group name and the period, and is fetched by that name.
                                tmpVar = Model.pXLP.GetXLPVariable(Model.nameConcat(new String[] { Model.KeyTable.LPColumnPrefixTable[(int)LPColumnPrefixTableType.LP_PURG], nameRow }));

                                // MIN and MAX set the two bounds independently. A FIX then
                                // overrides both and sets the starting value too, so MIN 2, MAX 9
                                // and FIX 5 end with bounds of 5 to 5.
                                if (tmpRow.MIN != EMPTYVAL)
                                    tmpVar.LowerBnd = tmpRow.MIN;
                                if (tmpRow.MAX != EMPTYVAL)
                                    tmpVar.UpperBnd = tmpRow.MAX;

                                if (tmpRow.FIX != EMPTYVAL)
                                {
                                    tmpVar.LowerBnd = tmpRow.FIX;
                                    tmpVar.UpperBnd = tmpRow.FIX;
                                    tmpVar.Value = tmpRow.FIX;
                                }

                                // Neetd to rename the balance equation, based on the Supply row's name
                                if (subModel != null)
                                    eqn = gTag.GetBalanceEqn(subModel, offset);
                                else
                                    eqn = gTag.GetBalanceEqn(Model, subDepot, offset);

                                // When the balance equation's name contains ".", each "." is
                                // replaced by the plant name, and the equation with the resulting
                                // name is obtained through MakeAddReturnEquation.
                                if (eqn.Name.Contains(".") && tmpRow.Plant.Value != null)
                                {
                                    eqn = Model.pXLP.MakeAddReturnEquation(eqn.Name.Replace(".", tmpRow.Plant.Value));
                                }

                                // The group purchase enters its balance equation with +1. Each
                                // qualifying member's RV variable below enters the same equation
                                // with bvNLterm.
                                Model.NewXLPLinearNonZero(eqn, tmpVar, 1);

                                // Here iBuy is 1 for a volume-basis model, or whenever the row has
                                // a VOL entry. It is compared with each member tag's IBuy.
                                int iBuy = 0;
                                if (Model.Settings.VolumeBasis || (tmpRow["VOL"] != EMPTYVAL))
                                    iBuy = 1;

                                // Check for volume weight factor requirements in the group
                                for (int jColumn = 0; jColumn < gTag.MemberList.Count; jColumn++)
                                {
                                    String strColMat = gTag.MemberList[jColumn].ToString();

                                    // A member is used when the row has no plant, or when this
                                    // table also has a row named by joining the member and the
                                    // plant.
                                    if (tmpRow.Plant.Value == null ||
                                        // If the material is enabled in the target submodel
                                        Rows[m_ParentModel.nameConcat(new String[] { strColMat, tmpRow.Plant.Value })] != null)
                                    {
                                        // Adjust the non-linear term by the IBUY difference between the global/local Tags
                                        double bvNLterm = -1.0;
                                        // Members start at -1. In a submodel, when the member's
                                        // IBuy differs from iBuy and its VTW is not 1e30, the term
                                        // becomes -1/VTW if iBuy is the larger, or -VTW otherwise.
                                        // For example, VTW 0.8 with iBuy 1 and member IBuy 0 gives
                                        // -1.25.
                                        if (subModel != null)
                                        {
                                            PimsMaterial subMoTag = subModel.Tags.Materials(strColMat);
                                            // Check the current material is part of a blend, else skip
                                            if (subMoTag == null || !subMoTag.TableReferenceList.Contains("BUY"))
                                                continue;

                                            if (iBuy != subMoTag.IBuy && subMoTag.VTW != 1e30)
                                            {
                                                if (iBuy > subMoTag.IBuy)
                                                    bvNLterm = -1 / subMoTag.VTW;
                                                else if (subMoTag.IBuy > iBuy)
                                                    bvNLterm = -1 * subMoTag.VTW;
                                            }
                                        }
                                        else
                                        {
                                            // For a depot, the member only has to exist among the
                                            // depot's tags, and its coefficient stays -1.
                                            if (subDepot == null)
                                                continue;
                                            // Else it is a terminal, so send it
                                            PimsMaterial subMoTag = subDepot.Tags.Materials(strColMat);
                                            if (subMoTag == null)
                                                continue;
                                        }
                                        // The member's RV variable is named from the RV key, the
                                        // member, the period and the plant, and is obtained
                                        // through MakeAddReturnVariable.
                                        tmpVar1 = Model.pXLP.MakeAddReturnVariable(Model.nameConcat(new String[] {
                                                Model.Keys[(int)PimsColumnType.RV], strColMat,
                                                tmpPeriod.PeriodName, tmpRow.Plant.Value }));

                                        Model.NewXLPLinearNonZero(eqn, tmpVar1, bvNLterm);
                                    }
                                }
                            }
                        }
                        else   // Handle as a material
                        {
                            // Material branch. A plant tag whose IVol is -99 contributes nothing
                            // in this period.
                            if (subTag.IVol == -99)
                                continue;

                            // Variations made to allow for time varying entries
                            nameRow = Model.nameConcat(new String[] { tmpRow.Material, tmpPeriod.PeriodName, tmpRow.Plant.Value });

                            // The RV variable is named from the material, the period and the
                            // plant. The same nameRow later names the SUPP variable.
                            tmpVar = Model.pXLP.GetXLPVariable(Model.nameConcat(new String[] {
                                    Model.Keys[(int)PimsColumnType.RV], nameRow }));

                            // Add the limits
                            if (tmpRow.MIN != EMPTYVAL)
                                tmpVar.LowerBnd = tmpRow.MIN;

                            if (tmpRow.MAX != EMPTYVAL)
                                tmpVar.UpperBnd = tmpRow.MAX;

                            // FIX overrides whichever bounds MIN and MAX set, and also sets the
                            // variable's value.
                            if (tmpRow.FIX != EMPTYVAL)
                            {
                                tmpVar.LowerBnd = tmpRow.FIX;
                                tmpVar.UpperBnd = tmpRow.FIX;
                                tmpVar.Value = tmpRow.FIX;
                            }

                            // Connect the value
                            if (tmpRow[Model.Keys[(int)PimsColumnType.COST]] != EMPTYVAL)
                            {
                                // Cost enters negated. A non-periodic model uses ObjEqns[offset],
                                // and also MINOBJ unless the row's GROUP cell is 99. A periodic
                                // model uses ObjEqns[offset + 1]. For example, COST 12 gives a
                                // coefficient of -12.
                                if (!Model.IsPeriodic)
                                {
                                    Model.NewXLPLinearNonZero(MainModel.ObjEqns[offset], tmpVar, -tmpRow[Model.Keys[(int)PimsColumnType.COST]]);
                                    eqn = Model.pXLP.FindEquationObject("MINOBJ");
                                    if (tmpRow["GROUP"] != 99)
                                        Model.NewXLPLinearNonZero(eqn, tmpVar, -tmpRow[Model.Keys[(int)PimsColumnType.COST]]);
                                }
                                else
                                    Model.NewXLPLinearNonZero(MainModel.ObjEqns[offset + 1], tmpVar, -tmpRow[Model.Keys[(int)PimsColumnType.COST]]);
                            }

                            // Depot row: the purchase enters the plant tag's balance in Model with
                            // -1. A global tag whose IBuy is still -99 takes the plant tag's IBuy.
                            if (subModel == null)
                            {
                                Model.NewXLPLinearNonZero(subTag.GetBalanceEqn(Model, offset), tmpVar, -1);

                                // Reset the tag to true, in case a volume basis is given from the global model
                                if (mTag != null && mTag.IBuy == -99)
                                    mTag.IBuy = subTag.IBuy;
                            }
                            else
                            {
                                // Submodel row: the coefficient defaults to -1. A border stream
                                // whose bases disagree changes it, or replaces it with a different
                                // term.
                                bool bProceed = true;

                                // Default is to subtract the volume
                                double conversion = -1;
                                if (mTag != null)
                                {
                                    // Pull the IBUY flag from the global tag
                                    if (mTag.IBuy == -99)
                                        mTag.IBuy = subTag.IBuy;

                                    // Process a border stream with different IBUY settings at global and local
                                    // levels.
                                    String tmpName = subTag.GetBalanceEqn(subModel, offset).Name;

                                    // The first letter of the plant balance equation's name gives
                                    // the submodel side's basis: "W" gives 0, "V" gives 1, and any
                                    // other name uses the plant tag's IVol.
                                    int submoibuy = 1;
                                    if (tmpName.StartsWith("W"))         // Global Row
                                        submoibuy = 0;
                                    else if (tmpName.StartsWith("V"))    // Global Row
                                        submoibuy = 1;
                                    else                                // Local Row, fetch its volume basis
                                        submoibuy = subTag.IVol;

                                    // When that basis differs from the plant tag's IBuy, automated
                                    // mixed weight-volume handling rescales the term. Without that
                                    // setting, IDS_E733 is issued and the -1 default is kept.
                                    if (submoibuy != subTag.IBuy)
                                    {
                                        // Handle the situation in the local model
                                        if (Model.Settings.AutomateMixedWeightVolOn)
                                        {
                                            // An SPG recursion for the plant tag supplies a
                                            // variable for a bilinear conversion. A BLNXXX row for
                                            // the tag and period, or failing that for the tag
                                            // alone, can supply a fixed SPG instead.
                                            PimsRecursion tmpR = subModel.GetRecursion("SPG", subTag.Name);
                                            if (tmpR != null)
                                                PrirsdVar = tmpR.GetXlpVar(subModel, offset);

                                            PimsTable blXX = subModel.GetTable("BLNXXX");
                                            PimsTableRow blXXRow = null;
                                            if (blXX != null)
                                            {
                                                blXXRow = blXX.Rows[m_ParentModel.nameConcat(new String[] { subTag.Name, tmpPeriod.PeriodName })];
                                                if (blXXRow == null)
                                                    blXXRow = blXX.Rows[subTag.Name];
                                            }

                                            // Plant IBuy above the equation basis: without a
                                            // recursion the term is -VTW, multiplied by
                                            // gvtw/vtwConv when VTW equals gvtw. For example, VTW
                                            // = gvtw = 0.8 with vtwConv 0.75 gives -0.8 × 1.0667 ≈
                                            // -0.853.
                                            if (subTag.IBuy > submoibuy)
                                            {
                                                if (tmpR == null)
                                                {
                                                    // First determine if the conversion factor deviated from the submodel standard
                                                    if (subTag.VTW == gvtw)
                                                    {
                                                        conversion = -subTag.VTW;
                                                        if (subModel != null)
                                                            conversion *= gvtw / vtwConv;
                                                    }
                                                    else
                                                        conversion = -subTag.VTW;
                                                }
                                                else
                                                {
                                                    // With a recursion, the later linear term is
                                                    // suppressed. A BLNXXX SPG that is neither 1e30 nor
                                                    // 0 gives the linear coefficient SPG × -gvtw;
                                                    // otherwise a bilinear term with the recursion
                                                    // variable and factor -gvtw is added.
                                                    bProceed = false;
                                                    conversion = -gvtw;
                                                    if (blXXRow != null && blXXRow["SPG"] != 1e30 && blXXRow["SPG"] != 0)
                                                    {
                                                        double mulConv = blXXRow["SPG"];

                                                        // Multiply the spec by the SPG of the BLNXXX row
                                                        Model.NewXLPLinearNonZero(subTag.GetBalanceEqn(subModel, offset), tmpVar, mulConv * conversion);
                                                    }
                                                    else
                                                    {
                                                        // Create a bilinear term between the two equations
                                                        Model.AddBilinearTerm(subTag.GetBalanceEqn(subModel, offset), tmpVar, PrirsdVar, conversion);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The opposite direction uses reciprocals: -1/VTW,
                                                // divided by gvtw/vtwConv when VTW equals gvtw. For
                                                // example, VTW = gvtw = 0.8 with vtwConv 0.75 gives
                                                // -1.25 / 1.0667 ≈ -1.172.
                                                if (tmpR == null)
                                                {
                                                    // First determine if the conversion factor deviated from the submodel standard
                                                    if (subTag.VTW == gvtw)
                                                    {
                                                        conversion = -1 / subTag.VTW;
                                                        if (subModel != null)
                                                            conversion /= gvtw / vtwConv;
                                                    }
                                                    else
                                                        conversion = -1 / subTag.VTW;
                                                }
                                                else
                                                {
                                                    // With a recursion, the fixed form multiplies
                                                    // -1/gvtw by 1/SPG. The bilinear form uses the
                                                    // variable of the inverse recursion rather than the
                                                    // recursion itself.
                                                    bProceed = false;
                                                    conversion = -1 / gvtw;

                                                    if (blXXRow != null && blXXRow["SPG"] != 1e30 && blXXRow["SPG"] != 0)
                                                    {
                                                        double divConv = 1.0 / blXXRow["SPG"];
                                                        Model.NewXLPLinearNonZero(subTag.GetBalanceEqn(subModel, offset), tmpVar, divConv * conversion);
                                                    }
                                                    else
                                                    {
                                                        PimsRecursion rINV = tmpR.GetRecInverse(subModel);
                                                        XLPVariable prirsdInvVar = rINV.GetXlpVar(subModel, offset);

                                                        // Create a bilinear term between the two equations
                                                        Model.AddBilinearTerm(subTag.GetBalanceEqn(subModel, offset), tmpVar, prirsdInvVar, conversion);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // No automated conversion was indicated, correct the spec with a warning
                                            PimsMessage tmpMsg = new PimsMessage("IDS_E733", new String[] { TableName }, tmpRow.Name, "", new String[] { tmpRow.Material, subModel.Name });
                                            PimsSession.Singleton.PimsMessages.Add(tmpMsg);
                                        }
                                    }
                                }

                                // bProceed is cleared only on a recursion path, because that path
                                // has already written its own term for this equation and variable.
                                if (bProceed)
                                    Model.NewXLPLinearNonZero(subTag.GetBalanceEqn(subModel, offset), tmpVar, conversion);
                            }

                            // To serve the blend over report, put volume basis on the global material tag
                            if (mTag != null)
                            {
                                // When the global tag is referenced by GSUPPLY, the purchase also
                                // draws from the global balance. Otherwise, for submodel rows
                                // only, it draws from the global tag derived from materialBase,
                                // with -1.
                                if (mTag.TableReferenceList.Contains("GSUPPLY"))
                                {
                                    double conversion = -1;
                                    // A depot row has no submodel, so it has no SPG recursion and
                                    // uses the VTW-based factor.
                                    if (mTag.IBuy > subTag.IBuy)
                                    {
                                        PimsRecursion r = subModel != null ? subModel.GetRecursion("SPG", subTag.Name) : null;
                                        if (r == null)
                                        {
                                            // First determine if the conversion factor deviated from the submodel standard
                                            if (subTag.VTW == gvtw)
                                            {
                                                conversion = -1 / subTag.VTW;
                                                if (subModel != null)
                                                    conversion /= gvtw / vtwConv;
                                            }
                                            else
                                                conversion = -1 / subTag.VTW;
                                        }
                                        else
                                            conversion = -vtwConv;
                                    }
                                    else if (mTag.IBuy < subTag.IBuy)
                                    {
                                        PimsRecursion r = subModel != null ? subModel.GetRecursion("SPG", subTag.Name) : null;
                                        if (r == null)
                                        {
                                            // First determine if the conversion factor deviated from the submodel standard
                                            if (subTag.VTW == gvtw)
                                            {
                                                conversion = -subTag.VTW;
                                                if (subModel != null)
                                                    conversion *= gvtw / vtwConv;
                                            }
                                            else
                                                conversion = -subTag.VTW;
                                        }
                                        else
                                            conversion = -vtwConv;
                                    }

                                    Model.NewXLPLinearNonZero(mTag.GetBalanceEqn(Model, offset), tmpVar, conversion);
                                }
                                else if (materialBase != "")
                                {
                                    PimsMaterial bTag = null;
                                    if (subModel != null)
                                        bTag = Model.Tags.Materials(Model.GetGlobalTag(materialBase, subModel));
                                    // The fallback adds -1 only when that global tag exists and is
                                    // referenced by GSUPPLY.
                                    if (bTag != null && bTag.TableReferenceList.Contains("GSUPPLY"))
                                    {
                                        Model.NewXLPLinearNonZero(bTag.GetBalanceEqn(Model, offset), tmpVar, -1);
                                    }
                                }
                            }

                            // Unified Primary / Supplementary supply handling
                            if (tmpRow[Model.Keys[(int)PimsColumnType.IPRICE]] != EMPTYVAL && tmpRow[Model.Keys[(int)PimsColumnType.IPRICE]] != 0)
                            {
                                // Rows with an IPRICE that is neither EMPTYVAL nor 0 get a SUPP
                                // variable named like the RV variable and starting at 0. It is
                                // priced positively in the same objective equations as COST,
                                // including the GROUP 99 exception for MINOBJ.
                                XLPVariable suppVar = Model.pXLP.GetXLPVariable(Model.nameConcat(new String[] {
                                        Model.Keys[(int)PimsColumnType.SUPP], nameRow }));
                                // Set a default value
                                suppVar.Value = 0;

                                if (!Model.IsPeriodic)
                                {
                                    Model.NewXLPLinearNonZero(MainModel.ObjEqns[offset],
                                        suppVar, tmpRow[Model.Keys[(int)PimsColumnType.IPRICE]]);
                                    eqn = Model.pXLP.FindEquationObject("MINOBJ");
                                    if (tmpRow["GROUP"] != 99)
                                        Model.NewXLPLinearNonZero(eqn, suppVar,
                                            tmpRow[Model.Keys[(int)PimsColumnType.IPRICE]]);
                                }
                                else
                                    Model.NewXLPLinearNonZero(MainModel.ObjEqns[offset + 1], suppVar, tmpRow[Model.Keys[(int)PimsColumnType.IPRICE]]);

                                // Mark group usage
                                foreach (PimsGroup gTag in Model.Tags.GroupTagList)
                                {
                                    // Every group containing the plant tag receives the SUPP
                                    // variable with +1 in its balance, provided the group belongs
                                    // to this plant, or has no plant and has a GSUPPLY row of its
                                    // own name.
                                    if (gTag.MemberList.Contains(subTag))
                                    {
                                        if (gTag.PlantTag == tmpRow.Plant.Value || (gTag.PlantTag == null && GSUPPLY.Rows[gTag.Name] != null))
                                            Model.NewXLPLinearNonZero(gTag.GetBalanceEqn(Model, offset), suppVar, 1);
                                    }
                                }

                                // Mark source
                                if (subModel == null)
                                {
                                    // Depot source: the SUPP variable enters the plant tag's
                                    // balance in Model with +1.
                                    Model.NewXLPLinearNonZero(subTag.GetBalanceEqn(Model, offset), suppVar, 1);
                                }
                                else
                                {
                                    // Submodel source: +1 by default, rescaled when the global
                                    // tag's IBuy differs from the plant tag's IVol. Without
                                    // automated mixed handling, IDS_E733 is issued and +1 stays.
                                    bool bProceed = true;
                                    double conversion = 1;
                                    if (mTag != null)
                                    {
                                        if (mTag.IBuy != subTag.IVol)
                                        {
                                            if (Model.Settings.AutomateMixedWeightVolOn)
                                            {
                                                PimsRecursion tmpR = subModel.GetRecursion("SPG", subTag.Name);
                                                if (tmpR != null)
                                                    PrirsdVar = tmpR.GetXlpVar(subModel, offset);
                                                // A positive global IBuy multiplies: subTag.VTW ×
                                                // gvtw/vtwConv when the global VTW equals gvtw,
                                                // otherwise the global tag's VTW. With a recursion,
                                                // a bilinear term with factor gvtw replaces the
                                                // linear one.
                                                if (mTag.IBuy > 0)
                                                {
                                                    if (tmpR == null)
                                                    {
                                                        // First determine if the conversion factor deviated from the submodel standard
                                                        if (mTag.VTW == gvtw)
                                                        {
                                                            conversion = subTag.VTW;

                                                            if (subModel != null)
                                                                conversion *= gvtw / vtwConv;
                                                        }
                                                        else
                                                            conversion = mTag.VTW;
                                                    }
                                                    else
                                                    {
                                                        bProceed = false;
                                                        conversion = gvtw;
                                                        // Create a bilinear term between the two equations
                                                        Model.AddBilinearTerm(subTag.GetBalanceEqn(subModel, offset), suppVar, PrirsdVar, conversion);
                                                    }
                                                }
                                                else
                                                {
                                                    // Otherwise reciprocals are used: 1/subTag.VTW
                                                    // divided by gvtw/vtwConv, or 1/mTag.VTW. A
                                                    // recursion adds a bilinear term through the inverse
                                                    // recursion's variable with factor 1/gvtw.
                                                    if (tmpR == null)
                                                    {
                                                        // First determine if the conversion factor deviated from the submodel standard
                                                        if (mTag.VTW == gvtw)
                                                        {
                                                            conversion = 1 / subTag.VTW;
                                                            if (subModel != null)
                                                                conversion /= gvtw / vtwConv;
                                                        }
                                                        else
                                                            conversion = 1 / mTag.VTW;
                                                    }
                                                    else
                                                    {
                                                        bProceed = false;
                                                        conversion = 1 / gvtw;
                                                        PimsRecursion rINV = tmpR.GetRecInverse(subModel);
                                                        XLPVariable prirsdInvVar = rINV.GetXlpVar(subModel, offset);

                                                        // Create a bilinear term between the two equations
                                                        Model.AddBilinearTerm(subTag.GetBalanceEqn(subModel, offset), suppVar, prirsdInvVar, conversion);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                PimsMessage tmpMsg = new PimsMessage("IDS_E733", new String[] { TableName }, tmpRow.Name, "", new String[] { tmpRow.Material, subModel.Name });
                                                PimsSession.Singleton.PimsMessages.Add(tmpMsg);
                                            }
                                        }
                                    }

                                    if (bProceed)
                                        Model.NewXLPLinearNonZero(subTag.GetBalanceEqn(subModel, offset), suppVar, conversion);
                                }
                            }
                        }
                        // Reached only when a period finishes without continue, so periods that
                        // were skipped do not advance the equation offset.
                        offset++;
                    }
                    // Reset the Period context after possibly iterating over days in a PERIODICITY > 0 MODE 2 case, above
                    m_ParentModel.PeriodContext = null;
                }
            }
            return bValidationSuccess;
        }

        #endregion Generate

        #region Modify Update - Version 10 and beyond

        /// <summary>
        /// Updates the lp/changed (original) matrix parameters
        /// </summary>
        /// <param name="pimsCase"></param>
        /// <param name="currentCase"></param>
        public override bool Modify(PimsCase pimsCase, PimsCase currentCase, List<String> errMsg, List<String> warMsg)
        {
            // Returns at once when the base modification failed. Otherwise each row's sparse cells
            // become edits on pimsCase.CaseMgr, and problems are appended to errMsg while the loop
            // carries on.
            bool bValidationSuccess = base.Modify(pimsCase, currentCase, errMsg, warMsg);

            if (!bValidationSuccess)
                return false;
                        
            // Call work: perform the column variable MIN, FIX, MAX modifies, as well as the costs
            // The attributes will have the period included in their name if relevant, else it is null
            string sMessage;
            // errorEmitted is reset for each row. Once it is set, the rest of that row's columns
            // are skipped.
            bool errorEmitted;
            string loc = "";
            string rLabel = "";
            string rsdLabel = "";
            string sLabel = "";
            foreach (PimsTableRow currPimsRow in Rows)
            {
                // plnt is the plant name, or empty for a row without one, and is recorded in every
                // penalty update for the row.
                String plnt = "";
                if (currPimsRow.Plant.Value != null)
                    plnt = currPimsRow.Plant.Value;
                errorEmitted = false;

                // bContinue is false when the row's submodel has disabled this material. A missing
                // variable then ends the period loop without reporting an error.
                bool bContinue = true;
                if (currPimsRow.Plant.Value != null && currPimsRow.Material.Value != null)
                {
                    PimsModel soolmod = Model.Tags.Models(currPimsRow.Plant.Value);
                    if (soolmod != null && soolmod.disableTagList.Contains(currPimsRow.Material.Value))
                        bContinue = false;
                }

                // The row is matched by name in orgTable, the original table. A row missing there
                // is reported as CannotModifyRowInTable and skipped.
                PimsTableRow orgPimsRow = orgTable.Rows[currPimsRow.Name];

                // Decide whether to emit error
                if (orgPimsRow == null)
                {
                    sMessage = String.Format(PimsTableSubclasses.PimsTableStrings.CannotModifyRowInTable,
                                        currPimsRow.Name, TableName);
                    errMsg.Add(sMessage);
                    bValidationSuccess = false;
                    continue;
                }

                // For the Modification exercise, update the row by modifying the sparse (non -1000s or 1000s) columns
                foreach (PimsTableColumn currPimsColumn in currPimsRow.SparseColumnEntries)
                {
                    if (errorEmitted)                                       // Once we have a failure, just stop
                        break;

                    // Modifiability is decided by the column's system key in Field[0]. Cells in
                    // other columns go to the comparison branch at the end.
                    if (IsModifiable(currPimsColumn.Field[0]) == true)          // if the row is modifiable
                    {
                        // period holds the column's own period, or stays empty for a column that
                        // applies to every period.
                        String period = "";
                        if (currPimsColumn.Period.Value != null)
                            period = currPimsColumn.Period.Value;
                        String tempRowName = currPimsRow.Material;

                        PimsMaterial supMaTag = Model.Tags.Materials(currPimsRow.Material);
                        // Group rows, which have no global material tag or whose name is a group,
                        // edit the LP_PURG variable named after the row. Material rows edit the
                        // LP_PURC variable named after the material, together with a SUPP label
                        // for the supplementary variable.
                        if (supMaTag == null || Model.Tags.Groups(currPimsRow.Name) != null)
                        {
                            // We are in a group situation
                            if (Model.Tags.Groups(currPimsRow.Name) == null)
                                continue;

                            rLabel = Model.nameConcat(new String[] { Model.KeyTable.LPColumnPrefixTable
                                                    [(int)LPColumnPrefixTableType.LP_PURG], currPimsRow.Name });
                            // Remove the group's balance equation for the submodel, so that it is not added back
                            PimsModel subMo = Model.Tags.Models(currPimsRow.Plant);
                            if (subMo != null)
                                subMo.Tags.RemoveMaterial(currPimsRow.Material);
                        }
                        else
                        {
                            // For supply situation
                            rLabel = Model.nameConcat(new String[] { Model.KeyTable.LPColumnPrefixTable[(int)LPColumnPrefixTableType.LP_PURC], tempRowName });
                            sLabel = Model.nameConcat(new String[] { Model.Keys[(int)PimsColumnType.SUPP], tempRowName });
                        }

                        int offset = 0;
                        // For a period-specific column, only the matching period is edited. offset
                        // is still advanced past the other periods, so it indexes that period's
                        // objective equation.
                        foreach (PimsPeriod pp in m_ParentModel.Tags.PeriodTagList)
                        {
                            // Guard to only run one period if periodic
                            if (period != "" && period != pp.PeriodName)
                            {
                                offset++;
                                continue;
                            }

                            if (period != "")
                            {
                                // Labels starting with "PURC" get the period and plant appended,
                                // and their SUPP label gets the same. Group labels get only the
                                // period.
                                if (rLabel.StartsWith("PURC", false, m_ParentModel.englishCulture))
                                {
                                    loc = Model.nameConcat(new String[] { rLabel, period, currPimsRow.Plant.Value });
                                    rsdLabel = Model.nameConcat(new String[] { sLabel, period, currPimsRow.Plant.Value });
                                }
                                else
                                {
                                    loc = Model.nameConcat(new String[] { rLabel, period });
                                }
                            }
                            else
                            {
                                // guard against restoring capacity if a period subset was written over by another period in the same column
                                if (pp.PeriodName != "" && Columns[m_ParentModel.nameConcat(new String[] { currPimsColumn.Name, pp.PeriodName })] != null &&
                                    currPimsRow[m_ParentModel.nameConcat(new String[] { currPimsColumn.Name, pp.PeriodName })] != 1e30)
                                {
                                    offset++;
                                    continue;
                                }
                                if (pp.PeriodName != "" && orgTable.Columns[m_ParentModel.nameConcat(new String[] { currPimsColumn.Name, pp.PeriodName })] != null &&
                                    orgPimsRow[m_ParentModel.nameConcat(new String[] { currPimsColumn.Name, pp.PeriodName })] != 1e30)
                                {
                                    offset++;
                                    continue;
                                }

                                if (rLabel.StartsWith("PURC", false, m_ParentModel.englishCulture))
                                {
                                    loc = Model.nameConcat(new String[] { rLabel, pp.PeriodName, currPimsRow.Plant.Value });
                                    rsdLabel = Model.nameConcat(new String[] { sLabel, pp.PeriodName, currPimsRow.Plant.Value });
                                }
                                else
                                {
                                    loc = Model.nameConcat(new String[] { rLabel, pp.PeriodName });
                                }
                            }
                            // The purchase variable is looked up in Model's matrix, while the
                            // supplementary variable is taken from the case's model.
                            XLPVariable orcVar = Model.pXLP.FindVariableObject(loc);
                            // The supplementary variable is looked up in the case's model, not in
                            // Model. Group rows have no supplementary variable.
                            XLPVariable rsdVar = rLabel.StartsWith("PURC", false, m_ParentModel.englishCulture) ? pimsCase.PimsModel.pXLP.FindVariableObject(rsdLabel) : null;

                            // A missing variable is an error unless the material is disabled for
                            // this plant; either way the period loop ends. errorEmitted is set
                            // only when the failure occurred in the last period, and it stops the
                            // row's remaining columns.
                            if (orcVar == null)
                            {
                                if (!bContinue)
                                    break;
                                // No need to create the row variable, since this requires a rematrix and regeneration, which is triggered by referencing row global labels
                                sMessage = String.Format(PimsTableSubclasses.PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, loc);
                                errMsg.Add(sMessage);
                                bValidationSuccess = false;
                                if (offset + 1 == m_ParentModel.Tags.PeriodTagList.Count)
                                {
                                    errorEmitted = true;
                                    break;
                                }
                                else
                                    break;
                            }
                            double costOrig;
                            // A current cell of -1e30 is not applied as a value. Each case instead
                            // restores a bound from the generic default, the row's period value or
                            // the original row.
                            switch (currPimsColumn.Field[0])
                            {
                                case "MIN":
                                    // MIN restore: a generic column sets the lower bound to 0. A
                                    // period column uses the row's MIN, or the original row's
                                    // value when MIN reads 1e30.
                                    if (currPimsRow[currPimsColumn] != -1e30)
                                        pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.LO_BND, currPimsRow[currPimsColumn]);
                                    else if (period == "")
                                        pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.LO_BND, 0);
                                    else if (currPimsRow.MIN == 1e30)
                                        pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.LO_BND, orgPimsRow[currPimsColumn.Field[0]]);
                                    else
                                        pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.LO_BND, currPimsRow.MIN);
                                    break;
                                case "MAX":
                                    // MAX restore: a generic column sets the upper bound to 1e20.
                                    // A period column uses the row's MAX, or the original value
                                    // when MAX reads 1e30.
                                    if (currPimsRow[currPimsColumn] != -1e30)
                                        pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.UP_BND, currPimsRow[currPimsColumn]);
                                    else
                                        if (period == "")
                                        {
                                            pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.UP_BND, 1e20);
                                        }
                                        else if (currPimsRow.MAX == 1e30)
                                            pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.UP_BND, orgPimsRow[currPimsColumn.Field[0]]);
                                        else
                                            pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.UP_BND, currPimsRow.MAX);
                                    break;
                                case "FIX":
                                    // FIX restore on a generic column releases the fix by setting
                                    // separate bounds of 0 and 1e20, rather than a fix bound.
                                    if (currPimsRow[currPimsColumn] != -1e30)
                                    {
                                        pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.FIX_BND, currPimsRow[currPimsColumn]);
                                    }
                                    else
                                    {
                                        if (period == "")
                                        {
                                            pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.LO_BND, 0);
                                            pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.UP_BND, 1e20);
                                        }
                                        else if (currPimsRow.FIX == 1e30)
                                            pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.FIX_BND, orgPimsRow[currPimsColumn.Field[0]]);
                                        else
                                            pimsCase.CaseMgr.AddVarBoundEdit(orcVar, (short)XLP_BND_TYPE.FIX_BND, currPimsRow.FIX);
                                    }
                                    break;
                                case "COST":
                                    // costOrig is the edited cost. When the current cell is -1e30,
                                    // it is the original generic cost for a generic column,
                                    // provided that cost is not 1e30; in all other cases it is 0.
                                    costOrig = 0;
                                    if (currPimsRow[currPimsColumn] != -1e30)
                                    {
                                        costOrig = currPimsRow[currPimsColumn];
                                    }
                                    else if (period == "" && orgPimsRow[currPimsColumn.Field[0]] != 1e30)
                                    {
                                        costOrig = orgPimsRow[currPimsColumn.Field[0]];
                                    }
                                    // allCosts holds costOrig plus every periodic COST cell other
                                    // than 1e30, and its minimum sizes the penalty breaker.
                                    List<double> allCosts = new List<double>();
                                    allCosts.Add(costOrig);
                                    if (m_ParentModel.IsPeriodic)
                                    {
                                        foreach (PimsPeriod pPeriod in m_ParentModel.Tags.PeriodTagList)
                                        {
                                            double tmp = currPimsRow["COST" + pPeriod.PeriodName];
                                            if (tmp != 1e30)
                                                allCosts.Add(tmp);
                                        }
                                    }
                                        
                                    if (m_ParentModel.IsPeriodic)
                                    {
                                        // A periodic model edits ObjEqns[offset + 1] with the
                                        // negated cost, which is the same equation that Generate
                                        // used.
                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[offset + 1], orcVar, -costOrig);
                                        // Penalty breakers apply only when the main model enables
                                        // them, purchase penalties are on, the row's IPRICE reads
                                        // 1e30 and a SUPP variable was found.
                                        if (m_ParentModel.MainModel.ApplyPenaltyBreakers && m_ParentModel.MainModel.Settings.PurchasePenaltiesOn 
                                            && currPimsRow["IPRICE"] == 1e30)
                                        {
                                            if (rsdVar != null)
                                            {
                                                // A positive minimum cost c gives c ×
                                                // PurchasePenalty, zero gives -1e-4, and a negative
                                                // c gives c / PurchasePenalty. For example, c = -10
                                                // with penalty 2 gives -5. PenaltyUpdate keeps only
                                                // the first entry for each variable name.
                                                if (allCosts.Min() > 0)
                                                {
                                                    double delta = allCosts.Min() * m_ParentModel.MainModel.Settings.PurchasePenalty;
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[offset + 1], rsdVar, delta);
                                                    if (!pimsCase.PenaltyUpdate.ContainsKey(rsdVar.Name))
                                                        pimsCase.PenaltyUpdate.Add(rsdVar.Name, new PimsCase.PenaltyFields(delta, PimsCase.PenaltyFields.VType.SUPPLY, tempRowName, "", "", "", pp.PeriodName, plnt));
                                                }
                                                else if (allCosts.Min() == 0)
                                                {
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[offset + 1], rsdVar, -1e-4);
                                                    if (!pimsCase.PenaltyUpdate.ContainsKey(rsdVar.Name))
                                                        pimsCase.PenaltyUpdate.Add(rsdVar.Name, new PimsCase.PenaltyFields(-1e-4, PimsCase.PenaltyFields.VType.SUPPLY, tempRowName, "", "", "", pp.PeriodName, plnt));
                                                }
                                                else
                                                {
                                                    // The penltay breaker should always be greater than the cost
                                                    double delta = allCosts.Min() / m_ParentModel.MainModel.Settings.PurchasePenalty;
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[offset + 1], rsdVar, delta);
                                                    if (!pimsCase.PenaltyUpdate.ContainsKey(rsdVar.Name))
                                                        pimsCase.PenaltyUpdate.Add(rsdVar.Name, new PimsCase.PenaltyFields(delta, PimsCase.PenaltyFields.VType.SUPPLY, tempRowName, "", "", "", pp.PeriodName, plnt));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A non-periodic model edits ObjEqns[offset], and also
                                        // MINOBJ unless the GROUP cell is 99, matching where
                                        // Generate placed the cost.
                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[offset], orcVar, -costOrig);
                                        XLPEquation mEqn = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                        if (currPimsRow["GROUP"] != 99)
                                            pimsCase.CaseMgr.AddMatrixCoeffEdit(mEqn, orcVar, -costOrig);

                                        if (m_ParentModel.MainModel.ApplyPenaltyBreakers && m_ParentModel.MainModel.Settings.PurchasePenaltiesOn
                                            && currPimsRow["IPRICE"] == 1e30)
                                        {
                                            if (rsdVar != null)
                                            {
                                                // Same three cases as the periodic branch, each also
                                                // written into MINOBJ unless the GROUP cell is 99.
                                                if (allCosts.Min() > 0)
                                                {
                                                    double delta = allCosts.Min() * m_ParentModel.Settings.PurchasePenalty;
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[offset], rsdVar, delta);
                                                    if (!pimsCase.PenaltyUpdate.ContainsKey(rsdVar.Name))
                                                        pimsCase.PenaltyUpdate.Add(rsdVar.Name, new PimsCase.PenaltyFields(delta, PimsCase.PenaltyFields.VType.SUPPLY, tempRowName, "", "", "", pp.PeriodName, plnt));
                                                    if (currPimsRow["GROUP"] != 99)
                                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(mEqn, rsdVar, allCosts.Min() * m_ParentModel.MainModel.Settings.PurchasePenalty);
                                                }
                                                else if (allCosts.Min() == 0)
                                                {
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[offset], rsdVar, -1e-4);
                                                    if (!pimsCase.PenaltyUpdate.ContainsKey(rsdVar.Name))
                                                        pimsCase.PenaltyUpdate.Add(rsdVar.Name, new PimsCase.PenaltyFields(-1e-4, PimsCase.PenaltyFields.VType.SUPPLY, tempRowName, "", "", "", pp.PeriodName, plnt));
                                                    if (currPimsRow["GROUP"] != 99)
                                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(mEqn, rsdVar, -1e-4);
                                                }
                                                else
                                                {
                                                    // The penltay breaker should always be greater than the cost
                                                    double delta = allCosts.Min() / m_ParentModel.Settings.PurchasePenalty;
                                                    pimsCase.CaseMgr.AddMatrixCoeffEdit(MainModel.ObjEqns[offset], rsdVar, delta);
                                                    if (!pimsCase.PenaltyUpdate.ContainsKey(rsdVar.Name))
                                                        pimsCase.PenaltyUpdate.Add(rsdVar.Name, new PimsCase.PenaltyFields(delta, PimsCase.PenaltyFields.VType.SUPPLY, tempRowName, "", "", "", pp.PeriodName, plnt));
                                                    if (currPimsRow["GROUP"] != 99)
                                                        pimsCase.CaseMgr.AddMatrixCoeffEdit(mEqn, rsdVar, delta);
                                            
                                                }
                                            }
                                        }
                                    }
                                    // The cost recorded for the purchase variable prefers this
                                    // period's COST cell in the current row, then the one in the
                                    // original row, then costOrig. A current cell of -1e30 keeps
                                    // costOrig.
                                    double cost = costOrig;
                                    if (m_ParentModel.IsPeriodic)
                                    {
                                        if (currPimsRow["COST" + pp.PeriodName] != -1e30)
                                        {
                                            if (currPimsRow["COST" + pp.PeriodName] != 1e30)
                                            {
                                                cost = currPimsRow["COST" + pp.PeriodName];
                                            }
                                            else if (orgPimsRow["COST" + pp.PeriodName] != 1e30 && orgPimsRow["COST" + pp.PeriodName] != -1e30)
                                            {
                                                cost = orgPimsRow["COST" + pp.PeriodName];
                                            }
                                        }
                                    }
                                    
                                    // The negated cost is recorded with type NOPENALTY, and only
                                    // when this variable name has no entry yet.
                                    if (!pimsCase.PenaltyUpdate.ContainsKey(orcVar.Name))
                                        pimsCase.PenaltyUpdate.Add(orcVar.Name, new PimsCase.PenaltyFields(-cost, PimsCase.PenaltyFields.VType.NOPENALTY, tempRowName, "", "", "", pp.PeriodName, plnt));
                                    break;
                            }
                            // A period-specific column is finished after its single period, so the
                            // loop stops here.
                            if (period != "")
                                break;
                            offset++;

                        }
                    }
                    else
                    {                        
                        // If the Row is not modifiable
                        bool bFound = false;                // Flag original data (0,-1e30) to limit the error checking
                        // For a non-modifiable column, a value other than 1e30 that differs from
                        // the original, or has no original column, is an error. It is cleared if
                        // some ancestor case holds the same value for this row and column.
                        if (currPimsRow[currPimsColumn] != 1e30)      // Sparse Column/Attribute
                        {
                            // Find out if this value is the same as the original code
                            PimsTableColumn orgColumn = orgTable.Columns[currPimsColumn.Name];
                            if (orgColumn == null || currPimsRow[currPimsColumn] != orgPimsRow[orgColumn])
                            {
                                bFound = true;
                                // Check to see if the update set the local value to what it is in the case's parent
                                // Force an error if we cannot locate it in the parent case
                                PimsCase cCase = pimsCase;
                                // Each step moves to the case whose number is the current case's
                                // Modifies value. The search stops at the first ancestor with a
                                // matching value, or when Modifies is no longer positive.
                                while (cCase.Modifies > 0)
                                {
                                    cCase = cCase.PimsModel.Cases.GetCaseByNumber(cCase.Modifies);
                                    if (cCase != null && cCase.Tables[TableName] != null)
                                    {
                                        PimsTable cTab = cCase.Tables[TableName].Table;
                                        if (cTab != null)
                                        {
                                            PimsTableRow cRow = cTab.Rows[currPimsRow.Name];
                                            PimsTableColumn cCol = cTab.Columns[currPimsColumn.Name];
                                            if (cRow != null && cCol != null &&
                                                currPimsRow[currPimsColumn] == cRow[cCol])
                                            {
                                                bFound = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The error names the column and the table, and clears the result, but the
                        // remaining cells are still processed.
                        if (bFound == true)
                        {
                            sMessage = String.Format(PimsTableSubclasses.PimsTableStrings.CannotModifyColumnInTable,
                                currPimsColumn.Name, TableName);
                            errMsg.Add(sMessage);
                            bValidationSuccess = false;
                        }
                    }
                }
            }

            // False when the base modification reported problems or any row or column error was
            // recorded above.
            return bValidationSuccess;
        }

        #endregion Modify
    }
}
