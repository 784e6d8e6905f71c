/*
 * Turns PROCLIM limits into extra constraint rows inside each enabled submodel. When a PENALTY is
 * given, it also adds penalty rows and columns to the ROWS table, and hands any penalty no
 * submodel used to a second pass over ROWS. ProcessSubmodels rebuilds the Submodels list from the
 * SUBMODS table, converting plain tables into submodel tables, and ProcessLimits walks that same
 * list. The other members report which recursion modes the input asks for, check that each model
 * type has the tables it needs, and mark recursed and ABML-related qualities before bounds are
 * built. ProcessLimits and the penalty pass set the model's PeriodContext per period and clear it
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belnelia.SupplyChain.PIMS.PimsModelData.Collections;
using BelneLia.Psc.PimsModelContainer;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        /* Process proclim data 
         * This method performs the steps for translation of PROCLIM rows/columns into separate ROWS/COLUMNS 
         * that will then be sent for solving.
         * The user-specified PROCLIM tags are never modified (apart from opening the file)
         */
        public void ProcessLimits()
        {
            // Works on the live PROCLIM and ROWS tables. It returns before changing anything when
            // PROCLIM is absent or there is no SUBMODS table, so a model without submodels gets no
            // limit rows and no penalty pass at all.
            PimsTable procLim = this.PROCLIM;
            PimsTable rows = this.ROWS;

            PimsTableRow freeRow;
            PimsTableRow emaxRow;
            PimsTableRow eminRow;

            // Holds each PROCLIM row that has a PENALTY. A row is removed once a submodel match
            // has built its penalty columns, and whatever remains at the end goes to
            // ProclimPenaltiesInROWS. Only the keys are read; the bool values play no part.
            Dictionary<PimsTableRow, bool> ProclimPenaltiesNotUsedInSubmodels = new Dictionary<PimsTableRow, bool>();

            if (procLim == null || (! this.HaveTable("SUBMODS")))
                return;  // No problem limits, go with normal processing

            freeRow = null;
            emaxRow = null;
            eminRow = null;

            // The REPORT column added to PROCLIM is filled in below and works as the on/off switch
            // for each limit row, since later matching accepts only rows with REPORT >= 0.
            PimsTableColumn frep = procLim.AddColumn("REPORT");
            PimsTableColumn freec = rows.AddColumn("FREE");

            // Create a dictionary containing the PROCLIM ROWS with Penalty costs, as they may be handled in the main model
            foreach (PimsTableRow pRow in procLim.Rows)
            {
                // A blank REPORT defaults to 1.0, so a limit row is active unless the user enters
                // a negative value. For example, REPORT -1 keeps the row out of both substitution
                // and metalbound matching.
                if (pRow[frep] == PimsTable.EMPTYVAL)
                    pRow[frep] = 1.0;

                // Rows enter the dictionary on PENALTY alone, whatever their REPORT. A penalised
                // row with a negative REPORT is never matched by a submodel, so it reaches the
                // second pass.
                if (pRow["PENALTY"] != PimsTable.EMPTYVAL)
                    ProclimPenaltiesNotUsedInSubmodels.Add(pRow, true);
            }

            // Each enabled submodel is scanned on its own, so one PROCLIM row can match rows in
            // several submodels and produce limit rows in each of them.
            foreach (PimsTableSubmodel submod in this.Submodels)
            {
                PimsTableSubmodel subm = GetSubmodelTable(submod.TableName);

                // Disabled submodels get no limit rows. A penalty that matches only disabled
                // submodels stays in the dictionary.
                if (subm.IsDisabled)
                    continue;

                // The loop below reads rows from this replicated table, while all new
                // ELIM/GLIM/LLIM and E/G/L rows are written into subm itself.
                PimsTable tempsub = subm.ReplicateTable(subm.TableName + "_copy");
                // Substituion, Lower Limits, Upper Limits sections 
                foreach (PimsTableRow sbsRow in tempsub.Rows)
                {
                    // Substitution Sections
                    if (sbsRow.SystemKey.Value == (this.Keys[48]))  // Substitution Rows
                    {
                        // Substitution rows are matched to PROCLIM rows by User tag, and a null
                        // tag never matches. PROCLIM is rescanned for each substitution row, so
                        // every substitution row carrying the tag repeats the AddRow calls and
                        // coefficient writes.
                        foreach (PimsTableRow procRow in procLim.Rows)
                        {
                            if (procRow[frep] >= 0.0 && procRow.User.Value != null &&
                            procRow.User.Value == sbsRow.User.Value)
                            {
                                // For a matched tag T, rows named from ELIM, GLIM and LLIM plus T
                                // are added to the submodel. Their coefficients are set in the
                                // column loop further down.
                                emaxRow = subm.AddRow(nameConcat("ELIM", procRow.User.Value));    // Create New Equality Rows
                                freeRow = subm.AddRow(nameConcat("GLIM", procRow.User.Value));    // Create New >= FREE Rows. These will be always free
                                eminRow = subm.AddRow(nameConcat("LLIM", procRow.User.Value));

                                // PENALTY is read once per match. EMPTYVAL means no penalty, and
                                // then only the three submodel rows are built.
                                double pcost = procRow["PENALTY"];

                                if (pcost != PimsTable.EMPTYVAL)
                                {
                                    // Epenrow in ROWS collects the penalty cost: each penalty
                                    // column created below gets -PENALTY in this row.
                                    PimsTableRow procrow = rows.AddRow("Epenrow");
                                    bool pflag = false;

                                    // Marks this penalty as handled inside a submodel.
                                    // Dictionary.Remove returns false without throwing when an
                                    // earlier match already removed the row.
                                    ProclimPenaltiesNotUsedInSubmodels.Remove(procRow);

                                    // PeriodContext is set to each period in turn before
                                    // procRow.MAX is read. pflag stops the search at the first
                                    // period with a MAX, so each match creates at most one GLIM
                                    // row and uLIM column, however many periods there are.
                                    foreach (PimsPeriod period in this.Tags.PeriodTagList)
                                    {
                                        this.PeriodContext = period;

                                        if (procRow.MAX != PimsTable.EMPTYVAL && ! pflag)
                                        {
                                            PimsTableRow epenr;
                                            PimsTableColumn epenc = null;

                                            //Upper limit penalties
                                            if (this.IsPeriodic)
                                            {
                                                // In a periodic model nameConcat gets an extra "."
                                                // argument for both the row and the column name;
                                                // otherwise the names come from the prefix and tag
                                                // alone.
                                                epenr = rows.AddRow(nameConcat("GLIM", procRow.User.Value, "."));
                                                epenc = rows.AddColumn(nameConcat("uLIM", procRow.User.Value, "."));
                                            }
                                            else
                                            {
                                                epenr = rows.AddRow(nameConcat("GLIM", procRow.User.Value));
                                                epenc = rows.AddColumn(nameConcat("uLIM", procRow.User.Value));
                                            }
                                            // Worked example: PENALTY 5 and a MAX in the first
                                            // period give GLIMT a 1.0 in column uLIMT and give
                                            // Epenrow -5.0 in that same column.
                                            epenr[epenc] = 1.0;
                                            procrow[epenc] = -pcost; ;
                                            pflag = true;
                                        }
                                    }
                                    // A penalty was given but no period had a MAX, so warning
                                    // IDS_W777 is queued with the row name and MAX.
                                    if (! pflag)
                                    {
                                        PimsMessage msg = new PimsMessage("IDS_W777", new string[] { "PROCLIM" }, sbsRow.Name, "", new string[] { sbsRow.Name, "MAX" });
                                        PimsSession.Singleton.PimsMessages.Add(msg);
                                    }

                                    // pflag is reset so the MIN pass makes its own first-hit
                                    // search over the periods.
                                    pflag = false;

                                    foreach (PimsPeriod period in this.Tags.PeriodTagList)
                                    {
                                        this.PeriodContext = period;
                                        if (procRow.MIN != PimsTable.EMPTYVAL && ! pflag)
                                        {
                                            PimsTableRow epenr = null;
                                            PimsTableColumn epenc = null;

                                            if (this.IsPeriodic)
                                            {
                                                epenr = rows.AddRow(nameConcat("LLIM", procRow.User.Value, "."));
                                                epenc = rows.AddColumn(nameConcat("dLIM", procRow.User.Value, "."));
                                            }
                                            else
                                            {
                                                epenr = rows.AddRow(nameConcat("LLIM", procRow.User.Value));
                                                epenc = rows.AddColumn(nameConcat("dLIM", procRow.User.Value));
                                            }
                                            // The lower side puts -1.0 on the LLIM row, the mirror
                                            // of the 1.0 on GLIM. With PENALTY 5, column dLIMT
                                            // gets -1.0 in LLIMT and -5.0 in Epenrow.
                                            epenr[epenc] = -1.0;
                                            procrow[epenc] = -pcost;
                                            pflag = true;
                                        }
                                    }
                                    if (! pflag)
                                    {
                                        PimsMessage msg = new PimsMessage("IDS_W777", new string[] { "PROCLIM" }, sbsRow.Name, "", new string[] { sbsRow.Name, "MIN" });
                                        PimsSession.Singleton.PimsMessages.Add(msg);
                                    }
                                    // Clearing PeriodContext stops later code from reading values
                                    // in the last period visited.
                                    this.PeriodContext = null;
                                }
                                foreach (PimsTableColumn prc in tempsub.Columns)
                                {
                                    // Only columns with a value in the substitution row
                                    // contribute. A column that IsFreeColumn reports as free,
                                    // checked with the submodel name prefixed to the column name,
                                    // gets no ELIM entry; every other column gets -1.0 there.
                                    if (sbsRow[prc] != PimsTable.EMPTYVAL)
                                    {
                                        // Fill a LHS, and 2 RHSs. RHS 1 , and RHS 2.
                                        if (this.IsFreeColumn(nameConcat(subm.TableName, prc.Name)) == false)
                                            emaxRow[prc] = -1.0;

                                        // Worked example: coefficient 0.3 in non-free column X
                                        // gives ELIM -1.0, GLIM -0.3 and LLIM -0.3 in X. If X is
                                        // free, only the GLIM and LLIM entries are written.
                                        freeRow[prc] = - sbsRow[prc];  // Negate the coefficients
                                        eminRow[prc] = - sbsRow[prc];
                                    }
                                }
                            }
                        }
                    }

                    else if (sbsRow.SystemKey.Value == this.Keys[62])  // Metalbound section
                    {
                        PimsTableRow rballRow, rRow;

                        // Need to process each LP_QUALITY row separately -> i.e spww, spss,
                        foreach (PimsTableRow procRow in procLim.Rows)
                        {
                            // Metalbound rows carry the quality in Field[1] and the material in
                            // Field[2]. A PROCLIM row matches when both equal its Quality and
                            // Material values, neither is null, and its REPORT is not negative.
                            if (procRow[frep] >= 0.0 && procRow.Quality.Value != null && procRow.Material.Value != null &&
                            procRow.Quality.Value == sbsRow.Field[1] && procRow.Material.Value == sbsRow.Field[2])
                            {
                                // We pluck the User defined Element value from the LP_QUALITY row, and 
                                // append it to the relevant RVALUE, and RVALUEBAL rows in metalbnd for EACH LOOP.

                                // 'R' is for Retrieving User Defined Metalbound Elements

                                emaxRow = subm.AddRow(nameConcat("E", procRow.Material.Value, procRow.Quality.Value));    // Create New Equality Rows
                                // The G and L names built here, prefix plus quality plus material,
                                // are the same names the penalty code below and
                                // ProclimPenaltiesInROWS build for this PROCLIM row.
                                freeRow = subm.AddRow(nameConcat("G", procRow.Quality.Value, procRow.Material.Value));    // Create New >= FREE Rows. These will be always free
                                eminRow = subm.AddRow(nameConcat("L", procRow.Quality.Value, procRow.Material.Value));

                                // Only columns with a stored entry in the metalbound row are
                                // visited. Coefficients are copied as they are, not negated as in
                                // the substitution section.
                                foreach (PimsTableColumn prc in sbsRow.SparseColumnEntries)
                                {
                                    // When the R row for this quality and material exists, it
                                    // supplies the coefficients in place of the metalbound row.
                                    rRow = subm.Rows[nameConcat("R", procRow.Quality.Value, procRow.Material.Value)];

                                    // There are three cases: an R row exists; a non-free column
                                    // has no R row; a free column has no R row. Only the last
                                    // leaves the E row untouched. Worked example: R entry 0.4 and
                                    // RBAL entry 0.9 in column X give G 0.4, L 0.4 and E 0.9.
                                    // Without an RBAL row, E gets -1.
                                    if (this.IsFreeColumn(nameConcat(subm.TableName, prc.Name)) == false || rRow != null)
                                    {
                                        // This column exists in R List, use it's BlendPercent, else user will have to input BlendPercent on PROCLIM
                                        if (rRow != null)
                                        {
                                            freeRow[prc] = rRow[prc];
                                            eminRow[prc] = rRow[prc];

                                            // Needs to be the sum of the relevant RValBal for Material
                                            rballRow = subm.Rows[nameConcat("RBAL", procRow.Material.Value)];  // The relevant rvalbal row

                                            // The RBAL row is found by material alone, so every
                                            // quality of one material takes the same E
                                            // coefficients from it.
                                            if (rballRow != null)
                                                emaxRow[prc] = rballRow[prc];  // The blend percent from RVALUEBAL
                                            else
                                                emaxRow[prc] = -1;  // This corresponds to a quantities balance, -1 maximum blend percent
                                        }
                                        else
                                        {
                                            // We assume user puts in all values.
                                            freeRow[prc] = sbsRow[prc];
                                            // Example: metalbound entry 2.5 in non-free column Y
                                            // with no R row gives G 2.5, L 2.5 and E -1.
                                            eminRow[prc] = sbsRow[prc];

                                            emaxRow[prc] = -1;  // This corresponds to a quantities balance, -1 maximum blend percent
                                        }
                                    }
                                    else
                                    {
                                        // Free column with no R row: G and L still get the
                                        // metalbound value, and E gets nothing.
                                        freeRow[prc] = sbsRow[prc];
                                        eminRow[prc] = sbsRow[prc];
                                        // We're done, with everything else.
                                    }
                                }

                                // The penalty steps below mirror the substitution case. They use
                                // G/u and L/d prefixes on quality plus material instead of
                                // GLIM/uLIM and LLIM/dLIM on the user tag.
                                double pcost = procRow["PENALTY"];

                                if (pcost != PimsTable.EMPTYVAL)
                                {
                                    PimsTableRow procrow = rows.AddRow("Epenrow");
                                    bool pflag = false;

                                    ProclimPenaltiesNotUsedInSubmodels.Remove(procRow);

                                    foreach (PimsPeriod period in this.Tags.PeriodTagList)
                                    {
                                        this.PeriodContext = period;

                                        if (procRow.MAX != PimsTable.EMPTYVAL && ! pflag)
                                        {
                                            PimsTableRow epenr = null;
                                            PimsTableColumn epenc = null;

                                            //Upper limit penalties
                                            if (this.IsPeriodic)
                                            {
                                                epenr = rows.AddRow(nameConcat("G", procRow.Quality.Value, procRow.Material.Value, "."));
                                                epenc = rows.AddColumn(nameConcat("u", procRow.Quality.Value, procRow.Material.Value, "."));
                                            }
                                            else
                                            {
                                                epenr = rows.AddRow(nameConcat("G", procRow.Quality.Value, procRow.Material.Value));
                                                epenc = rows.AddColumn(nameConcat("u", procRow.Quality.Value, procRow.Material.Value));
                                            }
                                            // Example: quality Q, material M and PENALTY 3 give
                                            // row GQM a 1.0 in column uQM, and Epenrow -3.0 in
                                            // that column.
                                            epenr[epenc] = 1.0;
                                            procrow[epenc] = -pcost; ;
                                            pflag = true;
                                        }
                                    }
                                    if (! pflag)
                                    {
                                        PimsMessage msg = new PimsMessage("IDS_W777", new string[] { "PROCLIM" }, sbsRow.Name, "", new string[] { sbsRow.Name, "MAX" });
                                        PimsSession.Singleton.PimsMessages.Add(msg);
                                    }

                                    pflag = false;

                                    foreach (PimsPeriod period in this.Tags.PeriodTagList)
                                    {
                                        this.PeriodContext = period;

                                        if (procRow.MIN != PimsTable.EMPTYVAL && ! pflag)
                                        {
                                            PimsTableRow epenr = null;
                                            PimsTableColumn epenc = null;

                                            if (this.IsPeriodic)
                                            {
                                                epenr = rows.AddRow(nameConcat("L", procRow.Quality.Value, procRow.Material.Value, "."));
                                                epenc = rows.AddColumn(nameConcat("d", procRow.Quality.Value, procRow.Material.Value, "."));
                                            }
                                            else
                                            {
                                                epenr = rows.AddRow(nameConcat("L", procRow.Quality.Value, procRow.Material.Value));
                                                epenc = rows.AddColumn(nameConcat("d", procRow.Quality.Value, procRow.Material.Value));
                                            }
                                            // With PENALTY 3, column dQM gets -1.0 in row LQM and
                                            // -3.0 in Epenrow.
                                            epenr[epenc] = -1.0;
                                            procrow[epenc] = -pcost;
                                            pflag = true;
                                        }
                                    }
                                    if (! pflag)
                                    {
                                        PimsMessage msg = new PimsMessage("IDS_W777", new string[] { "PROCLIM" }, sbsRow.Name, "", new string[] { sbsRow.Name, "MIN" });
                                        PimsSession.Singleton.PimsMessages.Add(msg);
                                    }
                                    this.PeriodContext = null;
                                }
                            }
                        }
                    }
                }
            }
            // Penalties whose PROCLIM row matched nothing in any enabled submodel are still turned
            // into penalty columns, this time against rows already in ROWS.
            if (ProclimPenaltiesNotUsedInSubmodels.Count > 0)
                ProclimPenaltiesInROWS(ProclimPenaltiesNotUsedInSubmodels);
        }

        /// <summary>
        /// Builds penalty columns in ROWS for PROCLIM rows whose penalty no submodel used, with its
        /// own Epenrow for each key. Rows whose name is shorter than five characters are handled by
        /// user tag with GLIM/LLIM names; the others go by quality and material with G/L names.
        /// Example: a row named ABCD takes the tag branch, and ABCDE takes the quality and material
        /// branch.
        /// </summary>
        private void ProclimPenaltiesInROWS(Dictionary<PimsTableRow, bool> ProclimPenalties)
        {
            PimsTable rows1 = ROWS;

            foreach (PimsTableRow prow in ProclimPenalties.Keys)
            {
                // No EMPTYVAL test is needed, because only rows with a PENALTY were put into the
                // dictionary.
                double pcost = prow["PENALTY"];

                if (prow.Name.Length < 5) // Not a Lower Limits/Upper Limits row
                {
                    PimsTableRow procrow = rows1.AddRow("Epenrow");
                    bool pflag = false;

                    foreach (PimsPeriod period in this.Tags.PeriodTagList)
                    {
                        // The MAX column is created only when a GLIM row for the tag is already in
                        // ROWS. Without that row PeriodContext is never set, pflag stays false and
                        // the MAX warning is queued.
                        if (rows1.Rows[nameConcat("GLIM", prow.User.Value)] != null)
                        {
                            this.PeriodContext = period;

                            if (prow.MAX != PimsTable.EMPTYVAL && ! pflag)
                            {
                                PimsTableRow epenr = null;
                                PimsTableColumn epenc = null;

                                //Upper limit penalties
                                if (this.IsPeriodic)
                                {
                                    epenr = rows1.AddRow(nameConcat("GLIM", prow.User.Value, "."));
                                    epenc = rows1.AddColumn(nameConcat("uLIM", prow.User.Value, "."));
                                }
                                else
                                {
                                    epenr = rows1.AddRow(nameConcat("GLIM", prow.User.Value));
                                    epenc = rows1.AddColumn(nameConcat("uLIM", prow.User.Value));
                                }
                                epenr[epenc] = 1.0;
                                procrow[epenc] = -pcost; ;
                                pflag = true;
                            }
                        }
                    }
                    if (! pflag)
                    {
                        PimsMessage msg = new PimsMessage("IDS_W777", new string[] { "PROCLIM" }, prow.Name, "", new string[] { prow.Name, "MAX" });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }

                    pflag = false;
                    foreach (PimsPeriod period in this.Tags.PeriodTagList)
                    {
                        // The MIN side needs an LLIM row for the tag in ROWS in the same way, or
                        // the MIN warning is queued.
                        if (rows1.Rows[nameConcat("LLIM", prow.User.Value)] != null)
                        {
                            this.PeriodContext = period;
                            if (prow.MIN != PimsTable.EMPTYVAL && ! pflag)
                            {
                                PimsTableRow epenr = null;
                                PimsTableColumn epenc = null;

                                if (this.IsPeriodic)
                                {
                                    epenr = rows1.AddRow(nameConcat("LLIM", prow.User.Value, "."));
                                    epenc = rows1.AddColumn(nameConcat("dLIM", prow.User.Value, "."));
                                }
                                else
                                {
                                    epenr = rows1.AddRow(nameConcat("LLIM", prow.User.Value));
                                    epenc = rows1.AddColumn(nameConcat("dLIM", prow.User.Value));
                                }
                                epenr[epenc] = -1.0;
                                procrow[epenc] = -pcost;
                                pflag = true;
                            }
                        }
                    }

                    if (! pflag)
                    {
                        PimsMessage msg = new PimsMessage("IDS_W777", new string[] { "PROCLIM" }, prow.Name, "", new string[] { prow.Name, "MIN" });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                    this.PeriodContext = null;
                }
                else
                {
                    // The prow is a lower limits/upper limits row
                    PimsTableRow procrow = rows1.AddRow("Epenrow");
                    bool pflag = false;

                    foreach (PimsPeriod period in this.Tags.PeriodTagList)
                    {
                        // In this branch the MAX side tests for the G row named from quality and
                        // material.
                        if (rows1.Rows[nameConcat("G", prow.Quality.Value, prow.Material.Value)] != null)
                        {
                            this.PeriodContext = period;

                            if (prow.MAX != PimsTable.EMPTYVAL && ! pflag)
                            {
                                PimsTableRow epenr = null;
                                PimsTableColumn epenc = null;

                                //Upper limit penalties
                                if (this.IsPeriodic)
                                {
                                    epenr = rows1.AddRow(nameConcat("G", prow.Quality.Value, prow.Material.Value, "."));
                                    epenc = rows1.AddColumn(nameConcat("u", prow.Quality.Value, prow.Material.Value, "."));
                                }
                                else
                                {
                                    epenr = rows1.AddRow(nameConcat("G", prow.Quality.Value, prow.Material.Value));
                                    epenc = rows1.AddColumn(nameConcat("u", prow.Quality.Value, prow.Material.Value));
                                }
                                epenr[epenc] = 1.0;
                                procrow[epenc] = -pcost; ;
                                pflag = true;
                            }
                        }
                    }
                    if (! pflag)
                    {
                        PimsMessage msg = new PimsMessage("IDS_W777", new string[] { "PROCLIM" }, prow.Name, "", new string[] { prow.Name, "MAX" });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }

                    pflag = false;

                    // The MIN pass here makes no row existence test; it depends only on MIN being
                    // set in some period.
                    foreach (PimsPeriod period in this.Tags.PeriodTagList)
                    {
                        this.PeriodContext = period;
                        if (prow.MIN != PimsTable.EMPTYVAL && ! pflag)
                        {
                            PimsTableRow epenr = null;
                            PimsTableColumn epenc = null;

                            if (this.IsPeriodic)
                            {
                                epenr = rows1.AddRow(nameConcat("L", prow.Quality.Value, prow.Material.Value, "."));
                                epenc = rows1.AddColumn(nameConcat("d", prow.Quality.Value, prow.Material.Value, "."));
                            }
                            else
                            {
                                epenr = rows1.AddRow(nameConcat("L", prow.Quality.Value, prow.Material.Value));
                                epenc = rows1.AddColumn(nameConcat("d", prow.Quality.Value, prow.Material.Value));
                            }
                            epenr[epenc] = -1.0;
                            procrow[epenc] = -pcost;
                            pflag = true;
                        }
                    }
                    if (! pflag)
                    {
                        PimsMessage msg = new PimsMessage("IDS_W777", new string[] { "PROCLIM" }, prow.Name, "", new string[] { prow.Name, "MIN" });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                    this.PeriodContext = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the Submodels list from SUBMODS. Each row's User tag names a table, which is
        /// converted to a PimsTableSubmodel if needed, registered and given its attributes. The
        /// flag only controls whether missing tables are reported; when it is true, rows naming a
        /// missing table are skipped silently.
        /// </summary>
        public void ProcessSubmodels(bool disabledoubleerror284)
        {
            PimsTableSubmodel subtemp = null;

            if (this.HaveTable("SUBMODS"))
            {
                // DISABLE is optional. When the column is null, no row counts as disabled in the
                // error check below.
                PimsTableColumn dcol = SUBMODS.Columns["DISABLE"];

                foreach (PimsTableRow psubrow in SUBMODS.Rows)
                {
                    // Rows without a User tag are skipped entirely.
                    if (psubrow.User.Value != null)
                    {
                        PimsTable ptable = this.Tables[psubrow.User.Value];

                        if (ptable != null)
                        {
                            // Create a new PimsTableSubmodel, stuff it with the parameters of the existing ptable
                            if (! (ptable is PimsTableSubmodel))
                            {
                                // The plain table is removed from both collections and replaced in
                                // Tables by a submodel built from its data array, carrying over
                                // its Replace and ReplaceAll flags.
                                Tables.Remove(ptable);
                                Submodels.Remove(ptable);
                                subtemp = new PimsTableSubmodel(this, ptable.TableName, ptable.GetDataArray());
                                subtemp.Replace = ptable.Replace;
                                subtemp.ReplaceAll = ptable.ReplaceAll;
                                Tables.Add(subtemp);
                            }
                            else
                                subtemp = (PimsTableSubmodel) ptable;  // Cast it

                            // Both branches end here: the submodel is added to Submodels and
                            // SetAttributes runs on it.
                            Submodels.Add(subtemp);
                            subtemp.SetAttributes();
                        }
                        else
                            if (! disabledoubleerror284) // Table 'SUBMODS' has disabled a table which does not exist
                            {
                                // A missing table is reported only when the row has no DISABLE
                                // value. A row with any DISABLE value, or a call with the error
                                // suppressed, produces no message.
                                if (dcol == null || psubrow[dcol] == PimsTable.EMPTYVAL)   // Only error if disabled attribute is off
                                {
                                    bool flag = false;
                                    string tempStr = "";

                                    // Before reporting, the row name is compared with the
                                    // distillation tables' column names. Unless ExtendedTags is
                                    // set, each name gets an S prefix, so column ABC matches row
                                    // SABC; with ExtendedTags it matches only ABC.
                                    PimsTable crddistl = this.CRDDISTL;

                                    if (crddistl != null)
                                    {
                                        foreach (PimsTableColumn d_col in crddistl.Columns)
                                        {
                                            if (! Settings.ExtendedTags)
                                                tempStr = "S" + d_col.Name;
                                            else
                                                tempStr = d_col.Name;

                                            if (tempStr == psubrow.Name)
                                            {
                                                flag = true;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                        if (Settings.SCD_Enabled)
                                        {
                                            // ATMDISTL and then VACDISTL are searched only when
                                            // CRDDISTL is absent and SCD is enabled. VACDISTL is
                                            // searched only if ATMDISTL gave no match.
                                            PimsTable atmdistl = this.ATMDISTL;

                                            if (atmdistl != null)
                                            {
                                                foreach (PimsTableColumn d_col in atmdistl.Columns)
                                                {
                                                    if (! Settings.ExtendedTags)
                                                        tempStr = "S" + d_col.Name;
                                                    else
                                                        tempStr = d_col.Name;

                                                    if (tempStr == psubrow.Name)
                                                    {
                                                        flag = true;
                                                        break;
                                                    }
                                                }
                                            }

                                            if (! flag)
                                            {
                                                PimsTable vacdistl = this.VACDISTL;

                                                if (vacdistl != null)
                                                {
                                                    foreach (PimsTableColumn d_col in vacdistl.Columns)
                                                    {
                                                        if (! Settings.ExtendedTags)
                                                            tempStr = "S" + d_col.Name;
                                                        else
                                                            tempStr = d_col.Name;

                                                        if (tempStr == psubrow.Name)
                                                        {
                                                            flag = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    // No distillation column matched, so error IDS_E284_2 is
                                    // queued with the missing table's tag.
                                    if (! flag)
                                    {
                                        PimsMessage msg = new PimsMessage("IDS_E284_2", new string[] { }, "", "", new string[] { psubrow.User.Value });
                                        PimsSession.Singleton.PimsMessages.Add(msg);
                                    }
                                }
                            }
                    }
                }
            }
        }

        #region Recursion

        /*
         * CheckForRecursion:
         *  Determine if any of the tags are yes, that require
         *  a recursive solution.
         * Return:
         *  0 = No Recursion
         *  1 = 1st order Recursion
         *  2 = non-linear
         *  3 = both 1st order and non-linear
         */

        public int CheckForRecursion()
        {
		    // Every listed table is checked. One non-empty table is enough for 1, and NONLIN and
		    // CURVE must both have rows for the extra 2. Worked example: PGUESS with rows plus
		    // non-empty NONLIN and CURVE returns 3. NONLIN with rows but an empty CURVE adds
		    // nothing.
		    int i;
		    int nRecForm = 0;
		    string[] TagList = new string[] {"PGUESS", "ADDITIVE", "INTERACT", "PSPAN", "VPOOL", "UPOOL"};
		    PimsTable t1,t2,t3;

		    for (i = 0; i < TagList.Length; i++) 
            {
			    // GetTable returns null for a missing table, and such a table is skipped here.
			    t1 = GetTable(TagList[i]);

			    if (t1 != null && t1.Rows.RowList.Count > 0) 
                {
                    // This is an assignment, not an addition, so several non-empty tables still
                    // give 1.
                    nRecForm = 1;
			    }
            }

            // NONLIN and CURVE are read through properties; either one being null rules out the
            // non-linear part.
            t2 = NONLIN;
            t3 = CURVE;

		    if (t2 != null && t2.Rows.RowList.Count > 0 && t3 != null && t3.Rows.RowList.Count > 0) 
		    {
			    nRecForm += 2;
		    }

            return nRecForm;
        }

        #endregion

        #region Check Required Tables Input

        /*
         * CheckRequiredTables:
         *  This function checks to make sure all required tables exist
         *  for PIMS and throws up error messages for any missing tables.
         *
         */

        public virtual bool CheckRequiredTables()
        {
            // bMissingTable starts true and is set false for each missing table, so the method
            // returns true only when every required table is present. Each missing table gets its
            // own IDS_E265 message; the check does not stop at the first.
            bool bMissingTable = true;

            // First make sure all required tables exist.
            System.Collections.ArrayList szTables = new System.Collections.ArrayList();    

            // Global models require MODELS, MARKETS, DEMAND, DEMALLOC and SUPPLY; other models
            // require BUY and SELL.
            if (IsGlobal)
            {
                szTables.Add("MODELS");
                szTables.Add("MARKETS");
                szTables.Add("DEMAND");
                szTables.Add("DEMALLOC");
                szTables.Add("SUPPLY");
            }
            else
            {
                szTables.Add("BUY");
                szTables.Add("SELL");
            }

            // Example: a periodic non-global model needs BUY, SELL, PERIODS and PINV, while a
            // periodic global model adds only PERIODS to its five.
            if (IsPeriodic)
            {
                szTables.Add("PERIODS");
                if (!IsGlobal)
                    szTables.Add("PINV");
            }

            foreach (string curTable in szTables)
            {
                if (!HaveTable(curTable))
                {
                    bMissingTable = false;
                    PimsMessage msg = new PimsMessage("IDS_E265", new string[] { }, "", "", new string[] { curTable });                    
                    PimsSession.Singleton.PimsMessages.Add(msg);
                }
            }

            // Add in any tables that were modified 
            // by data management - check what we have been modified with
            // any of these that are not currently in the table collection
            // need to be added.
            PimsCase curCase = MainModel.m_Cases.GetCaseByNumber(MainModel.m_CurrentCase);

            // When no current case is found this step is skipped. Otherwise each modified table
            // missing from the collection is added as a new table built by the factory with null
            // data.
            if (curCase != null)
            {
                foreach (ModifiedTables iTable in curCase.Tables)
                {
                    if (!Tables.Contains(iTable.TableName))
                    {
                        Tables.Add(PimsTableFactory.CreatePimsTable(this, iTable.TableName, null));
                    }
                }
            }

            // BLENDS sets ifBlending and brings its own requirements: BLNMIX always, and BLNSPEC
            // only when some BLENDS row has a SPEC value.
            if (HaveTable("BLENDS"))
            {
                ifBlending = true;

                string[] szBlendTables = new string[] { "BLNMIX" };

                foreach (string curTable in szBlendTables)
                {
                    if (!HaveTable(curTable))
                    {
                        bMissingTable = false;
                        PimsMessage msg = new PimsMessage("IDS_E265", new string[] { }, "", "", new string[] { curTable });
                        PimsSession.Singleton.PimsMessages.Add(msg);
                    }
                }

                // The loop breaks at the first row with a SPEC, so BLNSPEC is checked and reported
                // at most once.
                foreach (PimsTableRow blendRow in BLENDS.Rows)
                {		// If any blendspec processed, need blnspec file
                    string blendTableName = "BLNSPEC";

                    if (blendRow["SPEC"] != PimsTable.EMPTYVAL)
                    {
                        if (!HaveTable(blendTableName))
                        {
                            bMissingTable = false;
                            PimsMessage msg = new PimsMessage("IDS_E265", new string[] { }, "", "", new string[] { blendTableName });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                        break;
                    }
                }

                //If BLNMIP exists but MIP does not, create an empty MIP table
                if (HaveTable("BLNMIP") && !HaveTable("MIP"))
                {
                    // The empty MIP table is created only inside the BLENDS branch and only when
                    // BLNMIP exists; it goes straight into Tables.
                    PimsTable mipTable = PimsTableFactory.CreatePimsTable(this, "MIP", null);
                    Tables.Add(mipTable);                    
                }
            }

            // CRDDISTL sets ifDistillation and requires CRDCUTS and ASSAYS.
            if (HaveTable("CRDDISTL"))
            {
                ifDistillation = true;
                string[] distTables = new string[] { "CRDCUTS", "ASSAYS" };

                foreach (string curTable in distTables)
                {
                    // ASSAYS is skipped only when ASSAYLIB exists, and CRDCUTS is always checked.
                    // Example: with ASSAYLIB present and ASSAYS absent, no ASSAYS error is raised.
                    if ((curTable == "ASSAYS" && HaveTable("ASSAYLIB")) == false)
                    {
                        if (!HaveTable(curTable))
                        {
                            bMissingTable = false;
                            PimsMessage msg = new PimsMessage("IDS_E265", new string[] { }, "", "", new string[] { curTable });
                            PimsSession.Singleton.PimsMessages.Add(msg);
                        }
                    }
                }
            }

            // ALTTAGS only sets a flag and has no required companion tables here.
            if (HaveTable("ALTTAGS"))
                ifAlternate = true;

            return bMissingTable;
        }
        #endregion

        #region Generate Recursed Qualities
        /*
         * GenRec:
         *  Generates a list of recursed qualities from PGUESS
         *  and sets up the bounds on them.
         */

        public void GenRec()
        {
            // Without PGUESS no quality is marked and none of the bound builders below run.
            if (!HaveTable("PGUESS"))
            {
                return;
            }

            PimsTable pgTable = PGUESS;
            PimsTable curTable = INTERACT;

            // Each PGUESS column names a quality; unknown ones are created with PGUESS as their
            // table, and each one is marked recursed. A quality is also an interaction quality
            // when INTERACT has a row with its name.
            foreach (PimsTableColumn curColumn in pgTable.Columns)
            {
                PimsQuality curQuality = Tags.Qualities(curColumn.Name);

                if (curQuality == null)
                {
                    curQuality = Tags.AddQuality(curColumn.Name, pgTable);
                }

                curQuality.RecursedQuality = true;

                string qualName = curQuality.Name;

                if (curTable.Rows[qualName] != null)
                    curQuality.InteractionQuality = true;
            }

            // Determine qualities which will be bounded through ABMLTAGS
            AddABMLOutputProps();

            // Create wide bounds on all guess qualities
            BldWideBounds();

            // Create tight bounds on all ABML Outputs and Guess Props
            BldTightBounds();

            // Adjust the max and min if there are conflicts between abmltags and pguess
            ABMLAdjustMinMax();

            // The steps above run in this order: ABML flags, wide bounds, tight bounds, then the
            // min/max adjustment. SCD property bounds come last, and only when an SCD model
            // exists.
            if (this.SCDModel != null)
            {
                // Set Property bounds inside SCD Model
                SCDModel.SetPropertyBounds();
            }
        }

        /// <summary>
        /// Marks qualities used by ABML correlations. An output of a correlation gets AbmlQuality,
        /// plus AbmlOutputQuality unless it is an index correlation; ABMLMAP outputs fed by it get
        /// the same flags, and the correlation search stops. A slack input gets the slack flag and
        /// the search continues. Qualities never found as outputs are checked against RFG property
        /// names.
        /// </summary>
        public void AddABMLOutputProps()
        {
            foreach (PimsQuality pQual in Tags.QualityList)
            {
                bool isSet = false;

                foreach (PimsABMLCorrelation abml in Tags.ABMLCorrTagList)
                {
                    if (abml.OutProps.Contains(pQual.Name))
                    {
                        pQual.AbmlQuality = true;

                        if (! abml.IsIndexCorrelation)
                            pQual.AbmlOutputQuality = true;

                        // Only an output match sets isSet. A slack match leaves it false, so such
                        // a quality can still be flagged through an RFG below.
                        isSet = true;

                        // Find any mapping property that have the elabml as an input
                        foreach (PimsABMLMap abmlMap in Tags.ABMLMapTagList)
                        {
                            // Map entries whose input is this quality pass the flags to their
                            // output quality. Map outputs with no known quality are skipped.
                            if (abmlMap.InProp == pQual.Name)
                            {
                                PimsQuality mapQual = Tags.Qualities(abmlMap.OutProp);

                                if (mapQual != null)
                                {
                                    mapQual.AbmlQuality = true;

                                    if (! abml.IsIndexCorrelation)
                                        mapQual.AbmlOutputQuality = true;
                                }
                            }
                        }
                        break;
                    }
                    else
                    {
                        if (abml.nSlacks > 0)
                        {
                            // Slack inputs are the last nSlacks entries of InProps. Example:
                            // nInProps 5 and nSlacks 2 test InProps[4] and InProps[3].
                            for (int x = 1; x <= abml.nSlacks; x++)
                            {
                                if (pQual.Name == abml.InProps[abml.nInProps - x])
                                {
                                    pQual.AbmlQuality = true;
                                    pQual.AbmlSlackQuality = true;

                                    if (! abml.IsIndexCorrelation)
                                        pQual.AbmlOutputQuality = true;
                                }
                            }
                        }
                    }
                }

                if (! isSet)
                {
                    // Could potentially be an output for an RFG Correlation
                    foreach (PimsRFG rfg in Tags.RFGTagList)
                    {
                        // The first character of the RFG property name is dropped and the rest
                        // compared case-insensitively. For example, PropName XSUL matches a
                        // quality named SUL or sul.
                        if (rfg.PropName.Substring(1).ToUpper() == pQual.Name.ToUpper())
                        {
                            pQual.AbmlQuality = true;
                            pQual.AbmlOutputQuality = true;
                            break;
                        }
                    }
                }
            }

        }

        /*
        * CheckABMLSUBFQual:
        * If we make an ABMLMAP property recursed, we need to check ABMLSUBF
        * and determine which Qualities are bounded there. 
        */

        public bool CheckABMLSUBFQual(PimsQuality pQual, PimsMaterial pMat)
        {
            // Returns true when some correlation producing pQual has an input that an ABMLSUBF row
            // for pMat lists in Field[1], the row's Field[2] being pMat's name. It returns at the
            // first hit and false when there is none. Example: correlation inputs A and B plus an
            // ABMLSUBF row with A and pMat's name give true.
            PimsTable srTable = ABMLSUBF;
            PimsTable abmlTable = ABML;

            foreach (PimsABMLCorrelation abml in Tags.ABMLCorrTagList)
            {
                if (abml.OutProps.Contains(pQual.Name))
                {
                    foreach (PimsTableRow srRow in srTable.Rows)
                    {
                        // Rows for other materials are skipped before any input names are
                        // compared.
                        string matName = srRow.Field[2];
                        string qualName = srRow.Field[1];

                        if (matName != pMat.Name)
                            continue;

                        foreach (string inName in abml.InProps)
                        {
                            if (inName == qualName)
                            {
                                return (true);
                            }
                        }
                    }
                }
            }

            return (false);
        }

        #endregion

    }
}
