/*
 * Models a purchase table: each row names a material or a group, and its cells give bounds, cost,
 * density data and a group number. Validate records a VTW, a purchased type and an IBuy flag on
 * each purchased material. For every period, Generate then creates one purchase variable per row,
 * bounds it, prices it in the objective and links it into material or group balance equations.
 * Generate reads the IBuy and VTW values that Validate writes, so Validate must run first.
 * LoadSystemKeys fills the column-key maps that the row lookups use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableBUY : PimsTableBuySell {
        /// <summary>
        /// Passes the fixed table name "BUY" to the base; IsToValidationReport compares against
        /// that name.
        /// </summary>
        public PimsTableBUY(PimsModel Model, System.Array Data) : base(Model, "BUY", Data) {
            ValidationReportGroupOrder = "60000";
        }

        protected PimsTableBUY() : base() { }

        /// <summary>
        /// Puts an empty BUY instance in m_Clone before the base replication runs, then returns
        /// whatever the base builds.
        /// </summary>
        public override PimsTable ReplicateTable(string replicaName) {
            m_Clone = new PimsTableBUY();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Registers each listed key index in systemColumnKeys under that key's name in the parent
        /// model. Only VOL, WGT, SPG and COST also go into modifySet.
        /// </summary>
        public override void LoadSystemKeys() {
            ArrayList keys = new ArrayList();

            keys.Add(Column.VOL);
            keys.Add(Column.WGT);
            keys.Add(Column.SPG);
            keys.Add(Column.COST);
            keys.Add(18);// Column.API;
            keys.Add(46);// Column.VTW;

            keys.Add(43);// Column.PERIOD;
            keys.Add(2);// Column.MIN;
            keys.Add(3);// Column.MAX;
            keys.Add(Column.GROUP);
            keys.Add(21);// Column.TIER;
            keys.Add(30);// Column.FIX;
            keys.Add(9);// Column.DELTABASE;


            // The ArrayList holds boxed ints, so this foreach unboxes each entry back to the key
            // index.
            foreach (int key in keys) {
                systemColumnKeys.Add(m_ParentModel.Keys[key], key);
            }

            modifySet.Add(m_ParentModel.Keys[Column.VOL]);
            modifySet.Add(m_ParentModel.Keys[Column.WGT]);
            modifySet.Add(m_ParentModel.Keys[Column.SPG]);
            modifySet.Add(m_ParentModel.Keys[Column.COST]);
        }

        protected override void AddGlobalTags() {

            /* visit each row of the table */
            foreach (PimsTableRow row in Rows) {
                foreach (string mat in row.Material) {
                    // The FIXBAL flag is true when either this model or the main model sets it, so
                    // one setting is enough for every material in every row.
                    m_ParentModel.Tags.AddMaterial(mat, this, Model.Settings.FIXBAL || MainModel.Settings.FIXBAL);
                }
            }
        }

        /// <summary>
        /// Check inputs to the model of this table for any possible errors
        /// </summary>
        public override bool Validate() {
            // The base result is kept, and any error found below can only turn it to false.
            bool status = base.Validate();
            double vtwRatio;

            int count = 0;

            // A table with no rows and no columns skips all checks and returns the base status.
            if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0) {
                return status;
            }

            // Update VTW of materials from UNITS table
            if (Model.HaveTable("UNITS")) {
                foreach (PimsTableRow row in m_ParentModel.UNITS.Rows) {
                    PimsMaterial pimsMaterial = m_ParentModel.Tags.Materials(row.Material);
                    if (pimsMaterial != null) {
                        if (pimsMaterial.IsGas) {
                            vtwRatio = MainModel.Settings.GVTW;
                        } else {
                            vtwRatio = Model.Settings.XVTW;
                        }

                        // VTW sources in priority order: an explicit VTW cell, then SPG times the
                        // gas or non-gas ratio, then API converted to specific gravity. Example:
                        // API 10 gives 141.5/141.5 = 1, so VTW equals the ratio.
                        if (row["VTW"] != EMPTYVAL) {
                            pimsMaterial.VTW = row["VTW"];

                        }
                        else if (row["SPG"] != EMPTYVAL) {
                            pimsMaterial.VTW = vtwRatio * row["SPG"];
                        }
                        else if (row["API"] != EMPTYVAL) {
                            pimsMaterial.VTW = vtwRatio * 141.5 / (131.5 + row["API"]);
                        }
                    }

                }
            }


            // Update VTW of the buy material in table.
            foreach (PimsTableRow row in Rows) {

                // A row with a period value is skipped completely when a RECEIVE table exists.
                // Without RECEIVE it is reported as an error but is still processed below.
                if (row.Period.Value != null) {
                    if (Model.HaveTable("RECEIVE")) {
                        continue;
                    }
                    status = false;
                    PimsMessage message = new PimsMessage("IDS_E621", new string[] { TableName, "RECEIVE", "CRDTANKS" }, row.Name, "", new string[] { row.Name });
                    PimsSession.Singleton.PimsMessages.Add(message);
                }

                PimsMaterial pimsMaterial = m_ParentModel.Tags.Materials(row.Material);

                // Rows whose material is not tagged are ignored. count tracks how many rows
                // matched a material.
                if (pimsMaterial != null) {
                    ++count;
                    PimsUtility pimsUtility = m_ParentModel.Tags.Utilities(row.Material);
                    // A name tagged as both a material and a utility is an error. The message
                    // carries this table name plus at most three of the utility's table
                    // references, so the array holds 1 to 4 entries.
                    if (pimsUtility != null) {
                        status = false;
                        List<string> refs = new List<string>(4);
                        refs.Add(TableName);
                        for (int i = 0; i < 3 && i < pimsUtility.TableReferenceList.Count; i++) {
                            refs.Add(pimsUtility.TableReferenceList[i].ToString());
                        }

                        PimsMessage message = new PimsMessage("IDS_E477", refs.ToArray(), row.Name, "", new string[] { pimsMaterial.Name });
                        PimsSession.Singleton.PimsMessages.Add(message);
                    }
                    if (pimsMaterial.IsGas) {
                        vtwRatio = MainModel.Settings.GVTW;
                    } else {
                        vtwRatio = Model.Settings.XVTW;
                    }

                    // Same VTW precedence as for UNITS rows above. Because this runs later, a BUY
                    // row overrides a UNITS value for the same material.
                    if (row["VTW"] != EMPTYVAL) {
                        pimsMaterial.VTW = row["VTW"];

                    }
                    else if (row["SPG"] != EMPTYVAL) {
                        pimsMaterial.VTW = vtwRatio * row["SPG"];
                    }
                    else if (row["API"] != EMPTYVAL) {
                        pimsMaterial.VTW = vtwRatio * 141.5 / (131.5 + row["API"]);
                    }

                    pimsMaterial.TagType = MaterialType.Purchased;
                    if (row.Text != "") {
                        pimsMaterial.Description = row.Text;
                    }
                    // Sets the Produced usage bit in the first TagMap slot and keeps any bits
                    // already set.
                    pimsMaterial.TagMap[0] |= (MaterialUsage.Produced);

                    // IBuy is only set for non-global models. On a volume basis it is 1 unless a
                    // WGT cell is present; on a weight basis it is 0 unless a VOL cell is present.
                    // Generate reads this flag.
                    if (!MainModel.IsGlobal) {
                        if (m_ParentModel.Settings.VolumeBasis) {
                            pimsMaterial.IBuy = 1;
                            if (row["WGT"] != EMPTYVAL) {
                                pimsMaterial.IBuy = 0;
                            }
                        } else {
                            pimsMaterial.IBuy = 0;
                            if (row["VOL"] != EMPTYVAL) {
                                pimsMaterial.IBuy = 1;
                            }
                        }

                    }
                }
            }

            // Finding no material rows adds a message but leaves the returned status unchanged.
            if (count == 0) {
                PimsMessage message = new PimsMessage("IDS_E265", new string[] { }, "", "", new String[] { "BUY" });
                PimsSession.Singleton.PimsMessages.Add(message);
            }
            return status;
        }

        public override bool Generate() {
            // Global models generate nothing here, and the base Generate is not called either.
            if (m_ParentModel.MainModel.IsGlobal) {
                return true;
            }

            bool status = base.Generate();

            if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0) {
                return status;
            }

            PimsTable vpool = m_ParentModel.VPOOL;

            // The ratio is reassigned before each use below.
            double vtwRatio = 1e+30;

            PimsTable blnTable = m_ParentModel.GetTable("BLNXXX");

            PimsTableColumn sgCol = null;

            if (blnTable != null) {
                // sgCol stays null when BLNXXX is missing or has no SPG column; the density
                // override is then skipped.
                sgCol = blnTable.Columns["SPG"];
            }


            foreach (PimsTableRow row in Rows) {
                int index = 0;
                PimsMaterial vmat = m_ParentModel.Tags.Materials(row.Material);
                bool vbuy = false;

                // vbuy and vsell decide how the purchase variable enters the material balance.
                // vbuy needs IVol <= 0 and IBuy > 0. vsell needs IVol > 0 and IBuy <= 0 with IBuy
                // not -99. Any other combination uses a plain -1 coefficient.
                if (vmat != null && vmat.IVol <= 0 && vmat.IBuy > 0) {
                    vbuy = true;
                }

                bool vsell = false;
                if (vmat != null && vmat.IVol > 0 && vmat.IBuy <= 0 && vmat.IBuy != -99) {
                    vsell = true;
                }

                // index restarts at 0 for each row and increases once per period, so it is the
                // period's position. It selects the per-period balance and objective equations.
                foreach (PimsPeriod pp in m_ParentModel.Tags.PeriodTagList) {
                    // The period context is set on the model before any variable or equation is
                    // looked up for that period.
                    m_ParentModel.PeriodContext = pp;


                    // if vmat==null the buy is not targeted to a specific material but to a group
                    if (vmat == null) {
                        // A row whose name is neither a material nor a group adds nothing, but
                        // index still advances.
                        if (m_ParentModel.Tags.Groups(row.Name) != null) {
                            string modelSpecificName = m_ParentModel.nameConcat(new string[] { row.Name, pp.PeriodName, m_ParentModel.Name });
                            // The group variable name joins the literal "ABUY" with row, period
                            // and model names. It enters the group balance with coefficient +1,
                            // unlike the negative material coefficients below.
                            XLPVariable varData = m_ParentModel.pXLP.GetXLPVariable((m_ParentModel.nameConcat(new string[] { "ABUY", modelSpecificName })));

                            if (row.MIN != EMPTYVAL) {
                                varData.LowerBnd = row.MIN;
                            }
                            if (row.MAX != EMPTYVAL) {
                                varData.UpperBnd = row.MAX;
                            }
                            // FIX is applied after MIN and MAX, so it overrides both and also sets
                            // the variable's value.
                            if (row.FIX != EMPTYVAL) {
                                varData.LowerBnd = row.FIX;
                                varData.UpperBnd = row.FIX;
                                varData.Value = row.FIX;
                            }

                            PimsGroup pg = m_ParentModel.Tags.Groups(row.Name);
                            m_ParentModel.NewXLPLinearNonZero(pg.GetBalanceEqn(m_ParentModel, index), varData, 1);
                        }
                        ++index;
                    } else {
                        // printout of BUY material name, period name and model name

                        string modelSpecificName = Model.nameConcat(new string[] { vmat.Name, pp.PeriodName, m_ParentModel.Name });
                        // The variable name uses key 93 in place of the literal prefix the group
                        // branch uses, followed by material, period and model names.
                        XLPVariable varData = m_ParentModel.pXLP.GetXLPVariable((m_ParentModel.nameConcat(new string[] { m_ParentModel.Keys[93], modelSpecificName })));

                        if (row.MIN != EMPTYVAL) {
                            varData.LowerBnd = row.MIN;
                        }
                        if (row.MAX != EMPTYVAL) {
                            varData.UpperBnd = row.MAX;
                        }
                        if (row.FIX != EMPTYVAL) {
                            varData.LowerBnd = row.FIX;
                            varData.UpperBnd = row.FIX;
                            varData.Value = row.FIX;
                        }

                        // if vpool is empty and vpool should not allow to buy 0. set upper bound to small value in order to allow any buy
                        if (!m_ParentModel.Settings.AllowVPOOLZeroPurchase &&
                            !m_ParentModel.MainModel.Settings.AllowVPOOLZeroPurchase &&
                            varData.UpperBnd == 0 && vpool != null) {
                            // The upper bound is raised to 0.001 as soon as any VPOOL column in
                            // the material's row holds a value other than 1e+30. A row with every
                            // cell at 1e+30 keeps the zero bound.
                            PimsTableRow vpoolmat = vpool.Rows[vmat.Name];
                            if (vpoolmat != null) {
                                foreach (PimsTableColumn rhsCol in vpool.Columns) {
                                    if (vpoolmat[rhsCol] != 1e+30) {
                                        varData.UpperBnd = 0.001;
                                        break;
                                    }
                                }
                            }
                        }

                        // if cost provided register it for objective function
                        if (row[m_ParentModel.Keys[Column.COST]] != EMPTYVAL) {
                            // Cost enters with a negative sign. In a non-periodic model it goes
                            // into the objective equation at index and also into MINOBJ unless the
                            // GROUP cell is 99. In a periodic model it goes into the objective
                            // equation at index + 1.
                            if (!m_ParentModel.IsPeriodic)
                            {
                                m_ParentModel.NewXLPLinearNonZero(m_MainModel.ObjEqns[index], varData, -row[m_ParentModel.Keys[Column.COST]]);
                                var equation = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                if (row["GROUP"] != 99)
                                    m_ParentModel.NewXLPLinearNonZero(equation, varData, -row[m_ParentModel.Keys[Column.COST]]);
                            }
                            else
                                m_ParentModel.NewXLPLinearNonZero(m_MainModel.ObjEqns[index + 1], varData, -row[m_ParentModel.Keys[Column.COST]]);
                        }

                        // use the alternate material if there is one, and try to find its VTW in table BLNXXX
                        if (m_ParentModel.Tags.AltMatTags(vmat.Name) == null ||
                           (vmat.IsCrude && m_ParentModel.Tags.AltMatTags(vmat.Name).Material.IsCrude)) {

                            vtwRatio = vmat.VTW;
                            if (blnTable != null) {
                                // The period-qualified BLNXXX row is tried first, then the plain
                                // material row. An SPG cell of 1e+30 is ignored, leaving the
                                // material's own VTW.
                                PimsTableRow blnRow = blnTable.Rows[m_ParentModel.nameConcat(new string[] { vmat.Name, pp.PeriodName })];
                                if (blnRow == null) {
                                    blnRow = blnTable.Rows[vmat.Name];
                                }
                                if (blnRow != null && sgCol != null && blnRow[sgCol] != 1e+30) {
                                    if (vmat.IsGas) {
                                        vtwRatio = blnRow[sgCol] * m_ParentModel.Settings.GVTW;
                                    }
                                    else {
                                        vtwRatio = blnRow[sgCol] * m_ParentModel.Settings.XVTW;
                                    }
                                }
                            }

                            // Example with vtwRatio 0.85: vbuy gives a coefficient of -0.85, vsell
                            // gives -1/0.85 ≈ -1.176, and the other case gives -1.
                            if (vbuy) {
                                m_ParentModel.NewXLPLinearNonZero(vmat.GetBalanceEqn(m_ParentModel, index), varData, -vtwRatio);
                            } else if (vsell) {
                                m_ParentModel.NewXLPLinearNonZero(vmat.GetBalanceEqn(m_ParentModel, index), varData, -1 / vtwRatio);
                            } else {
                                m_ParentModel.NewXLPLinearNonZero(vmat.GetBalanceEqn(m_ParentModel, index), varData, -1);
                            }
                        } else {
                            // Mirrors the branch above, but both the density lookup and the
                            // balance equation use the alternate material.
                            PimsMaterial vMat = m_ParentModel.Tags.AltMatTags(vmat.Name).Material;
                            vtwRatio = vMat.VTW;
                            if (blnTable != null) {
                                PimsTableRow blnMatRow = blnTable.Rows[m_ParentModel.nameConcat(new string[] { vMat.Name, pp.PeriodName })];
                                if (blnMatRow == null) {
                                    blnMatRow = blnTable.Rows[vMat.Name];
                                }

                                if (blnMatRow != null && sgCol != null && blnMatRow[sgCol] != 1e+30) {
                                    if (vMat.IsGas) {
                                        vtwRatio = blnMatRow[sgCol] * m_ParentModel.Settings.GVTW;
                                    }
                                    else {
                                        vtwRatio = blnMatRow[sgCol] * m_ParentModel.Settings.XVTW;
                                    }
                                }
                            }

                            if (vbuy) {
                                m_ParentModel.NewXLPLinearNonZero(vMat.GetBalanceEqn(m_ParentModel, index), varData, -vtwRatio);
                            }
                            else if (vsell) {
                                m_ParentModel.NewXLPLinearNonZero(vMat.GetBalanceEqn(m_ParentModel, index), varData, -1 / vtwRatio);
                            }
                            else {
                                m_ParentModel.NewXLPLinearNonZero(vMat.GetBalanceEqn(m_ParentModel, index), varData, -1);
                            }
                        }

                        // Only the first balanced, non-empty group whose number matches the GROUP
                        // cell is considered. The loop stops at that group even when the material
                        // is not one of its members.
                        if (row[m_ParentModel.Keys[Column.GROUP]] != EMPTYVAL) {
                            foreach (PimsGroup group in m_ParentModel.Tags.GroupTagList) {
                                if (group.GroupNumber == row[m_ParentModel.Keys[Column.GROUP]] &&
                                    group.MemberList.Count > 0 && group.IsBalanced(m_ParentModel)) {
                                    for (int l = 0; l < group.MemberList.Count; ++l) {
                                        if (group.MemberList[l].ToString() == vmat.Name) {
                                            m_ParentModel.NewXLPLinearNonZero(group.GetBalanceEqn(m_ParentModel, index).Name, varData.Name, -1);
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        // Advances the period position once for every period, whether or not any
                        // coefficient was added.
                        ++index;
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Only a table named exactly "BUY" is reported; a replica under another name returns
        /// false.
        /// </summary>
        public override bool IsToValidationReport {
            get {
                if (TableName == "BUY") {
                    return true;
                } else {
                    return false;
                }
            }
        }
    }
}
