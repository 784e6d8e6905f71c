/*
 * Builds the blend-property table BLNXXX from a copy of BLNPROP and fills it in stages from QPOOL,
 * UNITS, BUY, PINV, INTERACT, BLNSPEC with BLNMIX, property calculators, INDEX pairs and PCALC,
 * queuing messages on PimsSession.Singleton.PimsMessages when a value clashes, falls out of range
 * or is missing. The stages run in a fixed order inside ConBlnd, and later stages read what
 * earlier ones wrote, so a stage that fills only empty cells gives way to any value set before it.
 * Once BLNXXX is complete, its SPG column is turned into each material's VTW. Gaps are then filled
 * through UNITS by UpdateVTWFromUnits and through PGUESS or PCALC chains by the recursive
 * GetSPGfromPGUESS. The m_SPGGuessPath list is state shared across those recursive calls and keeps
 * a PCALC cycle from being followed round again.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml.Linq;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        /// <summary>
        /// Runs every stage in one pass. PGUESS, UNITS, BUY and PINV are dereferenced outside any
        /// HaveTable block, so the method relies on them being present when it is called.
        /// </summary>
        public void ConBlnd()
        {
            // BLNXXX starts as a replica of BLNPROP and is added to Tables at once. Every later
            // stage reads and writes through BLNXXX, so a value that BLNPROP already holds counts
            // as "already set" in every fill-only-if-empty test below.
            PimsTable BLNXXX = BLNPROP.ReplicateTable("BLNXXX");
            Tables.Add(BLNXXX);
            PimsTable pPGUESSs = PGUESS;
            PimsTable theTable = null;
            PimsTableRow theRow;
            PimsTableColumn theColumn;
            //mark updated blendstock properties row as QPOOLed
            if (HaveTable("QPOOL"))
            {
                PimsTable pQPOOLs = Tables["QPOOL"];
                PimsTable pPCALC = PCALC;
                PimsTableRow pPGUESSsRow = null;
                // For each pool row, its own PGUESS row and any existing BLNXXX row are looked up
                // once. BLNXXXRow may be null and is created only when a value actually has to be
                // written, so a pool whose columns are all guessed adds no row.
                foreach( PimsTableRow pQPOOLsRow in pQPOOLs.Rows )
                {
                    if (pPGUESSs != null ) pPGUESSsRow = pPGUESSs.Rows[pQPOOLsRow.Name];
                    PimsTableRow BLNXXXRow = BLNXXX.Rows[pQPOOLsRow.Name];
                    foreach (PimsTableColumn theQPOOLColumn in pQPOOLsRow.SparseColumnEntries)
                    {
                        // The weight and volume entries of a pool row are never copied into
                        // BLNXXX.
                        if (theQPOOLColumn.Name == "weight" || theQPOOLColumn.Name == "volume") continue;
                        //if we don't have a guess for a column of QPOOL, then update the BLNPROP row for the blend
                        if ((pPGUESSsRow == null) || (pPGUESSsRow[theQPOOLColumn.Name] == PimsTable.EMPTYVAL))
                        {
                            //check PCALC: see if PGUESS columns refer to another row
                            if ((pPCALC != null) && (pPGUESSs != null))
                            {
                                // A guess can also reach the pool indirectly. If a PCALC row has
                                // the pool in Field[0], a filled cell in this column, and a
                                // Field[1] stream whose PGUESS row holds the column, the QPOOL
                                // value is not copied. Example: PCALC row (POOL1, STR2) with an
                                // SPG factor, plus a PGUESS SPG for STR2, leaves the BLNXXX SPG
                                // for POOL1 untouched.
                                bool found = false;
                                PimsTableColumn thePCALCCol = pPCALC.Columns[theQPOOLColumn.Name];
                                if (thePCALCCol != null)
                                {
                                    foreach (PimsTableRow pPCALCRow in pPCALC.Rows)
                                    {
                                        if (pPCALCRow.Field[0] == pQPOOLsRow.Name && pPCALCRow[thePCALCCol] != PimsTable.EMPTYVAL)
                                        {
                                            // The referenced stream's guess row is held in its
                                            // own variable, so later columns of the same QPOOL
                                            // row are still tested against the pool's own guess
                                            // row.
                                            PimsTableRow pRefGuessRow = pPGUESSs.Rows[pPCALCRow.Field[1]];
                                            if (pRefGuessRow != null && pRefGuessRow[theQPOOLColumn.Name] != PimsTable.EMPTYVAL)
                                            {
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // found skips only the current column; the loop goes on to the
                                // pool's next column.
                                if (found) continue;
                            }

                            // The row is created here on the first column that needs writing, and
                            // is then reused for the pool's remaining columns.
                            if (BLNXXXRow == null) BLNXXXRow = BLNXXX.AddRow(pQPOOLsRow.Name);
                            double desiredQuality = pQPOOLsRow[theQPOOLColumn];
                            double currentQuality = BLNXXXRow[theQPOOLColumn.Name];
                            // A value already in BLNXXX, which can only come from BLNPROP at this
                            // point, is kept. A different QPOOL value just queues a warning, an
                            // equal one passes silently, and only an empty cell takes the QPOOL
                            // value.
                            if (currentQuality != PimsTable.EMPTYVAL)
                            {
                                if (currentQuality != desiredQuality)
                                {
                                    //add a warning
                                    PimsMessage theMessage = new PimsMessage("IDS_W069", new string[1] { "BLNPROP" }, pQPOOLsRow.Name, theQPOOLColumn.Name, new string[] { theQPOOLColumn.Name, pQPOOLsRow.Name, "QPOOL" });
                                    PimsSession.Singleton.PimsMessages.Add(theMessage);
                                }
                            }
                            else
                            {
                                // The column is ensured before the write, so the indexer
                                // assignment has a column to land in when BLNPROP lacked this
                                // quality.
                                BLNXXX.AddColumn(theQPOOLColumn.Name);
                                BLNXXX[BLNXXXRow.Name, theQPOOLColumn.Name] = desiredQuality;
                            }
                        }
                    }
                }
            }

            // Add the special tags, SPG, SPV, API, the special columns SPG, API, if
            // the spg, api of a blendstock is defined in UNITS.
            // BUY and PINV tables are included in these operations, as they too
            // can have their specific gravity defined

            PimsTableColumn spgcolBLNXXX;
            PimsTableColumn apicolBLNXXX;
            PimsTableColumn spgcolUNITS = null;
            PimsTableColumn apicolUNITS = null;
            spgcolBLNXXX = null;
            apicolBLNXXX = null;
            PimsTableColumn spgcolPGUESS, apicolPGUESS;
            // The PGUESS SPG and API columns are looked up once. Either may be null, and the tests
            // below read a null column the same as an empty guess.
            spgcolPGUESS = pPGUESSs.Columns["SPG"];
            apicolPGUESS = pPGUESSs.Columns["API"];
            // Pass 0 reads UNITS, pass 1 BUY and pass 2 PINV. A BLNXXX cell is filled only while
            // empty, so the first source holding a value for a stream keeps it. BLNPROP or QPOOL
            // beats UNITS, UNITS beats BUY, and BUY beats PINV. A PGUESS guess for the stream
            // blocks the copy from all three.
            for (int i = 0; i < 3; ++i)
            {
                if (i == 0)
                    theTable = UNITS;
                else if (i == 1)
                    theTable = BUY;
                else
                    theTable = PINV;

                // A source table with neither an SPG nor an API column is passed over entirely.
                spgcolUNITS = theTable.Columns["SPG"];
                apicolUNITS = theTable.Columns["API"];

                //if either table has the relevant column for blending
                //specific gravity/API, then go applying each of its values
                //to BLNPROP
                if (spgcolUNITS != null || apicolUNITS != null)
                {
                    foreach (PimsTableRow unitsRow in theTable.Rows)
                    {
                        // pGuessRow is null when PGUESS has no row for this stream, which the
                        // tests below treat as no guess. The row text is copied only into a row
                        // that has none, so text set earlier for the stream is kept.
                        PimsTableRow pGuessRow = pPGUESSs.Rows[unitsRow.Name];
                        //has an SPG been defined in UNITS?
                        if ((spgcolUNITS != null) && (unitsRow[spgcolUNITS] != PimsTable.EMPTYVAL))
                        {
                            //but we only want to use it if it hasn't been defined in PGUESS
                            if (spgcolPGUESS == null || pGuessRow == null || pGuessRow[spgcolPGUESS] == PimsTable.EMPTYVAL)
                            {
                                //ok, does BLNXXX have a SPG column?
                                spgcolBLNXXX = BLNXXX.AddColumn("SPG");
                                //add a new row in BLNXXX for this stream
                                PimsTableRow BLNXXXRow = BLNXXX.AddRow(unitsRow.Name);

                                //if the added row has no text, then copy the source row's text
                                if (BLNXXXRow.Text == "")
                                    BLNXXXRow.Text = unitsRow.Text;

                                //update BLNXXX if a value hasn't already been applied
                                if (BLNXXXRow[spgcolBLNXXX] == PimsTable.EMPTYVAL)
                                    BLNXXXRow[spgcolBLNXXX] = unitsRow[spgcolUNITS];
                            }
                        }

                        //has an API been defined in UNITS?
                        if ((apicolUNITS != null) && (unitsRow[apicolUNITS] != PimsTable.EMPTYVAL))
                        {
                            //but we only want to use it if it hasn't been defined in PGUESS
                            if (apicolPGUESS == null || pGuessRow == null || pGuessRow[apicolPGUESS] == PimsTable.EMPTYVAL)
                            {
                                //ok, does BLNXXX have a API column?
                                apicolBLNXXX = BLNXXX.AddColumn("API");
                                //add a new row in BLNXXX for this stream
                                PimsTableRow BLNXXXRow = BLNXXX.AddRow(unitsRow.Name);

                                //if the added row has no text, then copy the source row's text
                                if (BLNXXXRow.Text == "")
                                    BLNXXXRow.Text = unitsRow.Text;

                                //update BLNXXX if a value hasn't already been applied
                                if (BLNXXXRow[apicolBLNXXX] == PimsTable.EMPTYVAL)
                                    BLNXXXRow[apicolBLNXXX] = unitsRow[apicolUNITS];
                            }
                        }
                    }
                }
            }


            // All three columns are ensured even when no source supplied them, so the reads for
            // every row below always find a column. SPV is not read from UNITS, BUY or PINV; apart
            // from BLNPROP it only gets values derived here.
            spgcolBLNXXX = BLNXXX.AddColumn("SPG");
            apicolBLNXXX = BLNXXX.AddColumn("API");
            PimsTableColumn spvcolBLNXXX = BLNXXX.AddColumn("SPV");
            // Derives a missing SPG or SPV from whichever of SPG, SPV and API the row holds, using
            // SPV = 1/SPG, SPG = 1/SPV and the API gravity relation SPG = 141.5/(API + 131.5). A
            // derived value is written only into an empty cell.
            foreach (PimsTableRow theRow1 in BLNXXX.Rows)
            {
                bool spgnotSet = true;
                // A PGUESS value for SPG or SPV blocks derivation of that quantity for this
                // stream. The row's own value can still be used as a source for the other
                // quantity.
                if (pPGUESSs[theRow1.Name, "SPG"] != PimsTable.EMPTYVAL) spgnotSet = false;
                bool spvnotSet = true;
                if (pPGUESSs[theRow1.Name, "SPV"] != PimsTable.EMPTYVAL) spvnotSet = false;

                bool apinotSet = false;//don't change to true without introducing an api guess column to table PGUESSs

                if (spgnotSet || apinotSet || spvnotSet) //at least one of SPG, API or SPV need setting
                {
                    double spg = theRow1[spgcolBLNXXX];
                    double spv = theRow1[spvcolBLNXXX];
                    double api = theRow1[apicolBLNXXX];
                    // Derived values normally go back into the same row. For a row named MIN or
                    // MAX in any letter case, they go into the opposite bound row when it exists
                    // and are tested against that row's current cells. So a MIN row's SPG fills an
                    // empty MAX SPV, and the reverse.
                    PimsTableRow minMaxSource = theRow1;
                    if (String.Equals(theRow1.Name, "MIN", StringComparison.OrdinalIgnoreCase) && BLNXXX.Rows.RowHashtable.ContainsKey("MAX"))
                        minMaxSource = BLNXXX.Rows["MAX"];
                    else if (String.Equals(theRow1.Name, "MAX", StringComparison.OrdinalIgnoreCase) && BLNXXX.Rows.RowHashtable.ContainsKey("MIN"))
                        minMaxSource = BLNXXX.Rows["MIN"];

                    double spgOther = minMaxSource[spgcolBLNXXX];
                    double spvOther = minMaxSource[spvcolBLNXXX];
                    double apiOther = minMaxSource[apicolBLNXXX];

                    // The zero test keeps 1.0 / spg from dividing by zero. Example: SPG 0.85, with
                    // SPV unguessed and empty, gives SPV = 1/0.85 ≈ 1.1765.
                    if (spg != PimsTable.EMPTYVAL && spg != 0.0)
                    {
                        if ((spvnotSet) && (spvOther == PimsTable.EMPTYVAL))
                        {
                            spvOther = 1.0 / spg;
                            minMaxSource[spvcolBLNXXX] = spvOther;
                        }
                        if ((apinotSet) && (apiOther == PimsTable.EMPTYVAL))
                        {
                            apiOther = 141.5 / spg - 131.5;
                            minMaxSource[apicolBLNXXX] = apiOther;
                        }
                    }
                    // Same pattern from SPV: SPV 1.25 gives SPG 0.8 when SPG is unguessed and
                    // still empty. An SPG set by the block above is seen through spgOther and is
                    // not replaced.
                    if (spv != PimsTable.EMPTYVAL && spv != 0.0)
                    {
                        if ((spgnotSet) && (spgOther == PimsTable.EMPTYVAL))
                        {
                            spgOther = 1.0 / spv;
                            minMaxSource[spgcolBLNXXX] = spgOther;
                        }
                        if ((apinotSet) && (apiOther == PimsTable.EMPTYVAL))
                        {
                            apiOther = 141.5 / spg - 131.5;
                            minMaxSource[apicolBLNXXX] = apiOther;
                        }
                    }
                    // Runs last, so any value the SPG or SPV blocks just derived is kept. Example:
                    // API 35 gives SPG = 141.5/166.5 ≈ 0.8498 and SPV = 166.5/141.5 ≈ 1.1767, each
                    // written only if still empty and unguessed.
                    if (api != PimsTable.EMPTYVAL)
                    {
                        if ((spgnotSet) && (spgOther == PimsTable.EMPTYVAL))
                        {
                            spgOther = 141.5 / (api + 131.5);
                            minMaxSource[spgcolBLNXXX] = spgOther;
                        }
                        if ((spvnotSet) && (spvOther == PimsTable.EMPTYVAL))
                        {
                            spvOther = (api + 131.5) / 141.5;
                            minMaxSource[spvcolBLNXXX] = spvOther;
                        }
                    }
                }
            }

            //Add the MIN and MAX Rows
            PimsTableRow minRow = BLNXXX.AddRow("MIN");
            // MIN and MAX are added only after the derivation loop, so that loop sees them only if
            // BLNPROP already held them. The INTERACT step below writes its bounds into these two
            // rows.
            PimsTableRow maxRow = BLNXXX.AddRow("MAX");

            //check the INTERACT table
            if (HaveTable("INTERACT"))
            {
                foreach (PimsTableRow pInteractRow in INTERACT.Rows)
                {
                    // Each INTERACT row becomes a BLNXXX column. Its MIN and MAX cells hold twice
                    // the smallest and twice the largest filled entry of that row. Example:
                    // entries 0.3 and -0.1 give MIN -0.2 and MAX 0.6. A row with no filled entry
                    // writes the starting values 1.0e30 and -1.0e30 unchanged.
                    double minval = 1.0e30;
                    double maxval = -1.0e30;
                    double chkInteract;
                    foreach (PimsTableColumn pInteractColumn in INTERACT.Columns)
                    {
                        chkInteract = pInteractRow[pInteractColumn];
                        if (chkInteract != PimsTable.EMPTYVAL)
                        {
                            chkInteract = chkInteract * 2;
                            if (chkInteract < minval)
                                minval = chkInteract;
                            if (chkInteract > maxval)
                                maxval = chkInteract;
                        }
                    }
                    theColumn = BLNXXX.AddColumn(pInteractRow.Name);
                    theColumn[minRow] = minval;
                    theColumn[maxRow] = maxval;
                }
            }

            // Add in total quality constraints
            if (HaveTable("BLNSPEC") && HaveTable("BLNMIX"))
            {
                // Only BLNSPEC rows with type code 47 or 25, no period and a quality are used, and
                // only when BLNMIX has a row named by that quality. Each BLNSPEC column filled on
                // such a row, and also filled on that BLNMIX row under the same name, makes the
                // quality both a row and a column of BLNXXX.
                foreach (PimsTableRow blnspecRow in BLNSPEC.Rows )
                {
                    if (blnspecRow.RowTypeCode == 47 || 
                        blnspecRow.RowTypeCode == 25)
                    {
                        if (blnspecRow.Period.Value == null && blnspecRow.Quality.Value != null)
                        {
                            PimsTableRow BLNMIXRow = BLNMIX.Rows[blnspecRow.Quality.Value];
                            if (BLNMIXRow != null)
                            {

                                foreach (PimsTableColumn blnspecColumn in BLNSPEC.Columns)
                                {
                                    if (blnspecRow[blnspecColumn] != PimsTable.EMPTYVAL)
                                    {
                                        PimsTableColumn BLNMIXColumn = BLNMIX.Columns[blnspecColumn.Name];
                                        if (BLNMIXColumn != null)
                                        {
                                            if (BLNMIXRow[BLNMIXColumn] != PimsTable.EMPTYVAL)
                                            { //Capture limit constraints
                                                // Add the "quality" column in the blended stream table.
                                                theColumn = BLNXXX.AddColumn(blnspecRow.Quality.Value);
                                                theRow = BLNXXX.AddRow(blnspecRow.Quality.Value);
                                                // The crossing cell of the quality's own row and
                                                // column is preset to 100.0 only when empty, so a
                                                // value from BLNPROP or an earlier BLNSPEC row
                                                // stays.
                                                if (theRow[theColumn] == PimsTable.EMPTYVAL) theRow[theColumn] = 100.0;
                                                // The BLNSPEC entry is checked as a percentage. A
                                                // value such as 105 or -5 queues a warning, but the
                                                // quality row and its 100.0 cell are still kept.
                                                if (blnspecRow[blnspecColumn] < 0.0 || blnspecRow[blnspecColumn] > 100.0)    //Check 0 <= percent <= 100
                                                {
                                                    PimsMessage theMessage = new PimsMessage("IDS_W033", new string[1] { "BLNSPEC" }, blnspecRow.Name, blnspecColumn.Name, new string[] { blnspecRow.Name, blnspecColumn.Name });
                                                    PimsSession.Singleton.PimsMessages.Add(theMessage);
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
            // Missing value replacement for columns in blend table
            // --- Only done for columns with at least one "999.0" value
            foreach (PimsTableColumn theColumn1 in BLNXXX.Columns)
            {
                // In each column, 999.0 entries are replaced by the mean of that column's other
                // filled entries, with one warning per replaced cell giving the mean to four
                // decimals. The mean covers every BLNXXX row, including MIN, MAX and the quality
                // rows added above. Example: 0.80, 0.90 and 999.0 give count 2 and mean 0.85. A
                // column whose only filled entries are 999.0 has count 0 and keeps them.
                bool flag_999 = false;
                int count = 0;
                double sum = 0.0;
                foreach (PimsTableRow theRow2 in BLNXXX.Rows)
                {
                    if (theRow2[theColumn1] != PimsTable.EMPTYVAL)
                    {
                        if (theRow2[theColumn1] == 999.0)
                        {
                            flag_999 = true;
                        }
                        else
                        {
                            count++;
                            sum += theRow2[theColumn1];
                        }
                    }
                }
                if ((flag_999) && (count > 0))
                {
                    double average = sum / count;
                    foreach (PimsTableRow theRow3 in BLNXXX.Rows)
                    {
                        if (theRow3[theColumn1] == 999.0)
                        {
                            theRow3[theColumn1] = average;
                            PimsMessage theMessage = new PimsMessage("IDS_W280", new string[1] { "BLNXXX" }, theRow3.Name, theColumn1.Name, new string[] { theColumn1.Name, theRow3.Name, average.ToString("F4") });
                            PimsSession.Singleton.PimsMessages.Add(theMessage);
                        }
                    }
                }
            }

            // Bonus check
            if (HaveTable("PBONUS") && HaveTable("BLNSPEC"))
            {
                bool warnFlag = false;
                // Each PBONUS row names its blend stream in Field[1]. Rows whose stream has no
                // BLNXXX row are passed over.
                foreach (PimsTableRow pBonusRow in PBONUS.Rows)
                {
                    theRow = BLNXXX.Rows[pBonusRow.Field[1]];
                    if (theRow != null)
                    {
                        PimsTableColumn pBonusBLNSPECCol = BLNSPEC.Columns[pBonusRow.Field[1]];
                        foreach (PimsTableColumn pBonusColumn in PBONUS.Columns)
                            if (pBonusRow[pBonusColumn] != PimsTable.EMPTYVAL)
                            {
                                //check Bonus table against BLNSPEC to make sure that numeric and non-numeric
                                //qualities are not double counted
                                if (pBonusBLNSPECCol != null)
                                {
                                    // When BLNSPEC has a column for the stream, the bonus property
                                    // is looked up as the BLNSPEC row given by nameConcat of "N"
                                    // and the property. It falls back to the "X" row when the N
                                    // row is missing or holds 1.0e30 in that column. A filled
                                    // entry in the chosen row skips the property.
                                    PimsTableRow theRow2 = BLNSPEC.Rows[nameConcat(new string[] { "N", pBonusColumn.Name })];
                                    if (theRow2 == null || theRow2[pBonusBLNSPECCol] == 1.0e30)
                                    {
                                        theRow2 = BLNSPEC.Rows[nameConcat(new string[] { "X", pBonusColumn.Name })];
                                    }


                                    if (theRow2 != null && theRow2[pBonusBLNSPECCol] != PimsTable.EMPTYVAL)
                                        continue;
                                }
                                // Otherwise a warning is queued when BLNXXX has no column for the
                                // bonus property, or no value for it on the stream's row.
                                theColumn = BLNXXX.Columns[pBonusColumn.Name];
                                if (theColumn == null || theRow[theColumn] == PimsTable.EMPTYVAL)
                                {
                                    //prodprop is a BONUS
                                    PimsMessage theMessage = new PimsMessage("IDS_W641", new string[3] { "PBONUS", "BLNXXX", "BLNSPEC" }, pBonusRow.Name, pBonusColumn.Name, new string[] { pBonusColumn.Name, pBonusRow.Field[1] });
                                    PimsSession.Singleton.PimsMessages.Add(theMessage);
                                }
                            }
                    }
                }
                if (warnFlag)
                {
                    PimsMessage theMessage = new PimsMessage("IDS_W655", new string[3] { "PBONUS", "BLNXXX", "BLNSPEC" }, "", "", new string [0] { });
                    PimsSession.Singleton.PimsMessages.Add(theMessage);
                }
            }

            // Property Calculator
            bool gotPropCalcVal = false;
            if (m_Tags.PropCalcTagList.Count > 0)
            {
                // Each property-calculator tag gets a BLNXXX column, and so does every argument it
                // names, so the argument lookups below find a column even when no source filled
                // it. The calculator is evaluated per BLNXXX row, skipping rows for which
                // GetRecursion finds an entry.
                foreach (PimsPropertyCalculator propCalc in m_Tags.PropCalcTagList)
                {
                    string propCalcName = propCalc.Name;
                    // Add the PropCalcTag as a column in BLNXXX
                    PimsTableColumn propCalcCol = BLNXXX.AddColumn(propCalcName);
                    for (int argCount = 0; argCount < propCalc.NArgs; argCount++)
                    {
                        BLNXXX.AddColumn(propCalc.StrArgs[argCount]);
                    }
                    foreach (PimsTableRow bRow in BLNXXX.Rows)
                    {
                        PimsRecursion theRecursion = GetRecursion(propCalcName, bRow.Name);
                        if (theRecursion == null)
                        {
                            // Arguments are gathered in order into pArgs. Collection stops early,
                            // leaving the row uncalculated, when an argument equals
                            // PimsTable.EMPTYVAL or falls outside its range. i keeps its value
                            // after the loop, so i >= NArgs is the sign that every argument was
                            // collected.
                            ArrayList pArgs = new ArrayList();
                            int i;
                            for (i = 0; i < propCalc.NArgs; i++)
                            {
                                // argval starts at 1.0e30 and takes the row's value only when the
                                // argument column exists and is filled for this row.
                                double argval = 1.0e30;
                                PimsTableColumn argCol = BLNXXX.Columns[propCalc.StrArgs[i]];
                                if (argCol != null && bRow[argCol] != PimsTable.EMPTYVAL)
                                    argval = bRow[argCol];
                                // Occurs when a default value is specified in a Property calculator string
                                // When an ASSAYS field is missing, and there is no alternative value
                                if (argval == PimsTable.EMPTYVAL)
                                    break;
                                pArgs.Add(argval);

                                // Check to see if argument is out of range, warn if it is
                                if (propCalc.StartRanges[i] != propCalc.EndRanges[i])
                                {
                                    // A range is checked only when its start and end differ, and a
                                    // bound equal to PimsTable.EMPTYVAL is not tested. Example:
                                    // range 0 to 100 with argument 120 queues a warning naming the
                                    // argument and its value, and the row is not calculated.
                                    if ((propCalc.StartRanges[i] != PimsTable.EMPTYVAL && argval < propCalc.StartRanges[i]) ||
                                        (propCalc.EndRanges[i] != PimsTable.EMPTYVAL && argval > propCalc.EndRanges[i]))
                                    {
                                        PimsMessage theMessage = new PimsMessage("IDS_W195", new string[2] { "BLNXXX", "ASSAYS" }, bRow.Name, argCol.Name, new string[3] { argCol.Name, bRow[argCol].ToString("F4"), BLNXXX.TableName });
                                        PimsSession.Singleton.PimsMessages.Add(theMessage);
                                        break;
                                    }
                                }

                                // For STRANGE tables, which have recurrence PGUESS rows delimited by period, 
                                // we need to check for row name which ends with the argument if we can't find 
                                // the document row named <properly prefixed name concatenated with the argument>.
                                PimsTableColumn pPGuessCol = PGUESS.Columns[propCalc.StrArgs[i]];
                                if (theRecursion != null)
                                {
                                    // Note that we never use GetRecursionRowName() -- we collect args here, and check
                                    // for recurrence only.
                                    break;
                                }
                            }
                            if (i >= propCalc.NArgs)
                            {
                                // Calculate value of propcalc and Check for errors
                                double propCalcValue = GetPropCalcResult(propCalc.Name, propCalc.PropertyExpression, pArgs);

                                //Check for propCalc blendstream specific values.

                                if (bRow[propCalcCol] == PimsTable.EMPTYVAL)
                                {
                                    // An empty cell takes the calculated value. Setting the flag
                                    // makes the single summary message after the loop be queued
                                    // once, however many cells were filled.
                                    gotPropCalcVal = true;
                                    bRow[propCalcCol] = propCalcValue;
                                }
                                else
                                {
                                    // A value already in the cell is kept and compared with the
                                    // calculated one by relative difference. A current value of
                                    // zero is treated as 1.0, so the difference becomes |1 -
                                    // calculated|. Example: current 10.0 and calculated 10.02
                                    // differ by 0.002, which is above 0.001 and warns; 10.005
                                    // passes silently.
                                    double curVal = bRow[propCalcCol];
                                    if (curVal == 0.0) curVal = 1.0;
                                    curVal = Math.Abs(1.0 - (propCalcValue / curVal));
                                    if (curVal > 0.001)
                                    {
                                        //add a warning
                                        PimsMessage theMessage = new PimsMessage("IDS_W062", new string[2] { "BLNXXX", "" }, bRow.Name, "", new string[] { propCalcName, bRow.Name });
                                        PimsSession.Singleton.PimsMessages.Add(theMessage);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (gotPropCalcVal)
            {
                PimsMessage theMessage = new PimsMessage("IDS_W091", new string[2] { "", "" }, "", "", new string[0] { });
                PimsSession.Singleton.PimsMessages.Add(theMessage);
            }
            // The flag is cleared so that fills made by the INDEX step are reported by their own
            // summary message.
            gotPropCalcVal = false;

            // Index-Property Conversions
            if (HaveTable("INDEX"))
            {
                // Identify Index-Property pairs, to be used in interpolation.
                bool firstRow = true;
                PimsTableRow indexRow = null;
                // INDEX rows are read in consecutive pairs: the first row of a pair is the index,
                // the second the property interpolated from it. A trailing unpaired row is
                // ignored. A pair is skipped when its property row's name is also a
                // property-calculator tag.
                foreach (PimsTableRow pIndexRow in INDEX.Rows)
                {
                    if (firstRow)
                    {
                        indexRow = pIndexRow;
                        firstRow = false;
                    }
                    else
                    {
                        firstRow = true;
                        // -----------------------------------------------------------------
                        // Only one level of Index-Property Conversion is allowed!
                        // Check two calculations:	(1) Index  <- Index
                        //							(2) Property <- Index
                        // -----------------------------------------------------------------
                        //---If False, then no Index-Index or Prop-Index combination.
                        if (!Tags.PropCalcTagHash.ContainsKey(pIndexRow.Name))
                        {
                            PimsTableColumn IndexCol = BLNXXX.Columns[indexRow.Name];
                            // The property column is created even when the index column is missing
                            // from BLNXXX; nothing is interpolated in that case.
                            PimsTableColumn PropCol = BLNXXX.AddColumn(pIndexRow.Name);
                            int valid_points;
                            double propValue;
                            double error;
                            if (IndexCol != null && PropCol != null)
                            {
                                valid_points = 0;
                                // The point arrays are filled only when both rows have the same
                                // element count. Values come from the INDEX columns in column
                                // order until the last slot is filled, and valid_points ends as
                                // that last slot's position. Example: ElemCount 4 fills positions
                                // 0 to 3 and passes valid_points 3 to Interpolate.
                                double[] xx = new double[indexRow.ElemCount];
                                double[] yy = new double[pIndexRow.ElemCount];
                                if (indexRow.ElemCount == pIndexRow.ElemCount)
                                {
                                    foreach (PimsTableColumn pIndexCol in INDEX.Columns)
                                    {
                                        xx[valid_points] = indexRow[pIndexCol];
                                        yy[valid_points] = pIndexRow[pIndexCol];
                                        if (valid_points == pIndexRow.ElemCount - 1)
                                            break;
                                        valid_points++;
                                    }

                                    // Only BLNXXX rows that hold an index value are visited. A row
                                    // is skipped when GetRecursion finds an entry for either the
                                    // property or the index on that stream.
                                    foreach (PimsTableRow BLNXXXRow in IndexCol.SparseRowEntries)
                                    {
                                        PimsRecursion theRecursion1 = GetRecursion(pIndexRow.Name, BLNXXXRow.Name);
                                        if (theRecursion1 == null)
                                        {
                                            PimsRecursion theRecursion2 = GetRecursion(indexRow.Name, BLNXXXRow.Name);
                                            if (theRecursion2 == null)
                                            {
                                                
                                                InterpolationResult result = Interpolate( xx, yy, valid_points, BLNXXXRow[IndexCol], out propValue, out error );
                                                // On success, an empty property cell takes the
                                                // interpolated value, and a filled one is compared
                                                // using the same 0.001 relative tolerance as the
                                                // property calculators. Any other result queues a
                                                // warning carrying the index value that could not be
                                                // interpolated.
                                                if ( result == InterpolationResult.OK )
                                                {
                                                    if (BLNXXXRow[PropCol] == PimsTable.EMPTYVAL)
                                                    {
                                                        gotPropCalcVal = true;
                                                        BLNXXXRow[PropCol] = propValue;
                                                    }
                                                    else
                                                    {
                                                        double curVal = BLNXXXRow[PropCol];
                                                        if (curVal == 0.0) curVal = 1.0;
                                                        curVal = Math.Abs(1.0 - (propValue / curVal));
                                                        if (curVal > 0.001)
                                                        {
                                                            PimsMessage theMessage = new PimsMessage("IDS_W067_3", new string[2] { "BLNXXX", "INDEX" }, BLNXXXRow.Name, PropCol.Name, new string[] { PropCol.Name, BLNXXXRow.Name });
                                                            PimsSession.Singleton.PimsMessages.Add(theMessage);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    PimsMessage theMessage = new PimsMessage("IDS_W195", new string[2] { "BLNXXX", "INDEX" }, BLNXXXRow.Name, IndexCol.Name, new string[] { IndexCol.Name, BLNXXXRow[IndexCol].ToString("F4"), BLNXXX.TableName });
                                                    PimsSession.Singleton.PimsMessages.Add(theMessage);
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

            // One summary message covers every property cell filled by interpolation.
            if (gotPropCalcVal)
            {
                PimsMessage theMessage = new PimsMessage("IDS_W092", new string[2] { "", "" }, "", "", new string[0] { });
                PimsSession.Singleton.PimsMessages.Add(theMessage);
            }

            //Check for overwriting of PGUESS properties
            foreach (PimsTableRow pGuessRow in pPGUESSs.Rows)
            {
                // Only PGUESS rows with at most one field are checked. Any BLNXXX cell that such a
                // row also guesses is cleared with a warning, so the PGUESS value is the only one
                // left for that stream and property. Example: a PGUESS SPG of 0.82 and a BLNXXX
                // SPG of 0.85 for STR1 leave the BLNXXX cell empty. The SPG step below then takes
                // STR1's VTW from the guess through GetSPGfromPGUESS.
                if (pGuessRow.Field.Count <= 1)
                {
                    PimsTableRow pBLNXXXRow = BLNXXX.Rows[pGuessRow.Name];
                    if (pBLNXXXRow != null)
                    {
                        foreach (PimsTableColumn pGuessColumn in pGuessRow.SparseColumnEntries)
                        {
                            PimsTableColumn pBLNXXXCol = BLNXXX.Columns[pGuessColumn.Name];
                            if (pBLNXXXCol != null && pBLNXXXRow[pBLNXXXCol] != PimsTable.EMPTYVAL)
                            {
                                PimsMessage theMessage = new PimsMessage("IDS_W697", new string[0], "", "", new string[] { pBLNXXXCol.Name, pBLNXXXRow.Name });
                                PimsSession.Singleton.PimsMessages.Add(theMessage);
                                pBLNXXXRow[pBLNXXXCol] = PimsTable.EMPTYVAL;
                            }
                        }
                    }
                }
            }

            if (HaveTable("PCALC"))
            {
                double val;
                // Each PCALC row derives properties of the stream in Field[0] from the stream in
                // Field[1]: target = source value × PCALC factor + PCALCB offset. The offset is 0
                // when PCALCB has no row or value. Example: source SPG 0.80, factor 1.05 and
                // offset 0.01 give 0.85. Rows whose source has no BLNXXX row are skipped.
                foreach (PimsTableRow pPCalcRow in PCALC.Rows)
                {
                    PimsTableRow pBLNXXXRow2 = null;

                    //added condition to make sure scenario with single row can be run.
                    if (pPCalcRow.Field[1] != null)
                    {
                        pBLNXXXRow2 = BLNXXX.Rows[pPCalcRow.Field[1]];
                    }
                    if (pBLNXXXRow2 != null)
                    {
                        // The target row is created when missing. PCALC rows are applied in table
                        // order, so a later row can use a target filled by an earlier row as its
                        // source.
                        PimsTableRow pBLNXXXRow = BLNXXX.AddRow(pPCalcRow.Field[0]);
                        PimsTableRow pPCALCBRow = null;
                        if (HaveTable( PCALCB.TableName ))
                        {
                            // pPCALCBRow is the PCALCB row with the same name as the PCALC row,
                            // and supplies a per-column offset.
                            pPCALCBRow = PCALCB.Rows[pPCalcRow.Name];
                        }
                        foreach (PimsTableColumn pPCalcColumn in PCALC.Columns)
                        {
                            if (pPCalcRow[pPCalcColumn] != PimsTable.EMPTYVAL)
                            {
                                //for recurrent tables, make sure recurrent entry can't depend on itself
                                PimsRecursion pPCALCRecursion = GetRecursion(pPCalcColumn.Name, pPCalcRow.Field[0], false);
                                PimsRecursion pBLNXXXRecursion = GetRecursion(pPCalcColumn.Name, pPCalcRow.Field[1], false);
                                // A recursion entry for the target stream clears the factor in
                                // PCALC itself and queues a warning. Later readers of PCALC,
                                // including GetSPGfromPGUESS and the submodel step below, then no
                                // longer see that factor.
                                if (pPCALCRecursion != null)
                                {
                                    // We have PropX_yyyymmdd <-- PropY, and yyyymmdd is in the future.
                                    // Always ignore the data.
                                    pPCalcRow[pPCalcColumn] = PimsTable.EMPTYVAL;
                                    PimsMessage theMessage = new PimsMessage("IDS_W054", new string[1] { "BLNXXX" }, pPCalcRow.Name, pPCalcColumn.Name, new string[] { pPCalcColumn.Name, pPCalcRow.Field[0] });
                                    PimsSession.Singleton.PimsMessages.Add(theMessage);
                                }
                                else
                                {
                                    //pointer to column in BLNXXX
                                    theColumn = BLNXXX.Columns[pPCalcColumn.Name];
                                    if (theColumn != null)
                                    {
                                        if (pBLNXXXRow2[theColumn] != PimsTable.EMPTYVAL)
                                        {
                                            val = 0.0;
                                            if (pPCALCBRow != null)
                                            {
                                                if (pPCALCBRow[pPCalcColumn.Name] != PimsTable.EMPTYVAL)
                                                    val = pPCALCBRow[pPCalcColumn.Name];
                                            }
                                            //make sure we don't also find a Str_2/Stream3 row when we're setting the applied value
                                            //of Stream 3 two Str_2 in a blend5 type "table" with multiple blendstreams
                                            if (pBLNXXXRow[theColumn] == PimsTable.EMPTYVAL)
                                            {
                                                pBLNXXXRow[theColumn] = pBLNXXXRow2[theColumn] * pPCalcRow[pPCalcColumn] + val;
                                            }
                                            else
                                            {
                                                // When the target already holds a value, the first
                                                // value wins. The PCALC factor is cleared and a
                                                // warning queued, with the same effect on later
                                                // PCALC readers as above.
                                                pPCalcRow[pPCalcColumn] = PimsTable.EMPTYVAL;
                                                PimsMessage theMessage = new PimsMessage("IDS_W054", new string[1] { "BLNXXX" }, pPCalcRow.Name, pPCalcColumn.Name, new string[] { pPCalcColumn.Name, pPCalcRow.Field[0] });
                                                PimsSession.Singleton.PimsMessages.Add(theMessage);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //We handle relativeqty values separately, we calculate these as we did below
                //before but ignore the (prop, Stream3, 20070301) rows were looking for
                //(prop, Stream3, 20070301-QUALITYNAME)
                foreach (PimsTableSubmodel pSubmodel in Submodels)
                {
                    //Only relative is IsTimePeriodic for now
                    PimsTableSubmodel pTable = GetSubmodelTable(pSubmodel.TableName);
                    // In each enabled submodel table, a cell holding 999.0 or -999.0 is replaced
                    // by the PCALC-derived value of its row's quality, keeping the sign. The
                    // column name is matched against Field[0] of the PCALC rows. Each matching row
                    // with a factor for that quality and a filled source in BLNXXX overwrites the
                    // cell, so the last such row wins. Example: -999.0 with source 0.80, factor
                    // 1.0 and no offset becomes -0.80.
                    if (!pTable.IsDisabled)
                    {
                        ArrayList relativeQualityList = new ArrayList();
                        //do the relative quantity values here
                        foreach (PimsTableRow pTableRow in pTable.Rows)
                        {
                            foreach (PimsTableColumn pTableColumn in pTable.Columns)
                            {
                                if (!relativeQualityList.Contains(pTableColumn.Name) && Math.Abs(pTableRow[pTableColumn]) == 999.0)
                                {
                                    // onlyReceipt is the sign of the marker, +1.0 or -1.0, and
                                    // multiplies the derived value.
                                    Double onlyReceipt = pTableRow[pTableColumn] / Math.Abs(pTableRow[pTableColumn]);
                                    if (pTableRow.Quality.Value != null)
                                    {
                                        // The row's quality must be a column in both PCALC and
                                        // BLNXXX. PCALCB, when present, supplies an optional
                                        // offset per PCALC row under the same quality.
                                        PimsTableColumn pPCALCQualitycol = PCALC.Columns[pTableRow.Quality.Value];
                                        if (pPCALCQualitycol != null)
                                        {
                                            theColumn = BLNXXX.Columns[pTableRow.Quality.Value];
                                            if (theColumn != null)
                                            {
                                                PimsTableColumn PCALCBRowQualityCol = null;
                                                if (PCALCB != null)
                                                {
                                                    PCALCBRowQualityCol = PCALCB.Columns[pTableRow.Quality.Value];
                                                }

                                                //Loop through  (prop, Stream3, 20070301-QUALITYNAME) rows
                                                bool UseAllPCalcRows = true;
                                                foreach (PimsTableRow pPCALCRow in PCALC.Rows)
                                                {
                                                    if (pPCALCRow.Field[0] != pTableColumn.Name)
                                                        continue;
                                                    else
                                                        UseAllPCalcRows = false;
                                                    if (pPCALCRow[pPCALCQualitycol] != PimsTable.EMPTYVAL)
                                                    {
                                                        PimsTableRow pBLNXXXRow2 = BLNXXX.Rows[pPCALCRow.Field[1]];
                                                        if (pBLNXXXRow2 != null && pBLNXXXRow2[theColumn] != PimsTable.EMPTYVAL)
                                                        {
                                                            if (PCALCBRowQualityCol != null && PCALCBRowQualityCol[pPCALCRow.Name] != PimsTable.EMPTYVAL)
                                                                val = PCALCBRowQualityCol[pPCALCRow.Name];
                                                            else
                                                                val = 0.0;
                                                            pTableRow[pTableColumn] = onlyReceipt * (pBLNXXXRow2[theColumn] * pPCALCRow[pPCALCQualitycol] + val);
                                                        }
                                                    }
                                                }
                                                // A column name enters relativeQualityList when no
                                                // PCALC row has it in Field[0]. The test at the top
                                                // of the column loop then skips that column for the
                                                // table's remaining rows.
                                                if (UseAllPCalcRows)
                                                    relativeQualityList.Add(pTableColumn.Name);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //SPGFUNC
            theColumn = BLNXXX.Columns["SPG"];
            // BLNXXX SPG values become material VTWs. A filled SPG gives VTW = base × SPG, where
            // the base is GVTW for gas materials and XVTW otherwise. Example: base 2.0 and SPG
            // 0.85 give VTW 1.7.
            if (theColumn != null)
            {
                foreach (PimsTableRow pBLNXXXRow in BLNXXX.Rows)
                {
                    // Rows whose name does not resolve to a material are passed over.
                    PimsMaterial pBLNXXXMtl = Tags.Materials(pBLNXXXRow.Name);
                    if (pBLNXXXMtl != null)
                    {
                        double dXVTW;
                        if (pBLNXXXMtl.IsGas)
                            dXVTW = Settings.GVTW;
                        else
                            dXVTW = Settings.XVTW;
                        // For an empty SPG, a material with no VTW first gets the bare base.
                        // GetSPGfromPGUESS may then replace it from PGUESS or a PCALC chain; if
                        // that fails the earlier VTW stays. A warning is queued only for streams
                        // that BLNMIX lists.
                        if (pBLNXXXRow[theColumn] == PimsTable.EMPTYVAL)
                        {
                            if (pBLNXXXMtl.VTW == PimsTable.EMPTYVAL)
                            {
                                pBLNXXXMtl.VTW = dXVTW;
                            }
                            if (!GetSPGfromPGUESS(pBLNXXXMtl, dXVTW))
                            {
                                PimsTableRow pBLNMIXRow = BLNMIX.Rows[pBLNXXXRow.Name];
                                if (pBLNMIXRow != null)
                                {
                                    PimsMessage theMessage = new PimsMessage("IDS_W045", new string[3] { "BLNMIX", "WSPECS", "BLNSPEC" }, pBLNXXXRow.Name, "SPG", new string[1] { pBLNXXXRow.Name });
                                    PimsSession.Singleton.PimsMessages.Add(theMessage);
                                }
                            }
                        }
                        else
                        {
                            pBLNXXXMtl.VTW = dXVTW * pBLNXXXRow[theColumn];
                        }
                    }
                }
            }
            else
            {
                // Without an SPG column in BLNXXX, a warning is always queued. On a weight basis,
                // every material's VTW is then reset to the base for its kind, and
                // GetSPGfromPGUESS may refine it; its result is not checked.
                PimsMessage theMessage = new PimsMessage("IDS_W621", new string[2] { "ASSAYS", "BLNPROP" }, "", "", new string[0] { });
                PimsSession.Singleton.PimsMessages.Add(theMessage);
                //if SPGs are not defined in BLNPROP, and we're not volume basis
                if (Settings.VolumeBasis == false)
                {
                    foreach (PimsMaterial pMaterial in Tags.MaterialList)
                    {
                        if( pMaterial.IsGas )
                            pMaterial.VTW = Settings.GVTW;
                        else if( Settings.XVTW == 1.0e30)
                            pMaterial.VTW = 1.0e30;
                        else
                            pMaterial.VTW = Settings.XVTW;

                        //We call this, but ignore the return value.  It was always false prior to the eventifying of vtw.
                        //And we never warn.  Not sure if we should anyway, it seems problematic since we don't always
                        //load the data, so will get warnings even for perfect models we load.
                        GetSPGfromPGUESS(pMaterial, pMaterial.VTW);
                    }
                }
            }

            //the below handles additional crude specification cases
            if (HaveTable("BLNSPEC"))
            {
                // Each BLNSPEC column with a TYPE entry that names a material needs an SPG guess
                // in PGUESS. Without one, its VTW is set to 0.75 × XVTW, overwriting any value set
                // above, and a warning is queued. Example: XVTW 2.0 gives VTW 1.5.
                PimsTableColumn pPGuessSPGCol = null;
                PimsTableRow pBLNSPECTYPERow = BLNSPEC.Rows["TYPE"];
                if (HaveTable("PGUESS")) pPGuessSPGCol = PGUESS.Columns["SPG"];
                if (pBLNSPECTYPERow != null)
                {
                    foreach (PimsTableColumn pBLNSPECCol in BLNSPEC.Columns)
                    {
                        if (pBLNSPECTYPERow[pBLNSPECCol] != PimsTable.EMPTYVAL)
                        {
                            PimsMaterial pMaterial = Tags.Materials(pBLNSPECCol.Name);
                            if (pMaterial != null)
                            {
                                double val = PimsTable.EMPTYVAL;
                                if (pPGuessSPGCol != null)
                                {
                                    val = pPGuessSPGCol[pMaterial.Name];
                                }
                                if (val == PimsTable.EMPTYVAL)
                                {
                                    //this gives a default spg
                                    pMaterial.VTW = Settings.XVTW * .75;
                                    PimsMessage theMessage = new PimsMessage("IDS_W238", new string[1] { "BLNSPEC" }, pBLNSPECTYPERow.Name, pBLNSPECCol.Name, new string[1] { pMaterial.Name });
                                    PimsSession.Singleton.PimsMessages.Add(theMessage);
                                }
                            }
                        }
                    }
                }
            }

            //Last chance
            foreach (PimsMaterial pMaterial in Tags.MaterialList )
            {
                // Final pass over all materials. A VTW at or below zero queues an error. A VTW
                // that is still empty is filled when the material has no alternate tag, or when
                // both it and the alternate's material are crude. The fill tries the base, then
                // UNITS through UpdateVTWFromUnits, then GetSPGfromPGUESS, and each later source
                // that succeeds replaces the earlier value.
                if (pMaterial.VTW <= 0.0)
                {
                    PimsMessage theMessage = new PimsMessage("IDS_E273", new string[0] { }, "", "", new string[1] { pMaterial.Name });
                    PimsSession.Singleton.PimsMessages.Add(theMessage);
                }
                else if (pMaterial.VTW == PimsTable.EMPTYVAL)
                {
                    PimsAltTag pAltTag = Tags.AltMatTags(pMaterial.Name);
                    if (pAltTag == null || (pAltTag.Material.IsCrude && pMaterial.IsCrude))
                    {
                        if (pMaterial.IsGas)
                            pMaterial.VTW = Settings.GVTW;
                        else
                            pMaterial.VTW = Settings.XVTW;
                        UpdateVTWFromUnits(pMaterial.Name);
                        // The warning is raised only when the PGUESS lookup fails and the material
                        // reports NeedSPG. A VTW from the base or UNITS is kept either way.
                        if (!GetSPGfromPGUESS(pMaterial, pMaterial.VTW) && pMaterial.NeedSPG)
                        {
                            PimsMessage theMessage = new PimsMessage("IDS_W370", new string[2] { "GASES", "BLNPROP" }, "", "", new string[1] { pMaterial.Name });
                            PimsSession.Singleton.PimsMessages.Add(theMessage);
                        }
                    }
                }
            }
            return;
        }    //end ConBlnd

        /// <summary>
        ///  This will update a Materials VTW based on the spg, api or vtw columns of the UNITS table, does nothing if none of the columns hold data.
        /// </summary>
        /// <param name="mtlName"></param>
        private void UpdateVTWFromUnits(string mtlName)
        {
            // Sources are taken in priority order VTW, then SPG, then API, and only the first
            // filled one is used. SPG gives base × SPG. API gives base × 141.5 / (131.5 + API);
            // for example, base 1.0 and API 35 give 141.5/166.5 ≈ 0.8498. With no UNITS row or no
            // filled column, VTW is left as it was.
            if (HaveTable("UNITS"))
            {
                PimsTableRow pUnitsRow = UNITS.Rows[mtlName];
                if (pUnitsRow != null)
                {
                    PimsMaterial pUnitMaterial = Tags.Materials(mtlName);
                    if (pUnitMaterial != null)
                    {
                        // The base is XVTW, or GVTW from MainModel's settings for gas materials.
                        double dXVTW = Settings.XVTW;
                        if (pUnitMaterial.IsGas)
                        {
                            dXVTW = MainModel.Settings.GVTW;
                        }

                        // If we have a VTW value, use it.
                        if (pUnitsRow["VTW"] != PimsTable.EMPTYVAL)
                        {
                            pUnitMaterial.VTW = pUnitsRow["VTW"];
                        }
                            // If we have a SPG value, use it.
                        else if (pUnitsRow["SPG"] != PimsTable.EMPTYVAL)
                        {
                            pUnitMaterial.VTW = dXVTW * pUnitsRow["SPG"];
                        }
                            // If we have an API value, use it.
                        else if (pUnitsRow["API"] != PimsTable.EMPTYVAL)
                        {
                            pUnitMaterial.VTW = (dXVTW * 141.5) / (131.5 + pUnitsRow["API"]);
                        }
                    }
                }
            }
        }

        // Materials whose VTW lookup through PCALC is currently in progress.
        private ArrayList m_SPGGuessPath = new ArrayList();

        /// <summary>
        /// Get the specgrav from PGUESS (works if the PCALCULATED property does).
        /// Does not warn on anything.
        /// </summary>
        /// <param name="pMtrl">PimsMaterial to set vtw on.</param>
        /// <param name="dXVTW">Base quantity to use.</param>
        /// <returns></returns>
        bool GetSPGfromPGUESS(PimsMaterial pMtrl, double dXVTW)
        {
            // A PGUESS SPG for the material itself is used first: VTW = dXVTW × SPG. Example:
            // dXVTW 2.0 and SPG 0.85 give 1.7.
            PimsTableRow pPguessRow = PGUESS.Rows[pMtrl.Name];
            PimsTableColumn pUnitsSPGCol = PGUESS.Columns["SPG"];

            // Matching PGUESS row, SPG column, has data, use it.
            if (pPguessRow != null && pUnitsSPGCol != null && pPguessRow[pUnitsSPGCol] != PimsTable.EMPTYVAL)
            {
                pMtrl.VTW = dXVTW * pPguessRow[pUnitsSPGCol];
                return true;
            }

            // We don't have spg data directly, let's look in PCALCULATED
            if (HaveTable("PCALC"))
            {
                // Otherwise only the first PCALC row with the material in Field[0] is considered.
                // Every branch below either returns or breaks, so a failure there ends the search
                // with false even if later rows match.
                foreach (PimsTableRow pRow in PCALC.Rows)
                {
                    if (pRow.Field[0] == pMtrl.Name)
                    {
                        // pCalcb is the additive SPG offset from the PCALCB row of the same name,
                        // and is 0 when there is none.
                        double pCalcb = 0;
                        PimsTableRow pPCalcBRow = null;
                        if (PCALCB != null)
                        {
                            pPCalcBRow = PCALCB.Rows[pRow.Name];
                        }
                        if (pPCalcBRow != null && pPCalcBRow["SPG"] != PimsTable.EMPTYVAL)
                        {
                            pCalcb = pPCalcBRow["SPG"];
                        }
                        PimsMaterial pMtrl2 = Tags.Materials(pRow.Field[1]);

                        // If there is a material in position one of this row in PCALCULATED
                        if (pMtrl2 != null)
                        {
                            // We don't have the vtw for that material, go find it recursively.
                            if (pMtrl2.VTW == PimsTable.EMPTYVAL && pMtrl2 != pMtrl && !m_SPGGuessPath.Contains(pMtrl2))
                            {
                                // The source material's VTW is resolved first through the same
                                // lookup, so chained PCALC rows are followed through their
                                // sources. A material already on the lookup path is not entered again.
                                m_SPGGuessPath.Add(pMtrl);
                                // pMtrl stays on m_SPGGuessPath only while the nested lookup runs.
                                // In a cycle A from B from A, B's lookup finds A on the path,
                                // skips recursion, sees A's VTW still empty and breaks, so both
                                // calls return false.
                                GetSPGfromPGUESS(pMtrl2, dXVTW);
                                m_SPGGuessPath.Remove(pMtrl);
                            }

                            // If we can't retrieve VTW for the target, or don't have a scaling factor then we can't continue
                            if (pMtrl2.VTW == PimsTable.EMPTYVAL || pRow["SPG"] == PimsTable.EMPTYVAL)
                            {
                                break;
                            }

                            // Fix the units, so that the SPG is relative to the VTW.
                            pMtrl.VTW = dXVTW * (pRow["SPG"] * (pMtrl2.VTW / dXVTW) + pCalcb);
                            // The VTW set just above turns the source's VTW back into an SPG by
                            // dividing by dXVTW, applies factor and offset, and converts back.
                            // Example: dXVTW 2.0, source VTW 1.6, factor 1.05 and offset 0.01 give
                            // 2.0 × (0.8 × 1.05 + 0.01) = 1.70.
                            return true;
                        }

                        // We need a PGUESS SPG column for the material we are targeting
                        if (pUnitsSPGCol == null)
                        {
                            break;
                        }

                        // When Field[1] is not a material, it is looked up as a PGUESS row
                        // instead. The search needs that row's SPG guess and the PCALC SPG factor.
                        pPguessRow = PGUESS.Rows[pRow.Field[1]];

                        // Does PGUESS have the required column and row, with sparse data?
                        if (pPguessRow == null || pPguessRow[pUnitsSPGCol] == PimsTable.EMPTYVAL || pRow["SPG"] == PimsTable.EMPTYVAL)
                        {
                            break;
                        }

                        // The guessed SPG is scaled as dXVTW × (factor × SPG + offset). Example:
                        // dXVTW 2.0, guess 0.80, factor 1.0 and offset 0.02 give 1.64.
                        pMtrl.VTW = dXVTW * (pRow["SPG"] * pPguessRow[pUnitsSPGCol] + pCalcb);
                        return true;
                    }
                }
            }

            // Neither property spg, or a pcalculator to spg, were available.
            return false;
        }
    }
}
