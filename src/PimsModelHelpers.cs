using System;
using System.Collections.Generic;
using System.Collections;

using System.Xml.Linq;
using System.Resources;
using System.IO;

using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        /// <summary>
        /// Returns a cached alias for the crude and suffix pair, or builds one that no other pair
        /// already uses. Example: "ABC" with "1" tries "ab1", then "aB1", then "aa1", "ab1", "ac1"
        /// and on through the next 100 characters from 'a'. The crude name needs at least two
        /// characters, since Substring(Length - 2) throws on a shorter one.
        /// </summary>
        public string bldCrudeAliases(string sCrude, string s1)
        {
            // The alias cache is created on first use, so every later call sees the aliases handed
            // out earlier.
            if (m_crudeAliases == null)
            {
                m_crudeAliases = new Dictionary<string, string>();
            }

            string aliasName = null;
            // The key is the joined crude and suffix, so asking again for the same pair always
            // returns the alias it got the first time.
            if (m_crudeAliases.ContainsKey(nameConcat(sCrude, s1)))
            {
                return m_crudeAliases[nameConcat(sCrude, s1)];
            }
            else
            {
                // First try: every character except the last, in lower case, plus the suffix, e.g.
                // "ABC" + "1" gives "ab1".
                string sCrudeX = sCrude.Substring(0, sCrude.Length - 1).ToLower() + s1;
                // Aliases have to be unique across all pairs, so a candidate that is already a
                // stored value is passed over.
                if (!m_crudeAliases.ContainsValue(sCrudeX))
                {
                    aliasName = sCrudeX;
                }
                else
                {
                    // Second try: the second-to-last character keeps its case, e.g. "ABC" + "1"
                    // gives "aB1", which differs from "ab1" only when that character is not lower
                    // case.
                    sCrudeX = sCrude.Substring(0, sCrude.Length - 2).ToLower() + sCrude.Substring(sCrude.Length - 2, 1) + s1;
                    if (!m_crudeAliases.ContainsValue(sCrudeX))
                    {
                        aliasName = sCrudeX;
                    }
                    else
                    {
                        sCrudeX = sCrude.Substring(0, sCrude.Length - 1).ToLower() + s1;
                        // Third try: the second-to-last character is replaced by 'a' + i for i
                        // from 0 to 99, which runs past 'z' into other character codes. If all of
                        // them are taken, aliasName stays null and null is cached for this pair.
                        for (int i = 0; i < 100; i++)
                        {
                            char c = 'a';
                            int k = (c + i);

                            c = (char)k;
                            sCrudeX = sCrude.Substring(0, sCrude.Length - 2).ToLower() + c.ToString() + s1;
                            if (!m_crudeAliases.ContainsValue(sCrudeX))
                            {
                                aliasName = sCrudeX;
                                break;
                            }
                        }
                    }
                }

                // The result is cached even when it is null, so the search is never repeated for
                // this pair.
                m_crudeAliases.Add(nameConcat(sCrude, s1), aliasName);
                return aliasName;
            }
        }

        /// 
        /// Generate gas plant
        /// 
        public void GenGasPlant()
        {
            // Builds a gas plant driver row in each submodel table named in GASPLANT, then lines
            // each driver row up with its mass or volume balance row.
            if (!HaveTable("GASPLANT"))
                return;

            PimsTable gpCoef = GASPLANT;    // GasPlant driver definition
            // The balance row prefix depends on the basis: Keys[42] on a volume basis and Keys[45]
            // otherwise.
            string cGPMassBal = Keys[42];
            if (!Settings.VolumeBasis)
                cGPMassBal = Keys[45];

            // Holds the table name of the previous row, so GetTable runs only when the table name
            // changes between consecutive rows.
            string pretable = "";           // Store name of table when it adds new row

            PimsTable tm = null;            // Stores the table object
            PimsTableRow tmRow = null;      // Store the row we are adding to the table
            foreach (PimsTableRow row in gpCoef.Rows)
            {
                // Rows that name no target table are skipped.
                if (row.Field[1] == null)
                    continue;

                if (row.Field[1] != pretable)
                {
                    // Check for the change of new table 
                    pretable = row.Field[1];
                    tm = GetTable(pretable);
                    // When the table is missing, a warning is logged and pretable is cleared. The
                    // next row for the same table then looks it up again, so every such row adds
                    // another warning.
                    if (tm == null)
                    {
                        // mudule doesn't exit
                        PimsMessage msg = new PimsMessage("IDS_W631", new string[] { }, "", "", new string[] { pretable });
                        PimsSession.Singleton.PimsMessages.Add(msg);

                        pretable = "";   // Reset to ""
                        continue;        // Move to the next row
                    }
                }

                // Now I can assume we have the table object (tm)
                // Start adding data to this table
                foreach (PimsTableColumn column in gpCoef.Columns)
                {
                    // See if there is a driver setting
                    // Add this driver row,  XXX is my generated row name
                    if (row[column] != 1e+30)
                    {
                        string gpRowName = nameConcat("E", row.Field[0], column.Name);
                        tmRow = tm.AddRow(gpRowName);           // Create new GP driver row, ErowXXX

                        // Row text set by the user is kept. Only a row with empty text gets the
                        // default label.
                        if (tmRow.Text == "")
                            tmRow.Text = "Gas Plant Driver Row";
                    }

                    string reconRowName = nameConcat(cGPMassBal, column.Name);
                    // The balance row is the chosen prefix joined with the column name. When the
                    // target table has no such row, the driver row is left as it stands; a column
                    // with no driver entry has no driver row to line up.
                    PimsTableRow reconRow = tm.Rows[reconRowName];      // Get which row for balance

                    if (reconRow != null && row[column] != 1e+30)
                    {
                        foreach (PimsTableColumn c in tm.Columns)
                        {
                            double reconValue = reconRow[c];                // Recorded value in the recon row
                            double newValue = tmRow[c];

                            // A warning is logged when the driver and balance values are both
                            // entered and differ, or when only the driver has an entry.
                            if ((reconValue != 1e+30 && newValue != 1e+30 && reconValue != newValue)
                                || (reconValue == 1e+30 && newValue != 1e+30))
                            {
                                // Record found mismatch and this is a warning message
                                PimsMessage msg = new PimsMessage("IDS_W250", new string[] { tm.TableName }, "",
                                    "", new string[] { tm.TableName, c.Name, tmRow.Name, cGPMassBal });

                                PimsSession.Singleton.PimsMessages.Add(msg);

                            }   // If whether two numbers matches

                            // The balance row is what counts: every driver cell is overwritten
                            // with the balance value, including the 1e+30 "no entry" value.
                            tmRow[c] = reconValue;       // Replace the driver with what is specified in its balance row
                        }   // For each of the column in the GP driver table
                    }   // If the recon row doesn't existed
                }   // For each of the column in the GP driver sheet -- gpCoef
            }   // End of add GP driver table
        } // End of function

        /// 
        /// Generate User Column Pooling
        /// 
        public void GenUpool()  
        {
            string rowName = "";
            string rowText = "";
            string colName = "";

            // Builds one recursion submodel for each UPOOL column. Rows with no second field list
            // the pool's components, and rows of type "R" give initial property values. Each
            // property also gets a PGUESS entry.
            if (!HaveTable("UPOOL"))
                return;

            PimsTable upool = UPOOL;
            PimsTable pguess = PGUESS;
            PimsTable pcalc = PCALC;
            string mbProduct = Keys[42];
            if (!Settings.VolumeBasis)
                mbProduct = Keys[45];

            // The blending table supplies the template properties when no recursion rows are
            // given, so the method stops here when it is missing.
            PimsTable bblxx = GetTable("BLNXXX");   // Get the Model blending table
            if (bblxx == null)
                return;

            // Shared across all UPOOL columns, so each undeclared component is reported only once
            // per run.
            ArrayList componentsWithoutRecursionMessage = new ArrayList();

            foreach (PimsTableColumn i in upool.Columns) // Each tables to be linearized
            {
                PimsTableSubmodel sm = null;
                // The submodel name is "S" + the column name with its case changed, or the column
                // name in lower case when extended tags are on.
                string tableName = "S" + changeCase(i.Name, i.Name.Length);     // The result table name
                if (Settings.ExtendedTags)
                    tableName = i.Name.ToLower();

                ArrayList usedComponents = new ArrayList();
                ArrayList composition = new ArrayList();    // Record the recursions
                ArrayList values = new ArrayList();         // The result value of the recursion

                foreach (PimsTableRow j in upool.Rows) // Each composition for the column materials
                {
                    // Type 'B' means make of the material, Table 21
                    // Type 'R' means the recursion, PGUESS 
                    if ((j.Field[1] == null) && (j[i] != 1e+30))
                    {
                        colName = j.Name;
                        if (m_Tags.Materials(colName) == null)  // Check Tag not definition
                        {
                            // Material not declared ...
                            if (!componentsWithoutRecursionMessage.Contains(colName))
                            {
                                // It has not been recorded
                                PimsMessage msg = new PimsMessage("IDS_W759", new string[] { "UPOOL" },
                                    colName, "", new string[] { colName, "UPOOL" });
                                PimsSession.Singleton.PimsMessages.Add(msg);
                                componentsWithoutRecursionMessage.Add(colName);
                            }
                        }
                        else
                        {
                            // Add a new column for each of the component for linearization
                            if (usedComponents.Count == 0)      // When first component add a table
                            {
                                // An existing table with the same name is reported as an error,
                                // but creation still goes ahead.
                                if (HaveTable(tableName))
                                {
                                    PimsMessage msg = new PimsMessage("IDS_E496", new string[] { }, "", "", new string[] { tableName });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                }

                                sm = CreateSubmodelTable(tableName, "User Pooling");
                                sm.Description = "UPOOL Recursion Table " + tableName;
                                sm.SetAttributes();
                            }

                            usedComponents.Add(colName);
                            PimsTableColumn newCol = sm.AddColumn(colName);     // Create new column which represents the colName !!!

                            // Add a composition row
                            rowName = nameConcat(mbProduct, colName);
                            rowText = "Component " + colName;

                            PimsTableRow langRow = sm.AddRow(rowName, rowText);     // Composition row generated
                            // Composition row for each component: coefficient 1 on its own column.
                            langRow[colName] = 1;

                            // The component now counts as consumed by this submodel, which is
                            // recorded on its material tag.
                            m_Tags.Materials(colName).TagType = MaterialType.Submodel;    // Material is blocked
                            m_Tags.Materials(colName).TagMap[2] |= MaterialUsage.Consumed;
                            m_Tags.Materials(colName).Consumed.Add(sm.TableName);

                        }   // Check for Tag
                    } // Type "B"
                }  // j for each row

                // If there is at least one component in the LP table
                //      Do the recursions
                if (usedComponents.Count != 0)
                {
                    colName = i.Name;       // Column Name is zzzzzz
                    rowName = nameConcat(mbProduct, colName);                    // Row Name Zcomposition_zzzzzz
                    rowText = "Pool " + colName;                                // Row Text
                    PimsTableRow rloss = sm.AddRow(rowName, rowText);

                    rowName = nameConcat("RBAL", colName);   // The recursion balance row Name RBAL+colName
                    rowText = "Pool Balance for " + colName; // The recursion balance row Text
                    PimsTableRow rbalance = sm.AddRow(rowName, rowText);

                    // At this point sm only holds component columns, so the pool row and the
                    // balance row get -1 on each component and nothing on the pool column added
                    // below.
                    foreach (PimsTableColumn c in sm.Columns)
                    {
                        rloss[c] = -1;
                        rbalance[c] = -1;
                    }

                    PimsTableColumn newColumn = sm.AddColumn(colName);           // Create a column for the recursion balance
                    // The pool column is given +1 only in its balance row, which balances it
                    // against the -1 component entries.
                    rbalance[colName] = 1;

                    // Type the tag for the recursive component
                    m_Tags.Materials(colName).TagType = MaterialType.Submodel;
                    // The pool material counts as produced by this submodel.
                    m_Tags.Materials(colName).TagMap[2] |= MaterialUsage.Produced;
                    m_Tags.Materials(colName).Produced.Add(sm.TableName);

                    // Populate the recursions
                    foreach (PimsTableRow recursion in upool.Rows)   // Each recursion (R)
                    {
                        // Recursion rows are type "R", with the property name in the second field
                        // and an entered value.
                        if ((recursion.Field[0] == "R")
                          && (recursion.Field[1] != null)
                          && (recursion[i] != 1e+30))
                        {
                            composition.Add(recursion.Field[1]);
                            values.Add(recursion[i]);
                        }
                    } // For each table row

                    // If no recursion is provided, build a standard table
                    if (composition.Count == 0)
                    {
                        ArrayList templateStr = new ArrayList();
                        foreach (PimsTableColumn c in pguess.Columns)
                        {
                            templateStr.Add(c.Name);
                        }

                        foreach (PimsTableColumn c in bblxx.Columns)
                        {
                            if (!templateStr.Contains(c.Name))
                                templateStr.Add(c.Name);
                        }

                        // Now check the validities of the composition
                        foreach (string j in templateStr)
                        {
                            PimsTableColumn scol = bblxx.Columns[j];
                            PimsTableColumn pcol = pcalc.Columns[j];

                            // Only include it if all components will use the same property
                            bool isValidComposition = true;

                            // Compositions
                            foreach (string cName in usedComponents)
                            {
                                // Check if this particular component (cName) has this recursion value (j)
                                PimsTableRow srow = bblxx.Rows[cName];  // Row for recursion

                                bool foundRecursion = false;

                                // A registered recursion for this property and component counts as
                                // a value. Otherwise the blending table cell is checked.
                                foundRecursion = GetRecursion(j, cName) != null;
                                if (!foundRecursion) // if not found in the list check the main table
                                {
                                    if (scol != null && srow != null)
                                        foundRecursion = !(bblxx[srow, scol] == 1e+30);
                                }

                                // If the component still has no value, PCALC rows whose first
                                // field is this component point to other streams, and a value on
                                // any of those streams counts.
                                if (!foundRecursion && pcol != null)
                                {
                                    foreach (PimsTableRow prow in pcalc.Rows)
                                    {
                                        if (prow.Field[0] == cName && prow[pcol] != 1e+30)
                                        {
                                            srow = bblxx.Rows[prow.Field[1]];
                                            foundRecursion = GetRecursion(j, prow.Field[1]) != null;
                                            if (!foundRecursion) // if not found in the list check the main table
                                            {
                                                if (scol != null && srow != null)
                                                    foundRecursion = !(bblxx[srow, scol] == 1e+30);
                                            }

                                            // exit the loop if found
                                            if (foundRecursion)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }

                                // if it is still not found, it is not a valid property for at
                                // least one component, so exit the loop
                                if (!foundRecursion)
                                {
                                    isValidComposition = false;
                                    break;
                                }
                            }

                            // Properties found this way get the placeholder 999 as their initial
                            // value, so composition and values stay index-aligned.
                            if (isValidComposition)
                            {
                                composition.Add(j);
                                values.Add(999d);  // pair up with value
                            }
                        }   // Compositions
                    }   // No initial recursions provided


                    // One recursion row per property: -999 on every component column and 999 on
                    // the pool column.
                    foreach (string j in composition)
                    {

                        rowName = nameConcat("R", j, colName);
                        rowText = "Recursion balance property " + j;
                        PimsTableRow r = sm.AddRow(rowName, rowText);
                        foreach (PimsTableColumn k in sm.Columns)
                        {
                            if (k.Name != colName)
                                r[k.Name] = -999;
                            else
                                r[k.Name] = 999;
                        }

                        // AddColumn and AddRow are used here to fetch the PGUESS cell whether or
                        // not it exists yet.
                        PimsTableColumn pColumn = pguess.AddColumn(j);
                        PimsTableRow pRow = pguess.AddRow(colName);
                        // IndexOf returns the first match, so if one property is listed twice,
                        // both rows use the first value.
                        double value = (double)values[composition.IndexOf(j)];
                        // A value the user already entered in PGUESS is never overwritten.
                        if (pRow[pColumn] == 1e+30)
                        {
                            pRow[pColumn] = value;
                        }
                    }  // For each j in Compostiion

                    // The remark and separator rows go ahead of the per-property rows.
                    rowName = nameConcat("P", colName, "REM");      // Property Remark row PcolName_REM
                    rowText = "Properties for " + colName;
                    PimsTableRow rp = sm.AddRow(rowName, rowText);
                    rowName = nameConcat("P", colName, "R01");      // Property Remark row PcolName_R01
                    rowText = "===============";
                    PimsTableRow rps = sm.AddRow(rowName, rowText);

                    foreach (string j in composition)
                    {
                        rowName = nameConcat("P", j, "AVG");
                        rowText = "  " + j;
                        // Property rows are "P" + property + "AVG", with 999 on the pool column
                        // only.
                        PimsTableRow p = sm.AddRow(rowName, rowText);
                        p[colName] = 999;
                    }

                }// Only if we have composition

            } // I each tables LP Column definition

        }   // GenUpool

        /// 
        /// Account for virtual pooling
        /// 
        public void GenVpool()
        {
            // Sets up virtual pooling. It checks VPOOL, moves control rows into VPNOT, normalises
            // each pool's shares to 100, and builds the recursion submodel with its PGUESS values
            // and blend bounds.
            if (!HaveTable("VPOOL"))
                return;

            // No rows in VPOOL table, do nothing
            PimsTable vpools = VPOOL;
            if (vpools.Columns.ColumnList.Count == 0 || vpools.Rows.RowList.Count == 0)
                return;

            PimsTable pguess = PGUESS;
            PimsTable scale = SCALE;
            PimsTableColumn pcolSCALE = null;
            // The SCALE column is used only when the SCALE table is actually present.
            if (HaveTable(scale.TableName))
            {
                pcolSCALE = scale.Columns["SCALE"];
            }

            // MIN and MAX rows are added to BLNXXX here. Each pooled alias gets bounds of 0 and
            // 100 further down; without a BLNXXX table no bounds are written.
            PimsTable m = GetTable("BLNXXX");
            PimsTableRow m1 = m?.AddRow("MIN");
            PimsTableRow m2 = m?.AddRow("MAX");

            bool newVP = false;
            // Check for Vp Tag Problem, also handle old version VP (SELL/S/B)
            foreach (PimsTableRow vpRow in vpools.Rows)
            {
                // SELL, S and B rows in the first field are control rows rather than crudes, and
                // finding any of them triggers the VPNOT split below. Other row names that fail
                // caseAble only produce a warning.
                if ((vpRow.Field[0] == "SELL") || (vpRow.Field[0] == "S") || (vpRow.Field[0] == "B"))
                    newVP = true;
                else if (!caseAble(vpRow.Name, vpRow.Name.Length))
                {
                    // Check for key
                    PimsMessage msg = new PimsMessage("IDS_W659", new string[] { vpools.TableName },
                        "", "", new string[] { vpRow.Name });
                    PimsSession.Singleton.PimsMessages.Add(msg);
                }
            }

            if (newVP)
            {
                // Need to preprocess the VPOOL to new VP scheme, and create a special vpnot table

                PimsTable vpnot = vpools.ReplicateTableSchemaOnly("VPNOT");
                m_Tables.Add(vpnot);

                foreach (PimsTableRow vpRow in vpools.Rows)
                {
                    if ((vpRow.Field[0] == "SELL") || (vpRow.Field[0] == "S") || (vpRow.Field[0] == "B"))
                    {
                        // A "B" row goes into VPNOT as "S" + the lower-case second field, with its
                        // values copied from VPOOL. SELL and S rows are copied as they are.
                        if (vpRow.Field[0] == "B")
                        {
                            // Do the thing, correct the group, information available
                            string vpColName = vpRow.Field[1].ToLower();
                            string vpRowNameNew = nameConcat("S", vpColName);
                            string vpRowTxtNew = vpRow.Text;

                            PimsTableRow vpRowNew = vpnot.AddRow(vpRowNameNew, vpRowTxtNew);
                            foreach (PimsTableColumn pc in vpools.Columns)
                            {
                                vpnot[vpRowNew.Name, pc.Name] = vpools[vpRow, pc];
                            }
                        }
                        else
                        {
                            PimsTableRow vpRowNew = vpnot.AddRow(vpRow);
                        }

                        // Control rows are only marked in the loop and removed after it, so the
                        // collection being enumerated does not change during enumeration.
                        vpRow.MarkRowForDelete = true;

                    }   // If it is vpRow
                } // foreach vpool row

                // Remove the Vpool rows, previously transfrerred to NOT
                vpools.ClearDeletedRows();

            }   // Preprocess new VP


            // Check for crudes isn't in PITI
            foreach (PimsTableRow row in vpools.Rows)
            {
                // Crudes without a material tag are dropped with a warning, so all later steps
                // only see declared materials.
                if (m_Tags.Materials(row.Name) == null)
                {
                    row.MarkRowForDelete = true;
                    // Material not declared ...
                    PimsMessage msg = new PimsMessage("IDS_W907", new string[] { }, "", "", new string[] { row.Name });
                    PimsSession.Singleton.PimsMessages.Add(msg);
                }
            }
            // Remove not know materials
            vpools.ClearDeletedRows();

            // Check for each row only one input is allowed
            foreach (PimsTableRow row in vpools.Rows)
            {
                // Each crude may have an entry in only one pool column. More than one entry is
                // logged as an error, but the row is kept.
                int count = 0;
                foreach (PimsTableColumn col in vpools.Columns)
                {
                    if (row[col] != 1e+30)
                        count++;
                }

                if (count > 1)
                {
                    PimsMessage msg = new PimsMessage("IDS_E513", new string[] { "VPOOL" },
                        "", "", new string[] { row.Name });
                    PimsSession.Singleton.PimsMessages.Add(msg);
                }
            }

            // Check for each codes used in VPOOL is not in PITI
            foreach (PimsTableColumn col in vpools.Columns)
            {
                // Pool column names must not be declared materials.
                if (m_Tags.Materials(col.Name) != null)
                {
                    PimsMessage msg = new PimsMessage("IDS_E515", new string[] { "VPOOL" },
                        "", "", new string[] { col.Name });
                    PimsSession.Singleton.PimsMessages.Add(msg);
                }
            }

            // Check whether intermediate stream is crude
            if (HaveTable(PINV.TableName))
            {
                foreach (PimsTableRow row in vpools.Rows)
                {
                    // A VPOOL crude must not also appear in PINV.
                    if (PINV.Rows[row.Name] != null)
                    {
                        PimsMessage msg = new PimsMessage("IDS_E512", new string[] { "VPOOL" },
                            "", "", new string[] { row.Name });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                }
            }

            // Generate submodel table
            string svplName = "Svpl";
            if (Settings.ExtendedTags)
                svplName = "vpl";

            // An existing table with this name is reported, but creation still goes ahead.
            if (HaveTable(svplName))
            {
                PimsMessage msg = new PimsMessage("IDS_E525", new string[] { }, "", "", new string[] { svplName });
                PimsSession.Singleton.PimsMessages.Add(msg);
            }

            PimsTableSubmodel pimsSM = CreateSubmodelTable(svplName, "Virtual Pooling");
            pimsSM.Description = "VPOOL Recursion Table " + svplName;
            pimsSM.SetAttributes();

            // Generate new columns
            foreach (PimsTableColumn vpool in vpools.Columns)
            {
                int nn = 0;
                double total = 0;
                foreach (PimsTableRow row in vpools.Rows)
                {
                    // For every entered share, a driver row "E" + alias + pool gets -1 on the
                    // crude's column, and the shares are added up for normalising.
                    if (vpools[row, vpool] != 1e+30)     // the value entered
                    {
                        nn++;
                        total = total + vpools[row, vpool];
                        PimsTableColumn pvColumn = pimsSM.AddColumn(row.Name);
                        string sname = row.Name;
                        // The alias is the crude name with its case changed, or "LC_" + the name
                        // when extended tags are on. The same rule applies in the later methods.
                        string aname = changeCase(sname, sname.Length);
                        if (Settings.ExtendedTags)
                            aname = "LC_" + sname;

                        string colName = nameConcat("E", aname, vpool.Name);
                        string colText = "Driver " + aname + " in " + vpool.Name;
                        PimsTableRow erow = pimsSM.AddRow(colName, colText);

                        pimsSM[erow, pvColumn] = -1;

                        if (pcolSCALE != null)  // If SCALE is available
                        {
                            PimsTableRow rowSCALESname = scale.Rows[sname]; // new
                            PimsTableRow rowSCALEAname = scale.Rows[aname]; // old

                            // When SCALE has the crude under only one of its two names, the
                            // entered scale value is copied to the missing name so both names
                            // resolve.
                            if (rowSCALEAname != null && rowSCALESname == null)
                            {
                                if (scale[rowSCALEAname, pcolSCALE] != 1e+30)
                                {
                                    rowSCALESname = scale.AddRow(sname);
                                    scale[rowSCALESname, pcolSCALE] = scale[rowSCALEAname, pcolSCALE];
                                }
                            }
                            else if (rowSCALEAname == null && rowSCALESname != null)
                            {
                                if (scale[rowSCALESname, pcolSCALE] != 1e+30)
                                {
                                    rowSCALEAname = scale.AddRow(aname);
                                    scale[rowSCALEAname, pcolSCALE] = scale[rowSCALESname, pcolSCALE];
                                }
                            }
                        }

                    }   // row[col] == x - !!! Straight
                } // for each row in col

                // A column whose shares sum to zero is reported, and 100 is used as the divisor,
                // so the shares stay as entered.
                if (total == 0)
                {
                    PimsMessage msg = new PimsMessage("IDS_E520", new string[] { }, "", "", new string[] { vpool.Name });
                    PimsSession.Singleton.PimsMessages.Add(msg);
                    total = 100;  // Avoid div(0)
                }

                // The pool column and its balance row are only made for pool columns with at least
                // one crude.
                if (nn > 0)
                {

                    // Create one more column for logical constraint
                    PimsTableColumn poolCol = pimsSM.AddColumn(vpool.Name);

                    string rowName = nameConcat("RBAL", vpool.Name);
                    string rowText = "Recursion Bal " + vpool.Name;
                    PimsTableRow pbalRow = pimsSM.AddRow(rowName, rowText);

                    // Balance row: +1 on the pool column, and -1 on each member crude below.
                    pbalRow[vpool] = 1;

                    foreach (PimsTableRow row in vpools.Rows)
                    {
                        // Find out the guys
                        if (vpools[row, vpool] != 1e+30)
                        {
                            string sname = row.Name;
                            string aname = changeCase(sname, sname.Length);
                            if (Settings.ExtendedTags)
                                aname = "LC_" + sname;

                            rowName = nameConcat("R", aname, vpool.Name);
                            rowText = "Recursion " + aname + " in " + vpool.Name;
                            PimsTableRow prow = pimsSM.AddRow(rowName, rowText);
                            // Recursion row for each crude: -100 on the crude and 999 on the pool
                            // column.
                            pimsSM[prow.Name, row.Name] = -100;
                            pimsSM[prow.Name, vpool.Name] = 999;
                            pimsSM[pbalRow.Name, row.Name] = -1;

                            // Shares are rescaled to percentages and written back to VPOOL.
                            // Example: entries 30 and 10 (total 40) become 75 and 25.
                            double value = vpools[row, vpool] * 100 / total;
                            vpools[row, vpool] = value;

                            // Modify the generated PGUESS row
                            PimsTableRow pgRow = pguess.AddRow(vpool.Name);
                            PimsTableColumn pgCol = pguess.Columns[sname];
                            // A PGUESS value under the crude's own name is cleared, so only the
                            // alias column below carries it.
                            if (pgCol != null)
                            {
                                pguess[pgRow, pgCol] = 1e+30;
                            }
                            double pgValue = pguess[pgRow, pgCol];

                            PimsTableColumn pgColnew = pguess.AddColumn(aname);
                            pgRow = pguess.Rows[vpool.Name];
                            // The normalised share goes into PGUESS only when no value is already
                            // there.
                            if (pguess[pgRow, pgColnew] == 1e+30)    // Only when no value entered when RX line specified
                            {
                                pguess[pgRow, pgColnew] = value;
                            }

                            // Each alias is bounded from 0 to 100 in the MIN and MAX rows of
                            // BLNXXX.
                            if (m != null)
                            {
                                PimsTableColumn clColumn = m.AddColumn(aname);
                                m[m1, clColumn] = 0.0;
                                m[m2, clColumn] = 100;
                            }
                        }
                    }
                } // When have rows inputs in this column

            }  // With pooling definition
        } // Fun of GenVpool


        /// 
        /// Update initial values generate by LP-DATA code to account for the transfer 
        /// blending method
        /// 
        public void UpdPGUESS()
        {
            // For each crude unit with an assay table, fills the PGUESS energy row with the
            // normalised charge-weighted yields of cut types 3 and 34, adjusted by SWING.
            foreach (PimsCrudeUnit crudeTag in m_Tags.CrudeUnitTagList)
            {
                PimsTable assayTable = GetTable(crudeTag.ZAssay.TableName);
                if (assayTable != null)
                {
                    Dictionary<string, PimsCrudeCut> targetCutMap
                        = new Dictionary<string, PimsCrudeCut>();
                    Dictionary<string, PimsTableRow> rowMap = new Dictionary<string, PimsTableRow>();
                    foreach (PimsCrudeCut cTag in crudeTag.CrudeCuts)
                    {
                        // Only cut types 3 and 34 get an initial value.
                        if (cTag.CutType == 3 || cTag.CutType == 34)
                        {
                            targetCutMap[cTag.Name] = cTag;
                        }
                    }
                    for (int j = 0; j < assayTable.Rows.RowList.Count; j++)
                    {
                        PimsTableRow row = ((PimsTableRow)assayTable.Rows.RowList[j]);
                        // Yields come from the VBAL or WBAL rows whose suffix after four
                        // characters names a target cut. If both rows exist, whichever comes later
                        // in the table wins.
                        if (row.Name.StartsWith("VBAL", false, englishCulture) ||
                            (row.Name.StartsWith("WBAL", false, englishCulture)))
                        {
                            string cutName = row.Name.Remove(0, 4);
                            if (targetCutMap.ContainsKey(cutName))
                            {
                                rowMap[cutName] = row;
                            }
                        }
                    }

                    // The PGUESS row we wish to alter
                    PimsTable guessTable = PGUESS;
                    PimsTableRow targetRow = null;
                    // The first cut of type 2 picks the PGUESS row, named by segregateCut from the
                    // cut name and its pool number. Without such a cut or row, this unit is
                    // skipped.
                    foreach (PimsCrudeCut c in crudeTag.CrudeCuts)
                    {
                        int cType = c.CutType;
                        if (cType == 2)
                        {
                            // We have energy, use the name indentified by this
                            // cut's name and the blending pool number
                            int pNumber = c.PoolNumber;
                            string pName = segregateCut(c.Name, pNumber);
                            targetRow = guessTable.Rows[pName];
                            break;
                        }
                    }

                    if (targetRow != null)
                    {
                        Dictionary<string, double> valueMap = new Dictionary<string, double>();
                        List<string> cutNameList = new List<string>();
                        double totalValue = 0;
                        foreach (KeyValuePair<string, PimsCrudeCut> entry in targetCutMap)
                        {
                            PimsTableRow vwRow;
                            double scaledValue = 0;
                            if (rowMap.TryGetValue(entry.Key, out vwRow))
                            {
                                double blendSum = 0;
                                // Weighted average over charges with a positive value and an
                                // entered yield. Example: charges 2 and 1 with yields 10 and 40
                                // give (20 + 40) / 3 = 20.
                                foreach (PimsCrudeUnitTagValue tagValue in crudeTag.CrudeCharges)
                                {
                                    if (vwRow[tagValue.TagName] != 1e+30)
                                    {
                                        if (tagValue.TagValue > 0)
                                        {
                                            scaledValue += (vwRow[tagValue.TagName]
                                                * tagValue.TagValue);
                                            blendSum += tagValue.TagValue;
                                        }
                                    }
                                }
                                // Cuts with no usable charge get no value at all, and they are not
                                // set later either.
                                if (blendSum > 0)
                                {
                                    scaledValue = (scaledValue / blendSum);
                                    valueMap[entry.Key] = scaledValue;
                                    cutNameList.Add(entry.Key);
                                    totalValue += scaledValue;
                                }
                            }
                        }
                        // Values are scaled to sum to 1. Example: 20 and 30 become 0.4 and 0.6.
                        if (totalValue > 0)
                        {
                            foreach (string cName in cutNameList)
                            {
                                valueMap[cName] /= totalValue;
                            }
                        }
                        PimsTable swingTable = SWING;
                        if (swingTable.Rows.RowList.Count > 0 && valueMap.Count > 0)
                        {
                            // Swing moves are worked out from the values before any swing, so the
                            // order of SWING rows does not change the amounts moved.
                            Dictionary<string, double> valueMapCopy =
                                new Dictionary<string, double>(valueMap);
                            // Adjust the energy to account for redistribution from the swing table
                            foreach (PimsTableRow row in swingTable.Rows)
                            {
                                string leftCut = row.Field[0];
                                string rightCut = row.Field[1];
                                double swingValue = row[crudeTag.Name];
                                double leftVolume;
                                double rightVolume;
                                if (swingValue != 1e+30 &&
                                    valueMapCopy.TryGetValue(leftCut, out leftVolume) &&
                                    valueMapCopy.TryGetValue(rightCut, out rightVolume))
                                {
                                    // With a positive swing s, the left cut loses s times its
                                    // pre-swing value and the right cut gains that much. Example:
                                    // s = 0.5 and left 0.4 give left -0.2 and right +0.2. With a
                                    // negative swing, the right cut gains |s| times the left value
                                    // and the left cut keeps its value.
                                    if (swingValue > 0)
                                    {
                                        valueMap[leftCut] = valueMap[leftCut] - (swingValue * leftVolume);
                                    }
                                    valueMap[rightCut] = valueMap[rightCut] +
                                    (Math.Abs(swingValue) * leftVolume);
                                }

                            }
                        }
                        if (valueMap.Count > 0)
                        {
                            foreach (KeyValuePair<string, PimsCrudeCut> entry in targetCutMap)
                            {
                                int segregation = entry.Value.PoolNumber;
                                string columnName = segregateCut(entry.Key, segregation);
                                // Only cells that are empty or hold the 999 placeholder are
                                // overwritten, so values the user entered are kept.
                                // A target cut with no computed value is not in valueMap and
                                // keeps its cell.
                                double cutValue;
                                if (((targetRow[columnName] == 1e+30) ||
                                    (targetRow[columnName] == 999)) &&
                                    valueMap.TryGetValue(entry.Key, out cutValue))
                                {
                                    targetRow[columnName] = cutValue;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// 
        /// Generate the blending VBLEND code by *VPOOL().
        /// 
        public void GenVblend()
        {
            // For each specification material with a column in BLNMIX, builds a blend control
            // submodel with a penalised selector column for each crude in a pool.
            if (!HaveTable("VPOOL"))
                return;

            PimsTable vpools = VPOOL;
            double vpPenvalue = Settings.VPENALTY;
            PimsTable pimsVPNOT = GetTable("VPNOT");

            PimsTable spBkmxx = BLNMIX; // This is a special submodel share with GenVpool()

            string rowName;  // Row name for submodel table
            string rowText;  // Row text for submodel table
            PimsTableRow penRow = null;         // The submodel Penalty row

            // To record any problems the user may have made with the virtual pool inputs, this piece of code runs
            // several checks. The first checks to see if a user has entered a target for a material they haven't
            // also entered in as being used as VPOOL. The next checks to see if a user is requesting a specification 
            // they don't actually have in VBKMXX. The final check is a sanity check into the problem-
            // the number of crude they are pooling should match the number of parameters they have to steer. If they
            // don't match, an error message is generated.
            foreach (PimsMaterial m in Tags.MaterialList)
            {
                if (m.BlendType == BlendType.Specification)
                {
                    // The table and VPNOT row name is the material name with extended tags,
                    // otherwise "S" + the material name with its case changed.
                    string rowName2 = m.Name;
                    if (!Settings.ExtendedTags)
                        rowName2 = nameConcat("S", changeCase(m.Name, m.Name.Length));
                    PimsTableColumn col2 = spBkmxx.Columns[m.Name];
                    if (col2 != null)
                    {
                        PimsTableSubmodel pimsSM = null;
                        // Selector columns are numbered from 101 across all pools of this table,
                        // so two pools never share a selector name.
                        int selectorNumber = 100;

                        foreach (PimsTableColumn i in vpools.Columns)
                        {
                            // check to see if there are any columns in VPOOL without targets
                            bool found = false;

                            if (pimsVPNOT != null)
                            {
                                foreach (PimsTableRow j in pimsVPNOT.Rows)
                                {
                                    // A VPNOT entry of zero or less for this material and pool
                                    // excludes the pool. A 1e+30 cell is positive, so it does not
                                    // exclude it.
                                    if ((j.Name == rowName2) && (j[i.Name] <= 0.0))
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                            }

                            if (found == false)
                            {
                                // Check for mismatch
                                int poolMemberCount = 0;
                                foreach (PimsTableRow j in vpools.Rows)
                                {
                                    if (vpools[j, i] != 1e+30)
                                        poolMemberCount++;
                                }

                                // Counts the pool members that also have a BLNMIX value for this
                                // material. If some but not all members have one, an error is
                                // logged and the pool is skipped. If none do, it is skipped
                                // without a message.
                                int blendedMemberCount = 0;
                                foreach (PimsTableRow j in spBkmxx.Rows)
                                {
                                    if (spBkmxx[j, col2] != 1e+30)
                                    {
                                        // Check hte material usage
                                        PimsTableRow tmpRow = vpools.Rows[j.Name];
                                        if (tmpRow != null)
                                        {
                                            if (tmpRow[i] != 1e+30) // Make sure it is the virtual pool
                                                blendedMemberCount++;
                                        }
                                    }
                                }

                                //no solution available
                                if (blendedMemberCount != 0)
                                {

                                    if (blendedMemberCount != poolMemberCount)
                                    {
                                        PimsMessage msg = new PimsMessage("IDS_E012",
                                            new string[] { }, "", "", new string[] { m.Name, i.Name });
                                        PimsSession.Singleton.PimsMessages.Add(msg);
                                    }
                                    else
                                    {
                                        // Add the blending table on demand
                                        if (pimsSM == null)
                                        {
                                            // If a table with this name already exists, the error
                                            // is logged and the remaining pools for this material
                                            // are left out.
                                            if (HaveTable(rowName2))
                                            {
                                                PimsMessage msg = new PimsMessage("IDS_E525",
                                                    new string[] { }, "", "", new string[] { rowName2 });
                                                PimsSession.Singleton.PimsMessages.Add(msg);
                                                break;
                                            }
                                            else
                                            {

                                                pimsSM = CreateSubmodelTable(rowName2, "Blend " + m.Name);
                                                pimsSM.Description = "VPOOL Blend Control Table " + rowName2;
                                                pimsSM.SetAttributes();

                                                // Add a penalty row collector
                                                rowName = "Epenrow";
                                                rowText = "Penalty Collector row";
                                                // A single penalty collector row per table collects
                                                // -VPENALTY from every selector column.
                                                penRow = pimsSM.AddRow(rowName, rowText);
                                            }
                                        }

                                        PimsTableColumn col = pimsSM.AddColumn(i.Name);
                                        // No alias support
                                        rowName = nameConcat("E", i.Name, m.Name);
                                        rowText = "";
                                        PimsTableRow rowE = pimsSM.AddRow(rowName, rowText);
                                        pimsSM[rowE, col] = -1;

                                        // Selector columns are "x01", "x02" and so on.
                                        // Substring(1, 2) keeps the last two digits of the
                                        // three-digit number.
                                        foreach (PimsTableRow row in vpools.Rows)
                                        {
                                            if (vpools[row, i] != 1e+30)
                                            {
                                                selectorNumber = selectorNumber + 1;
                                                string jIdx = "x" + (selectorNumber.ToString()).Substring(1, 2);
                                                col = pimsSM.AddColumn(jIdx);
                                                pimsSM[penRow, col] = -vpPenvalue;
                                                rowName = nameConcat("G", changeCase(row.Name, row.Name.Length), m.Name);
                                                if (Settings.ExtendedTags)
                                                    rowName = nameConcat("G", "LC_" + row.Name, m.Name);
                                                rowE = pimsSM.AddRow(rowName);
                                                rowE[col] = 1;

                                                // Each "G" row links one selector column (+1) to the
                                                // pool column (-999).
                                                rowE[i.Name] = -999;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// 
        /// Setup the REALTIVE XX section code
        /// This is tricky code, read it carefully
        /// 
        public void UseVpool()
        {
            // For each enabled submodel that consumes every crude of a VPOOL column, adds a pool
            // driver, penalised selector columns and per-crude rows. It then links each pooled
            // crude to its SELL column in ROWS.
            if (!HaveTable("VPOOL"))
                return;

            PimsTable vpools = VPOOL;
            PimsTable rows = ROWS;
            PimsTable pimsVPNOT = GetTable("VPNOT");

            double vpPenvalue = Settings.VPENALTY;


            // We have to process the table column by column
            // Since we will update the table inplace, we could use not static collection any more
            foreach (PimsTableSubmodel pt in Submodels)
            {
                PimsTableSubmodel pimsSM = GetSubmodelTable(pt.TableName);
                if (!pimsSM.IsDisabled)
                {
                    // j starts at 100 once per submodel and keeps counting across all pool
                    // columns, so selector names never repeat within one submodel.
                    int j = 100;

                    foreach (PimsTableColumn i in vpools.Columns)
                    {
                        //Skip the columns that have crudes marked in the target table or set
                        //to be mixed at the highest octanes

                        bool found = false;       // Set FOUND as false
                        if (pimsVPNOT != null)
                        {
                            foreach (PimsTableRow row in pimsVPNOT.Rows)
                            {
                                // A VPNOT row named after this submodel with a value of zero or
                                // less excludes the pool here.
                                if (row.Name == pimsSM.TableName && row[i.Name] <= 0.0)
                                {
                                    found = true;
                                    break;
                                }
                            }
                        }  // When have VPNOT

                        if (found == false)
                        {
                            // Non "GPDEFVALUE" for this column 
                            int poolMemberCount = 0;
                            foreach (PimsTableRow row in vpools.Rows)
                            {
                                if (row[i] != 1e+30)
                                    poolMemberCount++;
                            }

                            // Non "GPDEFVALUE" for this column 
                            int consumedMemberCount = 0;
                            foreach (PimsTableRow row in vpools.Rows)
                            {
                                if (row[i] != 1e+30)
                                {
                                    // VPOLL/VP/VB
                                    PimsTableColumn tmpCol = pimsSM.Columns[row.Name];
                                    if (tmpCol != null)
                                    {
                                        foreach (PimsTableRow tmpRow in pimsSM.Rows)
                                        {
                                            // A crude counts as consumed when a positive cell sits
                                            // in a row whose first field is one of the two balance
                                            // prefixes and whose second field is the crude name.
                                            if (pimsSM[tmpRow, tmpCol] != 1e+30 && pimsSM[tmpRow, tmpCol] > 0.0)
                                            {
                                                // Find a key parts
                                                if ((tmpRow.Field[0] == Keys[42] || tmpRow.Field[0] == Keys[45])
                                                    && tmpRow.Field[1] == row.Name)
                                                {
                                                    consumedMemberCount++;
                                                } // If it is my generated
                                            } // Value non zero
                                        } // For each tmpRow 
                                    } // Yes test for the relavent rows
                                } // [i] non gpdefvalue
                            } // For each val 

                            if (consumedMemberCount != 0)
                            {
                                // Consumption has to be all or nothing: a submodel that takes only
                                // some of a pool's crudes gets an error and no generated rows.
                                if (consumedMemberCount != poolMemberCount)
                                {
                                    // Pooling choice no given on one of column
                                    PimsMessage msg = new PimsMessage("IDS_E283",
                                        new string[] { }, "", "", new string[] { pimsSM.TableName, i.Name });
                                    PimsSession.Singleton.PimsMessages.Add(msg);
                                }
                                else  // When equal number, normal situation
                                {
                                    //------------------ Begin of one submodel -----------------------
                                    // Generate penalty related row, indpendent add row
                                    string rowName = "Epenrow";
                                    string rowText = "Penalty Collector";
                                    // Epenrow is added for each qualifying pool. AddRow is relied
                                    // on to return the existing row when it is called again.
                                    PimsTableRow rowe = pimsSM.AddRow(rowName, rowText);

                                    PimsTableColumn col = pimsSM.Columns[i.Name];
                                    // A column already named after the pool is reported, and
                                    // nothing more is built for it.
                                    if (col != null)
                                    {
                                        PimsMessage msg = new PimsMessage("IDS_E282_1",
                                            new string[] { pimsSM.TableName }, "", "",
                                            new string[] { pimsSM.TableName, i.Name });
                                        PimsSession.Singleton.PimsMessages.Add(msg);

                                    } // Not proper code, if run fine won't execute
                                    else
                                    {
                                        col = pimsSM.AddColumn(i.Name);
                                        string pMMRowName = pimsSM.TableName;
                                        // Without extended tags, the first character of the table
                                        // name is dropped, e.g. "Sabc" becomes "abc".
                                        if (!Settings.ExtendedTags)
                                            pMMRowName = pMMRowName.Substring(1);

                                        rowName = nameConcat("E", i.Name, pMMRowName);
                                        PimsTableRow pMMRow = pimsSM.Rows[rowName];
                                        if (pMMRow != null)
                                        {
                                            PimsMessage msg = new PimsMessage("IDS_E282_2",
                                                new string[] { pimsSM.TableName }, "", "",
                                                new string[] { pimsSM.TableName, rowName });
                                            PimsSession.Singleton.PimsMessages.Add(msg);
                                        }
                                        else
                                        {
                                            rowText = "Driver for Pool " + i.Name;
                                            pMMRow = pimsSM.AddRow(rowName, rowText);
                                            pMMRow[i.Name] = -1;

                                            string vxTemp = "";
                                            foreach (PimsTableRow row in vpools.Rows)
                                            {
                                                if (row[i] != 1e+30)
                                                {
                                                    //------------Construct private pooling XV01234
                                                    //------------from [xc][1-4]1,[d-l][1-4]2, etc
                                                    //------------Not bug, character varial can't cross 99 limit
                                                    j++;
                                                    // Selector names are a letter plus the last two
                                                    // digits of j. Example: j = 101 gives 120 + 1 - 1 =
                                                    // 'x', so "x01". j = 201 gives "y01". From 300 on,
                                                    // the letter comes from 97 + floor(j / 100) - 1, so
                                                    // j = 301 gives "c01".
                                                    if (j < 300)
                                                    {
                                                        vxTemp = Convert.ToString(Convert.ToChar(120 + (int)Math.Floor((double)j / 100) - 1));
                                                    }
                                                    else
                                                    {
                                                        vxTemp = Convert.ToString(Convert.ToChar(97 + (int)Math.Floor((double)j / 100) - 1));
                                                    }

                                                    vxTemp += j.ToString().Substring(1, 2);

                                                    // There could be more than 8 crudes in the VPOOL table,
                                                    // check if this column already exists, it shouldn't
                                                    PimsTableColumn pMMColVp = pimsSM.Columns[vxTemp];
                                                    // An existing selector name is reported and this
                                                    // crude is skipped, so every clash gets reported.
                                                    if (pMMColVp != null)
                                                    {
                                                        PimsMessage msg = new PimsMessage("IDS_E282_1",
                                                            new string[] { pimsSM.TableName }, "", "",
                                                            new string[] { pimsSM.TableName, vxTemp });
                                                        PimsSession.Singleton.PimsMessages.Add(msg);

                                                        continue;  // go on to report all the errors
                                                    }

                                                    pMMColVp = pimsSM.AddColumn(vxTemp);

                                                    // Driver of XXX
                                                    rowe[pMMColVp] = -vpPenvalue;                    // Penalty 
                                                    string pName = changeCase(row.Name, row.Name.Length);   // Change the name
                                                    if (Settings.ExtendedTags)
                                                        pName = "LC_" + row.Name;
                                                    rowName = nameConcat("E", pName, i.Name);
                                                    PimsTableRow rowE1 = pimsSM.AddRow(rowName);
                                                    // "E" + alias + pool: +1 on the crude column. The
                                                    // pool driver row also gets +1 for that crude.
                                                    rowE1[row.Name] = 1;               // Material
                                                    pMMRow[row.Name] = 1;              // Driver pointer OK

                                                    // Sum of crudes in upstream unit
                                                    rowName = nameConcat("G", pName, pMMRowName);
                                                    // "G" + alias + submodel: 100 on the crude, -999 on
                                                    // the pool and +1 on the selector. The penalty is
                                                    // set a second time to the same value.
                                                    PimsTableRow rowE2 = pimsSM.AddRow(rowName);
                                                    rowe[pMMColVp] = -vpPenvalue;       // Panelty for pooling
                                                    rowE2[row.Name] = 100;                 // Sum of this crude be within definintion
                                                    rowE2[i.Name] = -999;                  // Shut all others off
                                                    rowE2[pMMColVp] = 1;                   // Driver for this crude

                                                } // Check for 

                                            } // For each row - pooling sources pairs                            


                                        } // WELL - check for driver XThe driver should be XXXX could get XV1201?

                                    } // Not know what curious

                                } // Sanity check

                            } // End Real work ..

                            //------------------End of one submodel
                        } // Inquear

                    } // For each unit

                } // Disabled

            }// For each Submodel

            // Now check to make sure that each material being pooled in span
            // has a non-zero target
            PimsTable pimsSELL = SELL;
            PimsTableRow sellRow = null;
            PimsTableRow pimsVPNOTRow = null;
            if (pimsVPNOT != null)
            {
                // The VPNOT "SELL" row can exclude a pool column from the SELL linking below when
                // its value is zero or less.
                pimsVPNOTRow = pimsVPNOT.Rows["SELL"];
            }
            foreach (PimsTableColumn k in vpools.Columns)
            {
                int poolMemberCount = 0;
                int targetedMemberCount = 0;

                foreach (PimsTableRow row in vpools.Rows)
                {
                    if (row[k] != 1e+30)
                    {
                        if (pimsVPNOTRow != null && pimsVPNOTRow[k] <= 0.0)
                        {
                            continue;
                        }
                        else
                        {
                            poolMemberCount++;
                        }

                        sellRow = pimsSELL.Rows[row.Name];
                        if (sellRow != null)
                        {
                            bool found = true;
                            foreach (PimsPeriod period in Tags.PeriodTagList)
                            {
                                // PeriodContext is set for each period before MAX and FIX are
                                // read, so both resolve per period. FIX replaces MAX when it has
                                // an entry.
                                PeriodContext = period;
                                double target = sellRow.MAX;
                                double fix = sellRow.FIX;
                                if (fix != 1e+30)
                                {
                                    target = fix;
                                }
                                // A zero target in any period gives a warning, and the crude is
                                // not counted as having a target.
                                if (target == 0)
                                {
                                    found = false;
                                    PimsMessage msg = new PimsMessage("IDS_W603",
                                                new string[] { }, "", "", new string[] { sellRow.Name, k.Name, period.Name});
                                    PimsSession.Singleton.PimsMessages.Add(msg);

                                }
                            }
                            if (found)
                            {
                                targetedMemberCount++;
                            }
                        }

                    }
                }

                if (targetedMemberCount != 0)
                {
                    // Links are made only when every counted crude has a nonzero target in every
                    // period. Otherwise an error is logged with both counts.
                    if (targetedMemberCount != poolMemberCount)
                    {
                        // Might be workable
                        PimsMessage msg = new PimsMessage("IDS_E608", new string[] { }, "", "",
                            new string[] { targetedMemberCount.ToString(), poolMemberCount.ToString(), k.Name });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                    else // Normal situation 
                    {
                        foreach (PimsTableRow j in vpools.Rows)
                        {
                            if (j[k] != 1e+30)
                            {
                                if (pimsVPNOTRow != null && pimsVPNOTRow[k] <= 0.0)
                                {
                                    continue;
                                }

                                sellRow = pimsSELL.Rows[j.Name];
                                if (sellRow != null)
                                {
                                    string aname = changeCase(j.Name, j.Name.Length);
                                    if (Settings.ExtendedTags)
                                        aname = "LC_" + j.Name;

                                    string rown = nameConcat("E", aname, k.Name);
                                    rows.AddRow(rown);

                                    string rowName = nameConcat("SELL", j.Name);

                                    // The ROWS link to the SELL column is only made for non-global
                                    // models. The "E" row is added either way.
                                    if (! MainModel.IsGlobal)
                                    {
                                        // Extension - Check dynamic column
                                        rows.AddColumn(rowName);

                                        PimsMaterial crude = Tags.Materials(j.Name);
                                        double vtw = Settings.XVTW;
                                        if (crude != null)
                                        {
                                            if (crude.IsGas)
                                                vtw = Settings.GVTW;
                                        }

                                        // On a volume basis with ISell of zero or less, the link
                                        // uses the crude's VTW when it has no SPG recursion. With
                                        // a recursion, it writes 777 on the SELL column and the
                                        // gas or crude setting on the recursion's XLP variable
                                        // column. In all other cases the coefficient is 1.
                                        if (Settings.VolumeBasis && crude.ISell <= 0)
                                        {
                                            PimsRecursion r = GetRecursion("SPG", j.Name);
                                            if (r == null)
                                            {
                                                rows[rown, rowName] = crude.VTW;
                                            }
                                            else
                                            {
                                                XLPVariable tempVariable = r.GetXlpVar(this, 0);
                                                rows[rown, rowName] = 777;
                                                rowName = tempVariable.Name;        // Update with the sell name

                                                // Extension - Check dynamic column
                                                rows.AddColumn(rowName);
                                                rows[rown, rowName] = vtw;        // Special case ..
                                            }
                                        }
                                        else
                                        {
                                            rows[rown, rowName] = 1;
                                        }
                                    }
                                }

                            } // Turn on this guy into this column

                        } // For each row (crude) in this virtual pool column

                    }// Sanity check for the VPOOL inputs

                }// If guys are found ...
            } // For each column

            // Now at the end, after logic has been setup, clear the period context - no longer needed!!!
            this.periodContext = null;

        } // File (UseVpool).

    } // Class
} // Namespace
