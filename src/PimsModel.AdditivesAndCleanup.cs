namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    using System;
	using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Contains the data that will be exchanged between db and client.
    /// </summary>
    /// <remarks>
    /// This class contains the model records. The process model is a single model.
    /// </remarks>
    public partial class PimsModel : PimsGlobalObject
    {
        #region Public Methods


        /// <summary>
        /// Add the additive tables to the model. Also, set the defaults for volume conversion and dilution.
        /// </summary>
        public void GetAdditives()
        {
            double aConversion, aDilution, aGals, aTelConv;
            ArrayList aRemoveCols, aRemoveRows;
            PimsTable aAdditive = this.ADDITIVE;
            PimsTable aLevel = this.ADDLEVS;

            if (!HaveTable("ADDITIVE"))
            {
                return;
            }

            // Process additive levels first because we need to identify quality ordering.
            PimsAdditiveQuality aAdditiveQuality;
            PimsAdditiveLevel aAdditiveLevel;

            PimsTableColumn aSusC = aAdditive.Columns["SUS"];

            if (aSusC == null)
            {
                PimsMessage aMessage = new PimsMessage("IDS_E705", new string[] { "ADDITIVE" });
                PimsSession.Singleton.PimsMessages.Add(aMessage);
                return;
            }

            // There is no ADDLEVS table, so we need to create it.
            if (!HaveTable("ADDLEVS"))
            {
                // The ADDLEVS table is copied from ADDITIVE and the two are then split column by
                // column, so each column ends up in exactly one of them. SUS is always removed
                // from the copy.
                aLevel = aAdditive.ReplicateTable("ADDLEVS");
                aRemoveCols = new ArrayList(aAdditive.Columns.ColumnList.Count);
                aRemoveRows = new ArrayList(aLevel.Columns.ColumnList.Count);

                foreach (PimsTableColumn aLevelC in aLevel.Columns)
                {
                    if (aLevelC.Name == "SUS")
                    {
                        aRemoveRows.Add(aLevelC.Name);
                        continue;
                    }

                    bool aRemoveRow = true;
                    // Loop through aLevel rows checking the current column. 
                    foreach (PimsTableRow aLevelR in aLevel.Rows)
                    {
                        // A column holding only 1 or blank in every row is treated as a level flag
                        // and moves to ADDLEVS; any other value keeps it as an ADDITIVE column.
                        // Example: a column with rows 1, blank, 1 is removed from ADDITIVE and
                        // kept in ADDLEVS.
                        if ((aLevelR[aLevelC.Name] != 1) && (aLevelR[aLevelC.Name] != PimsConstants.NO_VALUE))
                        {
                            aRemoveRow = false;
                            break;
                        }
                    }

                    // If all quality columns with 1 or no values, then the quality is an ADDLEVS row,
                    // otherwise, it is an ADDITIVE column.
                    if (aRemoveRow)
                    {
                        aRemoveCols.Add(aLevelC.Name);
                    }
                    else
                    {
                        aRemoveRows.Add(aLevelC.Name);
                    }
                }

                // Removal happens after the scan because removing columns while enumerating them
                // would change the collection being looped over.
                foreach (string aName in aRemoveCols)
                {
                    aAdditive.Columns.RemoveColumn(aAdditive.Columns[aName]);
                }

                foreach (string aName in aRemoveRows)
                {
                    aLevel.Columns.RemoveColumn(aLevel.Columns[aName]);
                }
            }

            aGals = Settings.GALS;
            aTelConv = Settings.TELCONV;

            foreach (PimsTableColumn aCurCol in aAdditive.Columns)
            {
                bool aIgnore = false;
                // Conversion and dilution are reset for each additive column so a VCONVERT or
                // DILUTION entry from one additive never leaks into the next.
                aConversion = PimsConstants.NO_VALUE;
                aDilution = PimsConstants.NO_VALUE;

                // Skip suscep column.
                if (aCurCol.Name == "SUS")
                {
                    continue;
                }

                // Loop through additive table looking for invalid rows.
                foreach (PimsTableRow aAdditiveR in aAdditive.Rows)
                {
                    // Only rows with an entry for this additive are checked. A row that is also a
                    // material name, or one shared with another additive column, marks the whole
                    // additive as ignored.
                    if (aAdditiveR[aCurCol.Name] != PimsConstants.NO_VALUE)
                    {
                        if (Tags.Materials(aAdditiveR.Name) != null)
                        {
                            PimsMessage aMessage = new PimsMessage("IDS_E271", new string[0], aAdditiveR.Name, "", aAdditiveR.Name);
                            PimsSession.Singleton.PimsMessages.Add(aMessage);
                            aIgnore = true;
                        }

                        // Get additive specific values for conversion and dilution.
                        if (aAdditiveR.Name == "VCONVERT")
                        {
                            aConversion = aAdditiveR[aCurCol.Name];
                        }
                        else if (aAdditiveR.Name == "DILUTION")
                        {
                            aDilution = aAdditiveR[aCurCol.Name];
                        }
                        else
                        {
                            // Check for multiple additives on same row.
                            foreach (PimsTableColumn aOtherCol in aAdditive.Columns)
                            {
                                if (aOtherCol != aCurCol &&
                                    (aOtherCol.Name != "SUS") &&
                                    aAdditiveR[aOtherCol.Name] != PimsConstants.NO_VALUE)
                                {
                                    PimsMessage aMessage = new PimsMessage("IDS_W351", new string[0],
                                                                         aAdditiveR.Name,
                                                                         aOtherCol.Name,
                                                                         aAdditiveR.Name);
                                    PimsSession.Singleton.PimsMessages.Add(aMessage);
                                    aIgnore = true;
                                }

                            }
                        }

                        // lets ditch quick if we know this is overlapping some other required
                        // entity
                        if (aIgnore)
                        {
                            // Once the additive is marked ignored, further rows are not scanned,
                            // so only the first conflict is reported.
                            break;
                        }

                    }
                }

                //////////////////////////////////////////////////////////////////////////
                // If we know we need to keep the additive, it is good, go ahead and 
                // add it.
                // 
                if (!aIgnore)
                {
                    // First we need to make sure this is not overlapping with some quality 
                    PimsQuality aQuality = Tags.Qualities(aCurCol.Name);
                    if (aQuality != null)
                    {
                        // let's see if we have table references beyond blending
                        foreach (string aTableReference in aQuality.TableReferenceList)
                        {
                            // A quality with the same name as the additive is allowed only when
                            // every table referencing it is BLNSPEC or BLNSPEX; any other
                            // reference drops the additive with a warning.
                            if (aTableReference != "BLNSPEC" && aTableReference != "BLNSPEX")
                            {
                                aIgnore = true;
                                break;
                            }
                        }

                        if (aIgnore)
                        {
                            PimsMessage aMessage = new PimsMessage("IDS_W703", new string[0],
                                "", aCurCol.Name, aCurCol.Name);
                            PimsSession.Singleton.PimsMessages.Add(aMessage);
                            continue;
                        }
                    }


                    // Create a new additive tag for each of the colums, then look
                    // at levels to see if they apply to the additive.
                    PimsAdditive aAdditiveTag = Tags.AddAdditive(aCurCol.Name, aAdditive);

                    // Missing VCONVERT falls back to the GALS setting and missing DILUTION to
                    // TELCONV, so every added additive tag has both factors set.
                    if (aConversion == PimsConstants.NO_VALUE)
                    {
                        aAdditiveTag.VolumeConversion = aGals;
                    }
                    else
                    {
                        aAdditiveTag.VolumeConversion = aConversion;
                    }

                    if (aDilution == PimsConstants.NO_VALUE)
                    {
                        aAdditiveTag.DilutionFactor = aTelConv;
                    }
                    else
                    {
                        aAdditiveTag.DilutionFactor = aDilution;
                    }

                    // We need to create follow-on levels, quality order.
                    ArrayList aCheckList = new ArrayList();
                    // For each ADDLEVS quality column, the rows holding this additive are
                    // collected in ADDITIVE row order. That order is the level order that the
                    // slope check below relies on.
                    foreach (PimsTableColumn aLevelQC in aLevel.Columns)
                    {
                        aAdditiveQuality = new PimsAdditiveQuality(aLevelQC.Name);
                        foreach (PimsTableRow aAdditiveR in aAdditive.Rows)
                        {
                            if (aAdditiveR[aCurCol.Name] != PimsConstants.NO_VALUE)
                            {
                                PimsTableRow aLevelR = aLevel.Rows[aAdditiveR.Name];
                                if (aLevelR == null)
                                {
                                    PimsMessage aMessage = new PimsMessage("IDS_E005", new string[0],
                                          aAdditiveR.Name, aLevelQC.Name);
                                    PimsSession.Singleton.PimsMessages.Add(aMessage);
                                    continue;
                                }

                                // aCheckList keys are the row name joined to a quality name. The
                                // multiple-quality warning is raised once per pair, and a pair
                                // already flagged is not added as a level again.
                                if ((aLevelR[aLevelQC.Name] != PimsConstants.NO_VALUE) &&
                                    (!aCheckList.Contains(aLevelR.Name + aLevelQC.Name)))
                                {
                                    foreach (PimsTableColumn aOtherLevelC in aLevel.Columns)
                                    {
                                        if (aOtherLevelC.Name != aLevelQC.Name &&
                                            aLevelR[aOtherLevelC.Name] != PimsConstants.NO_VALUE)
                                        {
                                            PimsMessage aMessage = new PimsMessage("IDS_W352", new string[0],
                                                aLevelR.Name, aOtherLevelC.Name, aCurCol.Name);
                                            PimsSession.Singleton.PimsMessages.Add(aMessage);
                                            aCheckList.Add(aLevelR.Name + aOtherLevelC.Name);
                                        }
                                    }

                                    // Only add level if the user specified a quality level. Although
                                    // the ADDLEVS calculated from the ADDITIVE table, this might not
                                    // be the required behavior.
                                    aAdditiveLevel = new PimsAdditiveLevel(aLevelR.Name);
                                    aAdditiveLevel.LevelAmount = aAdditiveR[aCurCol.Name];
                                    // A level is kept only when the row has a SUS value. Rows
                                    // without susceptibility are dropped, and the level amount
                                    // alone never creates a level.
                                    if (aAdditiveR[aSusC.Name] != PimsConstants.NO_VALUE)
                                    {
                                        aAdditiveLevel.LevelSuscep = aAdditiveR[aSusC.Name];
                                        aAdditiveQuality.AdditiveLevels.Add(aAdditiveLevel);
                                    }

                                }
                            }

                        }

                        // Qualities with no usable levels are not attached, which is what later
                        // raises IDS_E025 for an additive left with none.
                        if (aAdditiveQuality.AdditiveLevels.Count > 0)
                        {
                            aAdditiveTag.AdditiveQualities.Add(aAdditiveQuality);
                        }

                    }

                }
            }

            // Once all ADDLEVS are configured, we can configure BLENDS.
            foreach (PimsAdditive aAdditiveTag in Tags.AdditiveTagList)
            {
                if (aAdditiveTag != null)
                {

                    // Without BLNSPEC no blend mapping is possible, so the loop stops for all
                    // additives, not only the current one.
                    if (!HaveTable("BLNSPEC"))
                    {
                        break;
                    }

                    PimsTableRow aRow = null;

                    // Look for a UTILBUY row for the additive.
                    if (HaveTable("UTILBUY"))
                    {
                        aRow = UTILBUY.Rows[aAdditiveTag.Name];
                    }

                    if (aRow == null)
                    {
                        PimsMessage aMessage = new PimsMessage("IDS_W350", new string[] { aAdditive.TableName }, "", "", aAdditiveTag.Name);
                        PimsSession.Singleton.PimsMessages.Add(aMessage);
                    }
                    else
                    {
                        aAdditiveTag.Description = aRow.Text;
                        // The additive is looked up as an X-prefixed BLNSPEC row, which is built
                        // with nameConcat so it follows the ExtendedTags naming mode.
                        aRow = BLNSPEC.Rows[nameConcat("X", aAdditiveTag.Name)];
                        if (aRow == null)
                        {
                            PimsMessage aMessage = new PimsMessage("IDS_W354", new string[] { aAdditive.TableName }, "", "", aAdditiveTag.Name);
                            PimsSession.Singleton.PimsMessages.Add(aMessage);
                        }
                        else
                        {
                            // We need to check for the master quality on each column.
                            foreach (PimsTableColumn aBlnSpecC in BLNSPEC.Columns)
                            {
                                // A zero in the X row is turned into NO_VALUE in place, so zero
                                // and blank both mean "no blend" here and in any later use of
                                // BLNSPEC.
                                if (aBlnSpecC[aRow.Name] == 0)
                                {
                                    aBlnSpecC[aRow.Name] = PimsConstants.NO_VALUE;
                                }

                                if (aBlnSpecC[aRow.Name] != PimsConstants.NO_VALUE)
                                {
                                    // Loop through the qualities of the additive and compare it with
                                    // each bounded quality of the blend looking for a match.  Keep
                                    // in mind that multiple qualities can be mapped to same blend.
                                    foreach (PimsAdditiveQuality aAdditiveQual in aAdditiveTag.AdditiveQualities)
                                    {
                                        // First, we have to verify that the blend has not yet been
                                        // added to the additive qualities list.
                                        if (!aAdditiveQual.AdditiveBlends.Contains(aBlnSpecC.Name))
                                        {
                                            // Now lets find the specification mapped to this quality.
                                            PimsTableRow aQRow = BLNSPEC.Rows[nameConcat("N", aAdditiveQual.Name)];
                                            // The N-prefixed spec row is preferred; the X row is
                                            // tried only when the N row is missing or blank for
                                            // this blend column.
                                            if (aQRow == null || aBlnSpecC[aQRow.Name] == PimsConstants.NO_VALUE)
                                            {
                                                aQRow = BLNSPEC.Rows[nameConcat("X", aAdditiveQual.Name)];
                                            }

                                            // We found a matching quality spec, so lets add the blend.
                                            if (aQRow != null && aBlnSpecC[aQRow.Name] != PimsConstants.NO_VALUE)
                                            {
                                                // A blend is recorded only if it also exists in
                                                // BLENDS, and at most once per quality.
                                                PimsTableRow aBlendR = BLENDS.Rows[aBlnSpecC.Name];
                                                if (aBlendR != null)
                                                {
                                                    aAdditiveQual.AdditiveBlends.Add(aBlnSpecC.Name);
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

            // Verify qualities (ADDLEVS and BLENDS) are configured correctly. 
            foreach (PimsAdditive aAdditiveTag in Tags.AdditiveTagList)
            {
                if (aAdditiveTag != null)
                {

                    if (aAdditiveTag.AdditiveQualities.Count == 0)
                    {
                        PimsMessage aMessage = new PimsMessage("IDS_E025", new string[] { "ADDITIVE" }, "", aAdditiveTag.Name, aAdditiveTag.Name);
                        PimsSession.Singleton.PimsMessages.Add(aMessage);
                    }

                    foreach (PimsAdditiveQuality aAdditiveQual in aAdditiveTag.AdditiveQualities)
                    {
                        if (Tags.Qualities(aAdditiveQual.Name) == null)
                        {
                            PimsMessage aMessage = new PimsMessage("IDS_E220", new string[0], "", "", aAdditiveQual.Name);
                            PimsSession.Singleton.PimsMessages.Add(aMessage);
                        }

                        int aLevelCount = aAdditiveQual.AdditiveLevels.Count;

                        if (aLevelCount > 0)
                        {
                            // Only the last level's name is checked against the quality tags, not
                            // every level.
                            aAdditiveLevel = (PimsAdditiveLevel)aAdditiveQual.AdditiveLevels[aLevelCount - 1];
                            if (Tags.Qualities(aAdditiveLevel.Name) == null)
                            {
                                PimsMessage aMessage = new PimsMessage("IDS_E220", new string[0], "", "", aAdditiveLevel.Name);
                                PimsSession.Singleton.PimsMessages.Add(aMessage);
                            }
                        }
                        else
                        {
                            PimsMessage aMessage = new PimsMessage("IDS_E024", new string[] { "ADDITIVE" }, "", aAdditiveQual.Name, aAdditiveQual.Name);
                            PimsSession.Singleton.PimsMessages.Add(aMessage);
                        }


                        // Compare levels with each quality. We need to make sure they are
                        // correctly ordered to ensure the search algorithm will work correcty.
                        double aMinSlope = PimsConstants.NO_VALUE;
                        PimsAdditiveLevel aFrstLevel = null;

                        foreach (PimsAdditiveLevel aCurLevel in aAdditiveQual.AdditiveLevels)
                        {
                            if (aFrstLevel == null)
                            {
                                aFrstLevel = aCurLevel;
                                // The first level is expected to be zero amount with zero
                                // susceptibility; anything else only warns.
                                if (aFrstLevel.LevelAmount != 0)
                                {
                                    PimsMessage aMessage = new PimsMessage("IDS_W624", new string[] { "ADDITIVE" },
                                                                         aFrstLevel.Name, aAdditiveTag.Name, aAdditiveTag.Name, aAdditiveQual.Name);
                                    PimsSession.Singleton.PimsMessages.Add(aMessage);
                                }

                                if (aFrstLevel.LevelSuscep != 0)
                                {
                                    PimsMessage aMessage = new PimsMessage("IDS_W625", new string[] { "ADDLEVS", "ADDITIVE" },
                                                                         aFrstLevel.Name, "SUS", aAdditiveTag.Name, aAdditiveQual.Name);
                                    PimsSession.Singleton.PimsMessages.Add(aMessage);

                                }
                            }
                            else
                            {
                                // Two levels with equal amounts divide by zero and yield an
                                // infinite or NaN slope rather than an exception.
                                double aCurrentSlope = ((aCurLevel.LevelSuscep - aFrstLevel.LevelSuscep) /
                                                       (aCurLevel.LevelAmount - aFrstLevel.LevelAmount));

                                if (aCurrentSlope >= aMinSlope)
                                {
                                    PimsMessage aMessage = new PimsMessage("IDS_W051", new string[] { "ADDLEVS" },
                                                                         aCurLevel.Name, "", aAdditiveTag.Name, aAdditiveQual.Name);
                                    PimsSession.Singleton.PimsMessages.Add(aMessage);
                                }

                                aMinSlope = aCurrentSlope;
                                // The slope is measured between neighbouring levels, not from the
                                // first level, because the base moves on each step.
                                aFrstLevel = aCurLevel;
                            }
                        }
                    }

                }
            }

        }

        /// <summary>
        /// This function deals with quality scale factors. Qualities are updated with
        /// new scale factors based on the INTERACT and SCALE tables.
        /// </summary>
        public void SetQualityScaleFactors()
        {

            PimsTable aInteract = INTERACT;
            // -----------------------------------------------------------
            // First we need to expand process-process and process-org interactions into
            // the ORG-PROCESS determination. Also, we need to configure grouped interactions
            // as well.
            //
            if (aInteract != null)
            {
                // Determine whether the INTERACT table is process or ORG-PROCESS by confirming
                // that all the interactions are member of the quality hash.
                bool aPureInteract = true;
                // Every INTERACT column must be a known quality for the table to be treated as
                // process-process/process-org and expanded; one unknown column skips expansion.
                foreach (PimsTableColumn aColumn in aInteract.Columns)
                {
                    if (!Tags.QualityHash.ContainsKey(aColumn.Name))
                    {
                        aPureInteract = false;
                        break;
                    }
                }

                // Do INTERACT table expansion of process-process and process-org.
                if (aPureInteract)
                {
                    // The original content is kept in INTERACTORG and INTERACT is cleared and
                    // rebuilt from it, so the expansion must run only once per model.
                    PimsTable aOrgInteract = aInteract.ReplicateTable("INTERACTORG");
                    aInteract.Clear();
                    // Setup base rows and columns and add any row or column defaults.
                    foreach (PimsTableRow aOrgInteractR in aOrgInteract.Rows)
                    {
                        aInteract.AddColumn(aOrgInteractR.Field[0]);
                        aInteract.AddColumn(aOrgInteractR.Field[1]);
                    }

                    string aLastProcess = "";
                    string aRowIndex = "";
                    string aLastOrg = "";
                    PimsTableRow aNewRow;
                    foreach (PimsTableColumn aOrgInteractC in aOrgInteract.Columns)
                    {
                        aLastProcess = "";
                        foreach (PimsTableRow aOrgInteractR in aOrgInteract.Rows)
                        {
                            if (aOrgInteractR[aOrgInteractC] != PimsConstants.NO_VALUE)
                            {
                                // A process header row with a zero entry is emitted only when
                                // Field[0] changes. This assumes the rows for one process are
                                // adjacent, and aLastProcess is reset at the start of each column.
                                if (aLastProcess != aOrgInteractR.Field[0])
                                {
                                    aRowIndex = nameConcat(aOrgInteractC.Name, aOrgInteractR.Field[0]);
                                    aLastProcess = aOrgInteractR.Field[0];
                                    aNewRow = aInteract.AddRow(aRowIndex);
                                    aNewRow[aLastProcess] = 0;
                                    aNewRow.Text = aOrgInteractC.Name + " in " + aOrgInteractR.Field[0];
                                }

                                aRowIndex = nameConcat(aOrgInteractC.Name, aOrgInteractR.Field[1]);
                                aNewRow = aInteract.AddRow(aRowIndex);
                                aNewRow[aLastProcess] = aOrgInteractR[aOrgInteractC];
                                aLastOrg = aOrgInteractR.Field[1];
                            }
                        }

                        // After each column a closing row is added for the last org seen. aLastOrg
                        // is not cleared, so a column with no entries repeats the previous
                        // column's org.
                        if (aLastOrg.Length > 0)
                        {
                            aRowIndex = nameConcat(aOrgInteractC.Name, aLastOrg);
                            aNewRow = aInteract.AddRow(aRowIndex);
                            aNewRow[aLastOrg] = 0;
                            aNewRow.Text = aOrgInteractC.Name + " in " + aLastOrg;
                        }

                    }
                }
            }

            // -----------------------------------------------------------
            // Apply the SCALE factors to qualities that have no ORG-PROCESS interaction.
            //

            if (HaveTable("SCALE") && SCALE.Columns["SCALE"] != null)
            {
                foreach (PimsTableRow aScaleR in SCALE.Rows)
                {
                    // SPG is never scaled here.
                    if (aScaleR.Name != "SPG")
                    {
                        bool aFoundScaleFactor = false;
                        if (aInteract != null)
                        {
                            // A SCALE factor is skipped for any quality that heads an INTERACT
                            // row, because that quality's scaling comes from the interaction
                            // instead.
                            foreach (PimsTableRow aInteractR in aInteract.Rows)
                            {
                                if (aInteractR.Field[0] == aScaleR.Name)
                                {
                                    aFoundScaleFactor = true;
                                    break;
                                }
                            }
                        }

                        if (!aFoundScaleFactor)
                        {
                            // Find quality tag.
                            PimsQuality aQualityTag = Tags.Qualities(aScaleR.Name);

                            // Qualites that have a WEIGHT/VOLUME line should not have SCALE factors set.
                            if (aQualityTag != null && aQualityTag.WeightFactor == PimsConstants.NO_VALUE)
                            {
                                aQualityTag.ScaleFactor = aScaleR["SCALE"];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set the SPEC row corresponding to the volume/weight conversion in the WSPECS table.
        /// </summary>
        public void SetWeightQualities()
        {
            PimsTable aTable = WSPECS;

            // Without WSPECS, SUL and BTU default to weight qualities.
            if (!HaveTable("WSPECS"))
            {
                PimsQuality aQuality;
                aQuality = m_Tags.Qualities("SUL");
                if (aQuality != null)
                {
                    aQuality.WeightQuality = true;
                }

                aQuality = m_Tags.Qualities("BTU");
                if (aQuality != null)
                {
                    aQuality.WeightQuality = true;
                }

            }
            else
            {
                foreach (PimsTableRow aRow in aTable.Rows)
                {
                    PimsQuality aQuality = m_Tags.Qualities(aRow.Name);
                    if (aQuality != null)
                    {
                        aQuality.WeightQuality = true;
                        // FACTOR may be blank; then the quality is still a weight quality but gets
                        // no volume equivalent.
                        aQuality.WeightFactor = aRow["FACTOR"];

                        if (aQuality.WeightFactor != PimsConstants.NO_VALUE)
                        {
                            aQuality.VolumeEquivalent = aRow.Text;
                            // There may not be a volume conversion if a qual bounds in one direction.
                            PimsQuality aVolQuality = m_Tags.Qualities(aRow.Text);
                            if (aVolQuality != null)
                            {
                                // Assume a scale factor of one for quality = 1 weight/volume. It doesn't
                                // make sense in some cases, but allows the quality to work if the user
                                // did not specify other values.
                                aVolQuality.ScaleFactor = aQuality.WeightFactor;
                            }
                        }
                    }
                }
            }

            // If the volume basis equations have been lumped to volume, we need to configure
            // SPV as a weight quality because it's managed on a weight basis.
            if (!Settings.VolumeBasis && Settings.SCD_Enabled)
            {
                PimsQuality aQuality = m_Tags.Qualities("SPV");
                if (aQuality != null)
                {
                    if (!aQuality.WeightQuality)
                    {
                        aQuality.WeightQuality = true;
                    }
                }
            }
        }


        /// <summary>
        /// Remove tags and rows/columns in disable table.
        /// </summary>
        /// <remarks>
        /// All rows and columns with non-blank text in disable column are removed
        /// because LP chokes with "zero column and row" without this code.
        ///
        /// However, we go about it the way that the old PIMS.EXTEND does it(even
        /// though we have a check for non-unique names), because we want to get the
        /// effect of removing all tags that have been disabled... The disable function
        /// of MDifier only works on an active tag by tag basis, but this function was
        /// more generalized.
        ///
        /// All we know is that a row or column with an entry is a disabled tag, but they
        /// may not be in use in the table, so looping over the rows and columns on each
        /// table is not an effective way to determine what is disabled, so we have to
        /// build a disabled list of tags that exist in our model.
        /// </remarks>
        public void RemoveDisabledTags()
        {
            PimsTable aDisable = DISABLE;

            // 
            // Loop around the DISABLE table building a list of disabled tags. 
            //
            if (aDisable != null)
            {
                PimsTableColumn aDisableC = aDisable.Columns["DISABLE"];
                if (aDisableC != null)
                {
                    foreach (PimsTableRow aDisableR in aDisable.Rows)
                    {
                        if (aDisableR[aDisableC] != PimsConstants.NO_VALUE)
                        {
                            // Disabling global tags are strange because we need to be sure
                            // to mark the object and type of the tag.
                            if (this.IsGlobal && !String.IsNullOrEmpty(aDisableR.Field[1]))
                            {
                                disableTagList.Add(aDisableR.Field[0] + aDisableR.Field[1]);
                                if (aDisableR.Plant.Value.CompareTo(".") == 0)
                                {
                                    disableTagList.Add(aDisableR.Field[0]);
                                }
                            }
                            else
                            {
                                disableTagList.Add(aDisableR.Field[0]);
                            }
                        }
                    }

                }
            }

            // The base code doesn't bother with the model master table because its the 
            // same object, but we need to read it also here just in case.
            if (!IsGlobal)
            {
                aDisable = MainModel.DISABLE;
                if (aDisable != null)
                {
                    PimsTableColumn aDisableC = aDisable.Columns["DISABLE"];
                    if (aDisableC != null)
                    {
                        foreach (PimsTableRow aDisableR in aDisable.Rows)
                        {
                            if (aDisableR[aDisableC] != PimsConstants.NO_VALUE)
                            {
                                // Check the plant for a match with this model.
                                if (aDisableR.Plant.Value != null)
                                {
                                    if (aDisableR.Plant.Value.CompareTo(Name) == 0 ||
                                        aDisableR.Plant.Value.CompareTo(".") == 0)
                                    {
                                        disableTagList.Add(aDisableR.Field[0]);                                        
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Build the list of disableable table names.
            ArrayList aReqTables = new ArrayList();
            aReqTables.Add("BUY");
            aReqTables.Add("SELL");
            aReqTables.Add("UTILBUY");
            aReqTables.Add("UTILSEL");
            aReqTables.Add("PINV");

            // Need to add solution conditions at the model level.
            foreach (string aStr in aReqTables)
            {
                PimsTable aTable = GetTable(aStr);
                if (aTable != null)
                {
                    PimsTableColumn aDisableC = aTable.Columns["DISABLE"];
                    if (aDisableC != null)
                    {
                        foreach (PimsTableRow aTableR in aTable.Rows)
                        {
                            if (aTableR[aDisableC] != PimsConstants.NO_VALUE)
                            {
                                // If the row is not already on the disableTagList, add it. Otherwise,
                                // we keep a lot of orphaned tags lying around. 
                                if (!disableTagList.Contains(aTableR.Name))
                                {
                                    disableTagList.Add(aTableR.Name);
                                }
                            }
                        }
                    }
                }
            }

            // Refresh the alias list to get the alias tags.
            PimsTable aAlias = ALTTAGS;
            // An alias is disabled when its target is; this uses ALTTAGS without a null check, so
            // the table must exist.
            foreach (PimsTableRow aAliasR in aAlias.Rows)
            {
                if (disableTagList.Contains(aAliasR.Text) && !disableTagList.Contains(aAliasR.Name))
                {
                    disableTagList.Add(aAliasR.Name);
                }
            }

            // Preserve disable inventory behavior.
            PimsTable aAdditive = ADDITIVE;
            PimsTable aUtilBuy = UTILBUY;
            if (aAdditive != null)
            {
                // Verify additives do not appear on UTILBUY too.
                foreach (PimsTableColumn aAdditiveC in aAdditive.Columns)
                {
                    // An additive also listed on UTILBUY is kept enabled with a warning; this
                    // reads UTILBUY without a null check whenever ADDITIVE exists.
                    if (disableTagList.Contains(aAdditiveC.Name) &&
                        aUtilBuy.Rows[aAdditiveC.Name] != null)
                    {
                        disableTagList.Remove(aAdditiveC.Name);
                        PimsMessage aMessage = new PimsMessage("IDS_W680", new string[] { aAdditive.TableName, aUtilBuy.TableName }, "", "", aAdditiveC.Name);
                        PimsSession.Singleton.PimsMessages.Add(aMessage);
                    }
                }
            }

            // Disable materials, utilities and qualities.
            //
            // Remember: Only one of the quality names associated with a quality group gets
            // disabled. All of the other quality names associated with the quality group are
            // removed and replaced. This is necessary to support quality group abstraction.
            // 
            // Blenders should always be part of blend groups, so we can always disable materials 
            // in those tables too.
            //
            // The crude assay library tables are preserved: their rows and columns are not
            // disabled here.
            //
            // Build a hash of tables that we need to preserve with the disable tag for
            // further processing later on. 
            Dictionary < string, int> aPreservedTable = new Dictionary<string, int>();
            
            // Tables named by ASSAYLIB rows keep their disabled rows and columns, but
            // FilterDisabled still runs on them.
            PimsTable aAssayLib = ASSAYLIB;
            foreach (PimsTableRow aAssayLibR in aAssayLib.Rows)
            {
                aPreservedTable[aAssayLibR.Name] = 1; 
            }

            // Loop through the tables disabling rows and columns with our disable tag list.
            foreach (PimsTable aTable in m_Tables)
            {
                // These core tables are neither disabled nor filtered.
                if (aTable.TableName != PimsCoreTables.DISABLE.ToString() &&
                    aTable.TableName != PimsCoreTables.SWING.ToString() &&
                    aTable.TableName != PimsCoreTables.NEWCUT.ToString() &&
                    aTable.TableName != PimsCoreTables.UNITS.ToString() &&
                    aTable.TableName != PimsCoreTables.BLNPROP.ToString() &&
                    aTable.TableName != PimsCoreTables.BLNXXX.ToString() &&
                    aTable.TableName != PimsCoreTables.PCALC.ToString() &&
                    aTable.TableName != PimsCoreTables.CRDBLEND.ToString() &&
                    aTable.TableName != PimsCoreTables.CRDCUTS.ToString())
                {
                    PimsTable aCurrentTable = GetTable(aTable.TableName);
                    
                    //
                    // Enumerate each disable tag, because we want to mark and remove
                    // rows and columns an entry at a time.
                    //
                    if (!aPreservedTable.ContainsKey(aTable.TableName))
                    {
                        foreach (string aString in disableTagList)
                        {
                            // Rows and columns are only marked here; FilterDisabled removes them
                            // afterwards, so the tag list loop never edits the collection it
                            // walks.
                            aCurrentTable.DisableMaterial(aString);
                            aCurrentTable.DisableUtility(aString);
                            m_Tags.RemoveMaterial(aString);
                            m_Tags.RemoveUtility(aString);
                            // Establish the disable tag for further evaluation(validation?).
                            m_Tags.AddDisableTag(aString);
                        }
                    }
                    // Remove the rows and columns that were marked as disabled.
                    aCurrentTable.FilterDisabled();
                }
            }
        }


        /// <summary>
        /// Remove submodels and rows and columns in MIP, BOUNDS, ROWS and CRUDE tables.
        /// </summary>
        public void RemoveDisabledSubmodels()
        {
            //
            // (1) Build a list of disabled submodels from the SUBMODS table
            //
            ArrayList aRemovedSubmodTag = new ArrayList();
            PimsTable aSubmodT = SUBMODS;

            if (HaveTable("SUBMODS"))
            {
                PimsTableColumn aDisableC = aSubmodT.Columns["DISABLE"];
                if (aDisableC != null)
                {
                    foreach (PimsTableRow aSubmodR in aSubmodT.Rows)
                    {
                        if (aSubmodR[aDisableC] != PimsConstants.NO_VALUE)
                        {
                            // Add to submodel disable list.
                            disableSubmodList.Add(aSubmodR.Name);

                            // Remove submodel with model tag link from model tags 
                            // collection so that we don't link the old submodel
                            // to the model.
                            PimsTable aSubmodTable = GetTable(aSubmodR.Name);
                            // The submodel is added to the disable list even when its table does
                            // not exist, so later steps still clean references to it.
                            if (HaveTable(aSubmodR.Name))
                            {
                                // Loop over rows looking for RBAL tags that contain the 
                                // submodel tag of this submodel.
                                foreach (PimsTableRow aRow in aSubmodTable.Rows)
                                {
                                    if (aRow.SystemKey.Value == "RBAL")
                                    {
                                        foreach (PimsTableColumn aColumn in aRow.SparseColumnEntries)
                                        {
                                            // aRemovedSubmodTag collects submodels with an RBAL
                                            // row holding 1 in the column named by Field[1]; it is
                                            // filled but not used later in this method.
                                            if ((aColumn.Name == aRow.Field[1]) && aRow[aColumn] == 1)
                                            {
                                                aRemovedSubmodTag.Add(aSubmodTable.TableName);
                                            }
                                        }
                                    }
                                }
                                 
                                // The submodel table is dropped from both Submodels and Tables so
                                // it is neither linked nor processed further.
                                Submodels.Remove(aSubmodTable);
                                Tables.Remove(aSubmodTable);
                            }
                        }
                    }
                }
            }

            // Should return after we've finished the first step to save some cycles below.
            if (disableSubmodList.Count == 0)
            {
                return;
            }

            //
            // (2) Remove rows and columns for submodels in 
            //     MIP, BOUNDS, RATIO and ROWS tables based 
            //     on the submodel disable list.
            //
            PimsTable aTempTable = null;
            ArrayList aTableList = new ArrayList();
            aTableList.Add("BOUNDS");
            aTableList.Add("MIP");
            aTableList.Add("RATIO");
            aTableList.Add("GASPLANT");

            foreach (string aName in aTableList)
            {
                aTempTable = GetTable(aName);
                //
                // Remove rows from other submodel tables.
                //
                if (HaveTable(aTempTable.TableName))
                {
                    foreach (string aStr in disableSubmodList)
                    {
                        foreach (PimsTableRow aRow in aTempTable.Rows)
                        {
                            // GASPLANT keys the submodel in Field[1]; the other tables use
                            // Field[0].
                            if ((aName=="GASPLANT" && aRow.Field[1] == aStr) ||
                                (aName!="GASPLANT" && aRow.Field[0] == aStr)) 
                            {
                                aRow.MarkRowForDelete = true;
                                PimsMessage aMessage = new PimsMessage("IDS_W644", new string[1] { aTempTable.TableName },
                                                                         "", "", aRow.Name, aName, aStr);
                                PimsSession.Singleton.PimsMessages.Add(aMessage);
                            }
                        }
                    }

                    // Marked rows are removed only after all disabled submodels are scanned,
                    // avoiding edits during enumeration.
                    aTempTable.ClearDeletedRows();
                }
            }

            //
            // Remove columns in other submodel tables.
            //
            aTempTable = ROWS;
            if (HaveTable(aTempTable.TableName))
            {
                foreach (string aStr in disableSubmodList)
                {
                    foreach (PimsTableColumn aColumn in aTempTable.Columns)
                    {
                        // A ROWS column goes if its first field is the submodel or its name starts
                        // with it, so a prefix match can also catch other names sharing that
                        // prefix.
                        if (aColumn.Field[0] == aStr || 
                            aColumn.Name.StartsWith(aStr))
                        {
                            aColumn.MarkColForDelete = true;
                            PimsMessage aMessage = new PimsMessage("IDS_W645", new string[1] { aTempTable.TableName },
                                                                     "", "", aColumn.Name, aTempTable.TableName, aStr);
                            PimsSession.Singleton.PimsMessages.Add(aMessage);
                        }
                    }
                }

                aTempTable.ClearDeletedColumns();
            }

           
        }

        /// <summary>
        /// Remove columns in CRDDISTL when unit deleted from SUBMODS
        /// </summary>
        public void RemoveDisabledCrdUnit()
        {
            PimsTable aCrdDistL = this.GetTable(PimsCoreTables.CRDDISTL.ToString());

            if (aCrdDistL != null)
            {
                foreach (PimsTableColumn aCol in aCrdDistL.Columns)
                {
                    // Submodel unit name in CRDDISTL columns 
                    string aCrudeName = "S" + aCol.Name;
                    if(this.Settings.ExtendedTags)
                    {
                        aCrudeName = aCol.Name;
                    }
                    if (disableSubmodList.Contains(aCrudeName))
                    {
                        aCol.MarkColForDelete = true;
                        PimsMessage aMessage = new PimsMessage("IDS_W645", new string[1] { aCrdDistL.TableName },
                                                                 "", "", aCol.Name, aCrdDistL.TableName, aCrudeName);
                        PimsSession.Singleton.PimsMessages.Add(aMessage);
                        this.m_Tags.RemoveCrudeUnit(aCol.Name);
                    }

                }
                aCrdDistL.ClearDeletedColumns();


                // Remove rows associated to disable submodel, although it's not necessary.
                foreach (PimsTableRow aRow in aCrdDistL.Rows)
                {
                    int aDistCount = 0;
                    // The sparse columns exist only for active CDUs in a crude.
                    foreach (PimsTableColumn aColumn in aRow.SparseColumnEntries)
                    {
                        if (aRow[aColumn] != PimsConstants.NO_VALUE)
                        {
                            aDistCount++;
                        }
                    }
                    if (aDistCount == 0)
                    {
                        aRow.MarkRowForDelete = true;
                    }
                }

                aCrdDistL.ClearDeletedRows();

            }

        }

        /// <summary>
        /// Prepend material entries to the log file.
        /// </summary>
        public void LogMaterials()
        {
            // This block of code prepends a material display to the log file.
            logStrm.Write(logStrm.NewLine);
            logStrm.WriteLine("D I S P L A Y   O F   M A T E R I A L S");
            logStrm.WriteLine("- - - - - - -   - -   - - - - - - - - -");
            logStrm.Write(logStrm.NewLine);
            foreach (PimsMaterial aMaterial in m_Tags.MaterialList)
            {
                logStrm.WriteLine(" Material: " + aMaterial.Name + " Tag type: " + aMaterial.TagType +
                                 " Description: " + aMaterial.Description + " Map: " + aMaterial.PrintMap());
            }
        }

        /// <summary>
        /// Prepend utility entries to the log file.
        /// </summary>
        public void LogUtilities()
        {
            // This block of code prepends a utility display to the log file.
            logStrm.Write(logStrm.NewLine);
            logStrm.WriteLine("D I S P L A Y   O F   U T I L I T I E S");
            logStrm.WriteLine("- - - - - - -   - -   - - - - - - - - -");
            logStrm.Write(logStrm.NewLine);
            foreach (PimsUtility aUtility in m_Tags.UtilityList)
            {
                logStrm.WriteLine(" Utility: " + aUtility.Name + " Tag type: " + aUtility.TagType +
                                  " Description: " + aUtility.Description + " Map: " + aUtility.PrintMap());
            }
        }

        /// <summary>
        /// Prepend table key entries to the log file.
        /// </summary>
        public void LogTableKeys()
        {
            // This block of code prepends a table key display to the log file.
            logStrm.Write(logStrm.NewLine);
            logStrm.WriteLine("D I S P L A Y   O F   T A B L E   S Y S T E M   K E Y S");
            logStrm.WriteLine("- - - - - - -   - -   - - - - -   - - - - - -   - - - -");
            logStrm.Write(logStrm.NewLine);
            foreach (PimsTable aTable in m_Tables)
            {
                aTable.LogTableKeys(logStrm);
            }
        }

        /// <summary>
        /// Prepend table tag entries to the log file.
        /// </summary>
        public void LogTableTags()
        {
            // This block of code prepends a table tag display to the log file.
            logStrm.Write(logStrm.NewLine);
            logStrm.WriteLine("D I S P L A Y   O F   T A B L E   T A G   P A R S E");
            logStrm.WriteLine("- - - - - - -   - -   - - - - -   - - -   - - - - -");
            logStrm.Write(logStrm.NewLine);
            foreach (PimsTable aTable in m_Tables)
            {
                aTable.LogTableTags(logStrm);
            }

            // Display the model tags too.
            foreach (PimsModel aModel in Tags.ModelTagList)
            {
                aModel.LogTableTags();
            }

        }

        /// <summary>
        /// Pad the PCALC table with a row to allow use of a PCALC table for sold materials.
        /// </summary>
        public void PadPCalc()
        {
            PimsTable aSellT = SELL;

            if (aSellT == null)
            {
                return;
            }

            PimsTable aPrompt = PCALC;
            PimsTableColumn aPriceC = SELL.Columns["VPRICE"];
            PimsTableColumn aVolC = SELL.Columns["VOL"];

            // Both columns are needed in the loop below; returning only when both are missing
            // leaves a null column reachable if just one exists.
            if (aVolC == null && aPriceC == null)
            {
                // Table configuration guarantees that this is not possible.
                return;
            }

            foreach (PimsTableRow aSellR in aSellT.Rows)
            {
                // A sold material with a price, or with VOL set to 2, needs an SPG row in PCALC.
                if ((aSellR[aPriceC] != PimsConstants.NO_VALUE) ||
                    (aSellR[aVolC] == 2))
                {
                    bool aFoundTag;
                    PimsAltTag aAltTag;
                    aFoundTag = m_Tags.AltMatTagHash.TryGetValue((string)aSellR.Material, out aAltTag);

                    if (aFoundTag)
                    {
                        PimsTableColumn aColumn = aPrompt.AddColumn("SPG");
                        PimsTableRow aRow = aPrompt.AddRow(nameConcat(aAltTag.Name, aAltTag.Material.Name));
                        // An existing SPG value is kept; only a blank gets the default of 1.
                        if (aRow[aColumn] == PimsConstants.NO_VALUE)
                        {
                            aRow[aColumn] = 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Generate interaction table entries.
        /// </summary>
        /// <return>void</return>
        /// <remarks>INTERACT x EXCLUDED=GENINT</remarks>
        public void GenInt()
        {
            if (!HaveTable("INTERACT"))
            {
                return;
            }

            PimsTable aTable = INTERACT;
            PimsTable aGam0 = PGUESS;
            PimsTable aTarget = BLNTARG;
            PimsTable aMix = BLNMIX;
            PimsTable aBlends = BLENDS;
            PimsTable aSpecs = BLNSPEC;
            PimsTable aScale = SCALE;
            PimsTable aAdj = null;

            if (HaveTable(aTarget.TableName))
            {
                // BLNTARGX is a working copy of BLNTARG in which blank mixed components share out
                // the remaining fraction.
                aAdj = aTarget.ReplicateTable("BLNTARGX");
                Tables.Add(aAdj);
                foreach (PimsTableColumn aTargetC in aAdj.Columns)
                {
                    PimsTableColumn aMixC = aMix.Columns[aTargetC.Name];
                    if (aMixC != null)
                    {
                        int aRemCount = 0;
                        double aTotal = 0;
                        foreach (PimsTableRow aAdjR in aAdj.Rows)
                        {
                            if (aAdjR.Field[1] == null)
                            {
                                double aTemp = aAdjR[aTargetC];
                                if (aTemp == PimsConstants.NO_VALUE)
                                {
                                    PimsTableRow aMixR = aMix.Rows[aAdjR.Name];
                                    if (aMixR != null)
                                    {
                                        if (aMixR[aMixC] != PimsConstants.NO_VALUE)
                                        {
                                            aRemCount++;
                                            // Negative NO_VALUE temporarily marks cells to fill,
                                            // distinguishing them from real blanks.
                                            aAdjR[aTargetC] = -PimsConstants.NO_VALUE;
                                        }
                                    }
                                }
                                else
                                {
                                    aTotal += aTemp;
                                }
                            }
                        }

                        if (aRemCount > 0)
                        {
                            // The rest of 1 is split evenly among the blank mixed components.
                            // Example: given targets 0.3 and 0.5 with two blanks, each blank gets
                            // 0.1. At a total of 0.99 or more the markers revert to blank.
                            if (aTotal < 0.99)
                            {
                                aTotal = (1.0 - aTotal) / aRemCount;
                                foreach (PimsTableRow aAdjR in aAdj.Rows)
                                {
                                    if (aAdjR[aTargetC] == -PimsConstants.NO_VALUE)
                                    {
                                        aAdjR[aTargetC] = aTotal;
                                    }
                                }

                            }
                            else
                            {
                                foreach (PimsTableRow aAdjR in aAdj.Rows)
                                {
                                    if (aAdjR[aTargetC] == -PimsConstants.NO_VALUE)
                                    {
                                        aAdjR[aTargetC] = PimsConstants.NO_VALUE;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (PimsTableRow aRow in aTable.Rows)
            {
                string aQuality = aRow.Name;
                PimsTableColumn aColumn = aGam0.AddColumn(aQuality);
                double aScaleFactor = aScale[aQuality, "SCALE"];
                string aBlend;
                string aSpec;
                string aAdjQual;

                // INTERACT qualities are expected to have scale 1 or none; anything else is an
                // error.
                if (aScaleFactor != PimsConstants.NO_VALUE && aScaleFactor != 1)
                {
                    PimsMessage aMessage = new PimsMessage("IDS_E095", new string[] { "INTERACT" }, "", "", aQuality);
                    PimsSession.Singleton.PimsMessages.Add(aMessage);
                }

                // The min and max start at opposite extremes so the first sparse entry sets both.
                double aMin = PimsConstants.NO_VALUE;
                double aMax = -PimsConstants.NO_VALUE;
                PimsTableRow aBlendRow = aMix.Rows[aRow.Field[1]];
                if (aBlendRow != null)
                {
                    aBlend = aRow.Field[0];

                    // Compute max and min interaction coefficients
                    // to attempt to improve generated coefficient.
                    foreach (PimsTableColumn aCol in aRow.SparseColumnEntries)
                    {
                        if (aRow[aCol] < aMin)
                        {
                            aMin = aRow[aCol];
                        }

                        if (aRow[aCol] > aMax)
                        {
                            aMax = aRow[aCol];
                        }
                    }

                    foreach (PimsTableColumn aMixC in aMix.Columns)
                    {
                        if (aBlendRow[aMixC] != PimsConstants.NO_VALUE)
                        {
                            aSpec = aMixC.Name;
                            PimsTableColumn aSpecC = aSpecs.Columns[aSpec];
                            if (aSpecC != null)
                            {
                                // The spec is accepted if the blend's N row, or failing that its X
                                // row, bounds it.
                                string aNAdj = nameConcat("N", aBlend);
                                bool aFound = false;
                                PimsTableRow aAdjRow = aSpecs.Rows[aNAdj];
                                if (aAdjRow != null)
                                {
                                    if (aAdjRow[aSpecC] != PimsConstants.NO_VALUE)
                                    {
                                        aFound = true;
                                    }
                                }

                                if (!aFound)
                                {
                                    aNAdj = nameConcat("X", aBlend);
                                    aAdjRow = aSpecs.Rows[aNAdj];
                                    if (aAdjRow != null)
                                    {
                                        if (aAdjRow[aSpecC] != PimsConstants.NO_VALUE)
                                        {
                                            aFound = true;
                                        }
                                    }
                                }

                                if (aFound)
                                {
                                    PimsTableRow aOutRow = aGam0.AddRow(aSpec);
                                    // Existing PGUESS values are never overwritten.
                                    if (aOutRow[aColumn] == PimsConstants.NO_VALUE)
                                    {
                                        // The default guess is the midpoint of the interaction
                                        // coefficients. Example: coefficients -2 and 6 give 2.
                                        double aValue = (aMin + aMax) / 2;
                                        if (aAdj != null)
                                        {
                                            PimsTableColumn aAdjtC = aAdj.Columns[aSpec];
                                            double aTotal = PimsConstants.NO_VALUE;
                                            foreach (PimsTableColumn aAdjC in aTable.Columns)
                                            {
                                                double aRate = aRow[aAdjC];
                                                if (aRate != PimsConstants.NO_VALUE && aRate != 0.0)
                                                {
                                                    aAdjQual = aAdjC.Name;
                                                    double aContrib = aAdj[aAdjQual, aSpec];
                                                    if (aContrib != PimsConstants.NO_VALUE)
                                                    {
                                                        if (aTotal == PimsConstants.NO_VALUE)
                                                        {
                                                            aTotal = 0.0;
                                                        }

                                                        // When targets exist, the guess becomes the sum of
                                                        // interaction rate times target fraction. It
                                                        // replaces the midpoint only when at least one term
                                                        // contributes.
                                                        aTotal += aRate * aContrib;
                                                    }
                                                }
                                            }

                                            if (aTotal != PimsConstants.NO_VALUE)
                                            {
                                                aValue = aTotal;
                                            }
                                        }

                                        aOutRow[aColumn] = aValue;
                                    }

                                }
                            }

                        }

                    }

                }

            }

        }

        /// <summary>
        /// Create infeasibility breaker materials.
        /// </summary>
        /// <remarks>INFEAS x = GENINF</remarks>
        public void HandleInfeasibilityBreakers()
        {
            if (!HaveInfeasibilityBreakers())
            {
                return;

            }

            // 99 is the group number used when the group row has none; an existing value is kept.
            int aGroupID = 99;

            //
            // First, we need to create a breaker group called breaker materials that will be active
            // during all spec periods. To create the group, we need to know if the INF group exists,
            // and if not, create it.
            //
            PimsTable aGroups = GROUPS;
            PimsTableColumn aGroupID_F = aGroups.AddColumn("GROUP");

            char aX = 'F';
            int aI = aX;
            string aName = "INF";
            PimsMaterial aMaterial = Tags.Materials(aName);
            // The group takes the first name from INF through INy that is not already a material;
            // reaching 'z' gives up without changes.
            while (aMaterial != null && aI < 'z')
            {
                aI++;
                aX = (char)aI;
                aName = "IN" + aX;
                aMaterial = Tags.Materials(aName);
            }

            if (aI == 'z')
            {
                return;
            }

            PimsTableRow aGroupRow = aGroups.AddRow(aName, "Infeasibility Breakers");
            // Tags are parsed right after adding the row so its GROUP value can be read below.
            GROUPS.ParseRowColTags();
            if (aGroupID_F[aGroupRow] == PimsConstants.NO_VALUE)
            {
                aGroupID_F[aGroupRow] = 99;
            }
            else
            {
                aGroupID = (int)aGroupID_F[aGroupRow];
            }

            //
            // Second, we have to disable time based processing.
            //
            bool aPeriodsActive = PeriodsActive;
            // Periods are switched off while BUY and SELL are edited and restored at the end. An
            // exception in between would leave them off.
            PeriodsActive = false;


            //
            // Third, we need to create the infeasibility magic in 
            //  SELL and BUY
            //

            // ------------------------
            // Create BUY and SELL material if requested
            //
            for (int aBuySellFlag = 1; aBuySellFlag < 3; aBuySellFlag++)
            {
                string aColumnOne;
                string aColumnTwo;
                PimsTable aTable;
                PimsTable aRefTable; // Reference table for null tests.
                string aRelation;
                

                // Pass 1 copies SELL entries into BUY, and pass 2 copies BUY entries into SELL.
                // Each pass uses the paired Keys columns and the direction word for the warning.
                if (aBuySellFlag == 1)
                {
                    aTable = SELL;
                    aRefTable = BUY;
                    aColumnOne = Keys[17];
                    aColumnTwo = Keys[29];
                    aRelation = "greater";
                }
                else
                {
                    aTable = BUY;
                    aRefTable = SELL;
                    aColumnOne = Keys[18];
                    aColumnTwo = Keys[7];
                    aRelation = "less";
                }

                if (aTable != null && aRefTable != null && aTable.Columns[aColumnOne] != null)
                {
                    PimsTableColumn aColumnF1 = aTable.Columns[aColumnOne];
                    PimsTableColumn aColumnVol = aTable.Columns["VOL"];
                    
                    // We need to get everything flowing into the SELL table and create a purchase product
                    // for the BUY table at some premium price factor, but first we have to add the breaker
                    // column to both.
                    PimsTableColumn aReferenceF = aRefTable.AddColumn("GROUP");
                    PimsTableColumn aVolColumn = null;
                    if (aColumnVol != null)
                    {
                        aVolColumn = aRefTable.AddColumn("VOL");
                    }

                    foreach (PimsTableRow aTableR in aTable.Rows)
                    {
                        // A row is mirrored only when it has a first-column entry and the other
                        // table has no row of that name yet. Rows added in pass 1 therefore are
                        // not copied back in pass 2.
                        if (aColumnF1 != null && aTableR[aColumnF1] != PimsConstants.NO_VALUE &&
                            aRefTable.Rows[aTableR.Name] == null)
                        {
                            if (aTableR[aColumnOne] != PimsConstants.NO_VALUE)
                            {
                                // A missing entry in the second column is taken as zero.
                                if (aTableR[aColumnTwo] == PimsConstants.NO_VALUE)
                                {
                                    aTableR[aColumnTwo] = 0;
                                }
                               
                                // Warn when the second column entry is on the wrong side of the first.
                                if ((aRelation == "greater" && aTableR[aColumnTwo] > aTableR[aColumnOne]) ||
                                    (aRelation == "less" && aTableR[aColumnTwo] < aTableR[aColumnOne]))
                                {
                                    string aPurchaseS = aTableR[aColumnTwo].ToString("G5");
                                    string aBoundS = aTableR[aColumnOne].ToString("G5");
                                    PimsMessage aMessage = new PimsMessage("IDS_W758", new string[] { aTable.TableName }, aTableR.Name, aColumnOne, aRelation, aColumnOne, 
                                                                     aColumnTwo, aBoundS, aPurchaseS, aTableR.Name,
                                                                     aTable.TableName);
                                    PimsSession.Singleton.PimsMessages.Add(aMessage);
                                }
                                
                            }
                            //
                            // Add an entry to the reference table where the flow column relates back to the
                            // source table.  The name of the row is the material name from the source table,
                            // and the column name is based on the column name in the source table. If we 
                            // have a VOL column, we have to also track that too.
                            //
                            PimsTableRow aBuySellRow = aRefTable.AddRow(aTableR.Name);
                            // The mirrored column name drops the first character of the source
                            // column name.
                            PimsTableColumn aBuySellC = aRefTable.AddColumn(aColumnOne.Substring(1));
                            aBuySellRow.Text = aTableR.Text;
                            aBuySellRow[aBuySellC] = aTableR[aColumnF1];
                           
                            // Set the material type to match the reference table.
                            PimsMaterial aMaterial2 = Tags.Materials(aTableR.Name);
                            if (aMaterial2 != null)
                            {
                                if (aRefTable.TableName == PimsCoreTables.BUY.ToString())
                                {
                                    aMaterial2.TagType = MaterialType.Purchased;
                                }
                                else if (aRefTable.TableName == PimsCoreTables.SELL.ToString())
                                {
                                    aMaterial2.TagType = MaterialType.Sold;
                                }
                            }

                            if (aColumnVol != null && aVolColumn != null)
                            {
                                // The application of a volume column treatment is too much. The SELL table does
                                // not accept these.
                                if (aTableR[aColumnVol] != PimsConstants.NO_VALUE)
                                {
                                    // For rows mirrored from BUY into SELL that carry VOL, the
                                    // value moves to VPRICE instead of the flow column.
                                    if (aBuySellFlag == 2)
                                    {
                                        aBuySellRow[aBuySellC] = PimsConstants.NO_VALUE;
                                        aBuySellRow["VPRICE"] = aTableR[aColumnF1];
                                    }
                                    else
                                    {
                                        aBuySellRow[aVolColumn] = aTableR[aColumnVol];
                                    }
                                }
                            }

                            // This is an infeasibility breaker type group, that is always part of the feed group activity.
                            aBuySellRow[aReferenceF] = aGroupID; 
                        }
                    }

                    //
                    // Fourth, we need to rebuild the tables and sparse columns that we've affected.
                    //
                    aRefTable.FinalizeStructure();
                    aRefTable.ParseRowColTags();
                }
            }

            //
            // Fifth, restore periods active.
            //
            PeriodsActive = aPeriodsActive;
        }

        /// <summary>
        /// Format name strings in a non-standard way.
        /// </summary>
        /// <param name="msArgs">List of name strings.</param>
        /// <returns>New name</returns>
        public string nameConcat(params string[] msArgs)
        {
            // With extended tags, non-empty parts are joined with ":" and null or empty parts are
            // skipped. Example: ("N","SUL") gives "N:SUL". Otherwise the parts are joined
            // directly, giving "NSUL".
            if (Settings.ExtendedTags)
            {
                StringBuilder aSb = new StringBuilder(50);

                for (int i = 0; i < msArgs.Length; i++)
                {
                    if ((msArgs[i] != null) && (msArgs[i].Length > 0))
                    {
                        if (aSb.Length > 0)
                        {
                            aSb.Append(":");
                        }

                        aSb.Append(msArgs[i]);

                    }
                }

                return aSb.ToString();
            }
            else
            {
                return String.Join("", msArgs);
            }
        }
        #endregion Public Methods
    }
}
