/*
 * Holds the MIP table: it tags rows and columns against a fixed set of system keys, checks and
 * fills in the bound, delta-cap and inventory-transition columns, then writes integer and binary
 * variables, bound constraints, special ordered sets and transition constraints into the XLP
 * model. LoadSystemKeys fills systemColumnKeys, which ParseRowTag and ParseColumnTag then use to
 * set SystemKey and the type codes. Validate rewrites cell values that Generate reads later, such
 * as INVTCST, which becomes a sign flag and is then used as a right-hand side. Both Validate and
 * Generate set m_ParentModel.PeriodContext for each period they walk, and Generate leaves it null
 * once its loops end.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

using Belnelia.SupplyChain.PIMS.ManagedLIB;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// Summary description for PimsTableMIP.
	/// </summary>
	internal class PimsTableMIP : PimsTableStandard
	{
		/// <summary>
		/// Passes "MIP" as the table name to the base constructor along with the model and raw
		/// data.
		/// </summary>
		public PimsTableMIP(PimsModel Model,Array Data)
			: base(Model,"MIP",Data)
		{
		}

		/// <summary>
		/// Makes an empty instance for ReplicateTable to hand to the base class as the clone.
		/// </summary>
		protected PimsTableMIP()
		{
		}

        public override PimsTable ReplicateTable(string replicaName)
        {
            // m_Clone is set to an empty PimsTableMIP before base.ReplicateTable runs, and the
            // result of that call is what gets returned.
            m_Clone = new PimsTableMIP();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Use the PimsModel.Keys matrix, systemKeys will contain the index of these values
        /// </summary>
        public override void LoadSystemKeys()
        {
            // Lists the fourteen key indexes this table treats as system columns; each index is
            // turned into its key text further down.
            ArrayList systemKeys = new ArrayList();
            

        systemKeys.Add((int)PimsModel.Key.MIP_TWGTLTSLK);
        systemKeys.Add((int)PimsModel.Key.MIP_TWGTLTLTA);
        systemKeys.Add((int)PimsModel.Key.MIP_TWGTDCC);
        systemKeys.Add((int)PimsModel.Key.MIP_LTDCC);
        systemKeys.Add((int)PimsModel.Key.MIP_OLTDCC);
        systemKeys.Add((int)PimsModel.Key.MIP_RGHTPERDDEF);
        systemKeys.Add((int)PimsModel.Key.MIP_RGHTRSKDDEF);
        systemKeys.Add((int)PimsModel.Key.MIP_TWGTCTL);
        systemKeys.Add((int)PimsModel.Key.MIP_TWGTSPT);
        systemKeys.Add((int)PimsModel.Key.MIP_INVTCST);
        systemKeys.Add((int)PimsModel.Key.MIP_INVTBAL);
        systemKeys.Add((int)PimsModel.Key.MIP_CPROD);
        systemKeys.Add((int)PimsModel.Key.MIP_CITRF);
        systemKeys.Add((int)PimsModel.Key.MIP_CTRATD);


            foreach (int key in systemKeys)
            {
                // Maps the key text, as found in m_ParentModel.Keys, to its integer index, so a
                // tag string can be looked up to get the type code that ParseRowTag and
                // ParseColumnTag store.
                systemColumnKeys.Add(m_ParentModel.Keys[key], key);
            }           
        }

        /// <summary>
        /// Called from ParseRowTags per unique row
        /// </summary>
        /// <param name="pRow"></param>
        public override void ParseRowTag(PimsTableRow pRow)
        {
            // The base parse runs first, so the extended-tag branch below can read the fields
            // already in pRow.Field.
            base.ParseRowTag(pRow);

            // With extended tags the first field is the key; without them the row name is split
            // into fields by fixed character positions further down.
            if (MainModel.Settings.ExtendedTags)
            {
                // A system-key row gets its key and type code and nothing else; any other row has
                // its whole name recorded as the user field.
                if (systemColumnKeys.ContainsKey(pRow.Field[0]))
                {
                    pRow.SystemKey.Value = pRow.Field[0];
                    pRow.RowTypeCode = (int)systemColumnKeys[pRow.SystemKey.Value];
                    return;
                }
                pRow.User.Add(pRow.Name);
            }
            else
            {
                // In short format a name that exactly equals a key text becomes a single-field
                // system row.
                if (systemColumnKeys.ContainsKey(pRow.Name))
                {
                    // The name is appended to Field, and SystemKey is then read back from
                    // Field[0].
                    pRow.Field.Add(pRow.Name);
                    pRow.SystemKey.Value = pRow.Field[0];
                    pRow.RowTypeCode = (int)systemColumnKeys[pRow.SystemKey.Value];
                    return;
                }
                else
                {
                    // Names that start with "S" and have at least four characters are split by
                    // position instead of being kept as one user field.
                    if (pRow.Name.Substring(0, 1) == "S" && pRow.Name.Length >= 4)
                    {
                        // wants case where we capture 'Shutdown' or 'S300Crude'
                        // this case also favored for 'Startup' cases
                        if (pRow.Name.Substring(0, 4) == "SELL")
                        {
                            // For a "SELL" prefix the four letters form a single field; for
                            // example "SELLABC" gives the fields "SELL" and "ABC".
                            pRow.Field.Add(pRow.Name.Substring(0, 4));
                            // Substring(4, 3) needs at least seven characters, so a shorter
                            // "SELL" name keeps only the first field.
                            if (pRow.Name.Length >= 7)
                            {
                                pRow.Field.Add(pRow.Name.Substring(4, 3));
                            }
                        }
                        else
                        {
                            // Any other "S" name is split as 1+3+3 characters; for example
                            // "SABCDEF" gives "S", "ABC" and "DEF", while "SABC" gives only "S"
                            // and "ABC".
                            pRow.Field.Add(pRow.Name.Substring(0, 1));
                            pRow.Field.Add(pRow.Name.Substring(1, 3));
                            if (pRow.Name.Length >= 7)
                            {
                                pRow.Field.Add(pRow.Name.Substring(4, 3));
                            }
                        }
                    }
                    else
                    {
                        // Caps the user tag at seven characters: "AB" stays "AB", while
                        // "ABCDEFGHI" becomes "ABCDEFG". The same string goes into both Field and
                        // User.
                        string user = pRow.Name.Substring(0, Math.Min(pRow.Name.Length, 7));
                        pRow.Field.Add(user);
                        pRow.User.Add(user);
                    }

                    // Both the "S" split and the user branch reach this switch, so a character at
                    // position 7 or 8 is read as a period or plant suffix in either case.
                    switch (MainModel.Settings.PimsMode)
                    {
                        case (int)PimsSettings.Mode.Decentralized:
                            // Decentralized mode takes the period only when the name is exactly
                            // eight characters long; a nine-character name gets no period here.
                            if (pRow.Name.Length == 8)
                            {
                                // Qtr flag
                                string period = pRow.Name.Substring(7, 1);
                                pRow.Field.Add(period);
                                pRow.Period.Add(period);
                            }
                            break;
                        case (int)PimsSettings.Mode.Central_Decentral:
                            {
                                // In Central_Decentral mode position 7 is the period for any name
                                // of eight or more characters, and position 8 is the plant only at
                                // exactly nine. For example "ABCDEFGQP" gives period "Q" and plant
                                // "P", while a ten-character name gets a period but no plant.
                                if (pRow.Name.Length >= 8)
                                {
                                    // Qtr flag
                                    string period = pRow.Name.Substring(7, 1);
                                    pRow.Field.Add(period);
                                    pRow.Period.Add(period);
                                }
                                if (pRow.Name.Length == 9)
                                {
                                    string plant = pRow.Name.Substring(8, 1);
                                    pRow.Field.Add(plant);
                                    pRow.Plant.Add(plant);
                                }
                                break;
                            }
                        // User and Centralized modes add no period or plant fields.
                        case (int)PimsSettings.Mode.User:
                            break;
                        case (int)PimsSettings.Mode.Centralized:
                            break;
                    }
                }
            }
            
        }

        public override void ParseColumnTag(PimsTableColumn pCol)
        {
            // The base parse runs first, so Field holds the tag parts before they are checked
            // against systemColumnKeys.
            base.ParseColumnTag(pCol);

            if (MainModel.Settings.ExtendedTags)
            {
                // With extended tags Field[0] is the key and an optional Field[1] is the period;
                // columns that match no key are left as the base parse made them.
                if (systemColumnKeys.ContainsKey(pCol.Field[0]))
                {
                    pCol.SystemKey.Value = pCol.Field[0];
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];

                    if (pCol.Field.Count > 1)
                    {
                        pCol.Period.Value = pCol.Field[1];
                    }                    
                }
                // Every extended-tag column stops here, whether or not it matched.
                return;
            }
            else
            {
                // An exact match on the name makes a key column with no period.
                if (systemColumnKeys.ContainsKey(pCol.Name))
                {
                    pCol.Field.Add(pCol.Name);
                    pCol.SystemKey.Value = pCol.Name;
                    pCol.ColumnTypeCode = (int)systemColumnKeys[pCol.SystemKey.Value];
                    return;
                }
                else
                {
                    // match on the key prefix so that a period suffix is captured
                    string col = pCol.Name;
                    // Otherwise the first key found at the start of the name wins, for example a
                    // key followed by "Q" leaves "Q" as the period. If more than one key is a
                    // prefix of the name, the result depends on the order in which Keys
                    // enumerates. A name that matches no key stays untyped.
                    foreach (string key in systemColumnKeys.Keys)
                    {
                        // ignoreCase is false, so the prefix must match case exactly under the
                        // model's englishCulture.
                        if (col.StartsWith(key, false, m_ParentModel.englishCulture))
                        {
                            pCol.Field.Add(key);
                            pCol.SystemKey.Value = key;
                            pCol.ColumnTypeCode = (int)systemColumnKeys[key];
                            // The period is whatever follows the key, and it is empty when nothing
                            // follows.
                            pCol.Period.Value = pCol.Name.Substring(key.Length);
                            // Field[1] takes the period; writing past the end of Field grows it.
                            pCol.Field[1] = pCol.Period.Value; 
                            return;
                        }
                    }

                }
            }

           
        }

        /// <summary>
        /// Executed after Rows and Columns exist
        /// </summary>
        public override void ParseRowColTags()
        {
            // Rows and columns must be parsed before ProcessPeriodicity runs.
            base.ParseRowColTags();
            ProcessPeriodicity();
        }

		public override bool Validate()
		{
			// Starts from the base result; each rule below can only turn isOK to false, never back
			// to true.
			bool isOK = base.Validate();

            // An empty table skips every MIP rule.
            if (Rows.RowList.Count == 0)
                return isOK;

            // Get all used columns
            PimsTableColumn col_twgtslck = AddColumn(m_ParentModel.Keys[(int)PimsModel.Key.MIP_TWGTLTSLK]);
            // Each column is fetched through AddColumn using its key text, so every later row[col]
            // lookup uses these column objects.
            PimsTableColumn col_twgtltlta = AddColumn(m_ParentModel.Keys[(int)PimsModel.Key.MIP_TWGTLTLTA]);
            PimsTableColumn col_twgtdcc = AddColumn(m_ParentModel.Keys[(int)PimsModel.Key.MIP_TWGTDCC]);
            PimsTableColumn col_ltdcc = AddColumn(m_ParentModel.Keys[(int)PimsModel.Key.MIP_LTDCC]);
            PimsTableColumn col_oltdcc = AddColumn(m_ParentModel.Keys[(int)PimsModel.Key.MIP_OLTDCC]);
            PimsTableColumn col_invtcst = AddColumn(m_ParentModel.Keys[(int)PimsModel.Key.MIP_INVTCST]);
            PimsTableColumn col_invtbal = AddColumn(m_ParentModel.Keys[(int)PimsModel.Key.MIP_INVTBAL]);
            PimsTableColumn col_cprod = AddColumn(m_ParentModel.Keys[(int)PimsModel.Key.MIP_CPROD]);
            PimsTableColumn col_citrf = AddColumn(m_ParentModel.Keys[(int)PimsModel.Key.MIP_CITRF]);
            PimsTableColumn col_ctratd = AddColumn(m_ParentModel.Keys[(int)PimsModel.Key.MIP_CTRATD]);

			//	Validate for each row
			foreach (PimsTableRow row in Rows)
			{
				// Set deltas to be non present if no bounds are present
				// D336, D328, D329
				if(row[col_oltdcc] != PimsTable.EMPTYVAL) 
				{
					// OLTDCC takes priority: if it is set, any of the four weighting or delta-cap
					// values beside it is reported and cleared.
					if (row[col_twgtslck] != PimsTable.EMPTYVAL
						|| row[col_twgtltlta] != PimsTable.EMPTYVAL
						|| row[col_twgtdcc] != PimsTable.EMPTYVAL
						|| row[col_ltdcc] != PimsTable.EMPTYVAL
						)
					{
						// Each of these conflicts clears isOK and also adds an IDS_W044 message
						// for the row, naming the table.
						isOK = false;
						PimsMessage message = new PimsMessage
						    ("IDS_W044",
                             new string[] { TableName },
							 row.Name, "",
							 new string[]{ row.Name});
						PimsSession.Singleton.PimsMessages.Add(message);

						// All four are cleared together, so a row that leaves this branch keeps
						// only OLTDCC of this group.
						row[col_twgtslck] = row[col_twgtdcc] = row[col_ltdcc] = row[col_twgtltlta] = PimsTable.EMPTYVAL;
					}
				}
				else if(row[col_twgtdcc] != PimsTable.EMPTYVAL)
				{
					// A TWGTDCC value with no LTDCC gets LTDCC set to 1000. In that case the slack
					// and LTA columns are not checked.
					if (row[col_ltdcc] == PimsTable.EMPTYVAL) 
					{
						// For example, a row with TWGTDCC=5 and LTDCC empty leaves this step with
						// LTDCC=1000.
						row[col_ltdcc] = 1000;
					}
					else
					{
						// Clear these up
						if (row[col_twgtslck] != PimsTable.EMPTYVAL
							|| row[col_twgtltlta] != PimsTable.EMPTYVAL
							)
						{
							isOK = false;
							PimsMessage message = new PimsMessage
							    ("IDS_W044", 
                                new string[] { TableName },
								 row.Name, "",
								 new string[]{ row.Name});
							PimsSession.Singleton.PimsMessages.Add(message);

							row[col_twgtslck] = row[col_twgtltlta] = PimsTable.EMPTYVAL;
						}
					}
				}
				else if(row[col_ltdcc] != PimsTable.EMPTYVAL) 
				{
					// This branch is reached only when TWGTDCC is empty, so TWGTDCC is given 0
					// next to the LTDCC value.
					if (row[col_twgtdcc] == PimsTable.EMPTYVAL) 
					{
						row[col_twgtdcc] = 0;
					}
					else
					{
						// Clear these up
						if (row[col_twgtslck] != PimsTable.EMPTYVAL
							|| row[col_twgtltlta] != PimsTable.EMPTYVAL
							)
						{
							isOK = false;
							PimsMessage message = new PimsMessage
							    ("IDS_W044", 
                                new string[] { TableName }, 
							    row.Name, "",
							    new string[]{ row.Name});
							PimsSession.Singleton.PimsMessages.Add(message);

							row[col_twgtslck] = row[col_twgtltlta] = PimsTable.EMPTYVAL;
						}
					}
				}
				// D331
				else if(row[col_twgtslck] != PimsTable.EMPTYVAL && row[col_twgtltlta] == PimsTable.EMPTYVAL) 
				{
					// A lower slack with no upper limit gets an upper limit of 10000.
					row[col_twgtltlta] = 10000;
				}
				else if(row[col_twgtltlta] != PimsTable.EMPTYVAL && row[col_twgtslck] == PimsTable.EMPTYVAL ) 
				{
					// An upper limit with no slack gets a slack of 0, so by the end of this loop
					// these two columns are either both set or both empty.
					row[col_twgtslck] = 0;
				}

            } // end for each row

            //	D335 for buy, sell, util buy, util sell, bounds
            ArrayList tables = new ArrayList();
			// Lists the tables whose bounds may not be combined with MIP delta caps; any table the
			// model does not have is skipped.
			tables.Add("BUY");
			tables.Add("SELL");
			tables.Add("UTILBUY");
			tables.Add("UTILSEL");
			tables.Add("BOUNDS");

			foreach (string tableName in tables)
			{
				PimsTable table = m_ParentModel.GetTable(tableName);
                if (m_ParentModel.HaveTable(tableName))
                {
                    // Zero means the rule applies to every row and matches by row name; Buy and
                    // Sell limit it to rows of that type and match on material.
                    int RecordTypeCode = 0;

                    // UTILBUY is treated the same as BUY, and UTILSEL the same as SELL.
                    switch (table.TableName)
                    {
                        case "BUY":
                            RecordTypeCode = (int)PimsModel.RecordTypeCodes.Buy;
                            break;
                        case "SELL":
                            RecordTypeCode = (int)PimsModel.RecordTypeCodes.Sell;
                            break;
                        case "UTILBUY":
                            RecordTypeCode = (int)PimsModel.RecordTypeCodes.Buy;
                            break;
                        case "UTILSEL":
                            RecordTypeCode = (int)PimsModel.RecordTypeCodes.Sell;
                            break;
                        case "BOUNDS":
                            break;
                    }

                    // Only MIP rows that carry OLTDCC, TWGTDCC or LTDCC are checked against the
                    // other table, and after the first loop only those values are left.
                    foreach (PimsTableRow row in Rows)
                    {
                        if ((RecordTypeCode == 0 || row.RowTypeCode == RecordTypeCode) &&
                             (row[col_oltdcc] != PimsTable.EMPTYVAL || row[col_twgtdcc] != PimsTable.EMPTYVAL || row[col_ltdcc] != PimsTable.EMPTYVAL))
                        {
                            // report error if any matching bounded entries exist 
                            foreach (PimsTableRow row2 in table.Rows)
                            {
                                // For BUY and SELL style tables a row2 matches when its Sale
                                // subfield equals this row's material. For BOUNDS a row2 matches
                                // when it has the same name and a FREE value, and only when the
                                // Cplex setting is on. In every case row2 must also carry MIN, MAX
                                // or FIX.
                                if ((RecordTypeCode != 0 || row.Name == row2.Name)
                                    && (RecordTypeCode == 0 || row.Material.Value == row2.Field[(int)PimsModel.SubfieldName.Sale])
                                    && (row2.MIN != PimsTable.EMPTYVAL || row2.MAX != PimsTable.EMPTYVAL || row2.FIX != PimsTable.EMPTYVAL)
                                    && (RecordTypeCode != 0 || (row2["FREE"] != PimsTable.EMPTYVAL && MainModel.Settings.Cplex)))
                                {
                                    // One IDS_E154 message is added for each matching row2, naming
                                    // the MIP row and the other table.
                                    isOK = false;

                                    PimsMessage message = new PimsMessage
                                        ("IDS_E154", 
                                         new string[] { TableName }, 
										 row.Name, "",
										 new string[]{row.Name, table.TableName});
                                    PimsSession.Singleton.PimsMessages.Add(message);
                                }
                            }
                        }
                    }

                } // end if exists table
            }

            // Check dependent columns
            foreach (PimsTableRow row in Rows)
            {
                // Normalize to a sign flag
                if (row[col_invtcst] != PimsTable.EMPTYVAL)
                {
                    // Turns INVTCST from a cost into a flag: for example -3 or 0 becomes BOOKED
                    // and 2.5 becomes CURRENT. Generate later uses this flag as a right-hand side.
                    if (row[col_invtcst] <= 0)
                    {
                        row[col_invtcst] = (int)PimsModel.InventoryBalanceSigns.BOOKED;
                    }
                    else
                    {
                        row[col_invtcst] = (int)PimsModel.InventoryBalanceSigns.CURRENT;
                    }
                }

                // The transition columns need a lower slack: without TWGTLTSLK, any of the five is
                // reported with "LBD" and all five are cleared.
                if (row[col_twgtslck] == PimsTable.EMPTYVAL)
                {
                    if (row[col_invtcst] != PimsTable.EMPTYVAL
                        || row[col_invtbal] != PimsTable.EMPTYVAL
                        || row[col_cprod] != PimsTable.EMPTYVAL
                        || row[col_citrf] != PimsTable.EMPTYVAL
                        || row[col_ctratd] != PimsTable.EMPTYVAL)
                    {
                        isOK = false;
                        PimsMessage message = new PimsMessage
                            ("IDS_W684",
                            new string[] { TableName },
                             row.Name, "",
                             new string[] { row.Name, "LBD" });
                        PimsSession.Singleton.PimsMessages.Add(message);

                        // The INVTCST flag written above is cleared here too.
                        row[col_invtcst] = row[col_invtbal] = row[col_cprod] = row[col_citrf] = row[col_ctratd] = PimsTable.EMPTYVAL;
                    }
                }
                else if (row[col_invtcst] == PimsTable.EMPTYVAL)
                {
                    // With a slack but no INVTCST, the four columns that depend on it are reported
                    // with "OPEN" and cleared.
                    if (row[col_invtbal] != PimsTable.EMPTYVAL
                        || row[col_cprod] != PimsTable.EMPTYVAL
                        || row[col_citrf] != PimsTable.EMPTYVAL
                        || row[col_ctratd] != PimsTable.EMPTYVAL)
                    {
                        isOK = false;
                        PimsMessage message = new PimsMessage
                            ("IDS_W684",
                            new string[] { TableName },
                             row.Name, "",
                             new string[] { row.Name, "OPEN" });
                        PimsSession.Singleton.PimsMessages.Add(message);

                        row[col_invtbal] = row[col_cprod] = row[col_citrf] = row[col_ctratd] = PimsTable.EMPTYVAL;
                    }
                }
                else
                {
                    // With both the slack and INVTCST present, any missing transition value
                    // defaults to 0, so Generate finds numbers in all four.
                    if (row[col_invtbal] == PimsTable.EMPTYVAL)
                    {
                        row[col_invtbal] = 0;
                    }
                    if (row[col_cprod] == PimsTable.EMPTYVAL)
                    {
                        row[col_cprod] = 0;
                    }
                    if (row[col_citrf] == PimsTable.EMPTYVAL)
                    {
                        row[col_citrf] = 0;
                    }
                    if (row[col_ctratd] == PimsTable.EMPTYVAL)
                    {
                        row[col_ctratd] = 0;
                    }

                }
            }

            // Check durations against the period lengths
            foreach (PimsTableRow row in Rows)
            {
                // At this point a CPROD value means the defaults above ran, so CTRATD also holds a
                // value.
                if (row[col_cprod] != PimsTable.EMPTYVAL)
                {
                    // check length
                    Boolean isOutOfRange1 = false;
                    // Each flag is set if the duration reaches the length of any period, so in
                    // effect the limit is the shortest period.
                    Boolean isOutOfRange2 = false;
                    foreach (PimsPeriod period in m_ParentModel.Tags.PeriodTagList)
                    {
                        // For example, with periods of length 30 and 7, a CPROD of 10 fails
                        // because 10 >= 7, while a CPROD of 6 passes.
                        if (row[col_cprod] >= period.Length)
                        {
                            isOutOfRange1 = true;
                        }
                        if (row[col_ctratd] >= period.Length)
                        {
                            isOutOfRange2 = true;
                        }
                    }
                    
                    // Each kind of duration gives at most one IDS_E674 message per row, however
                    // many periods it exceeds.
                    if (isOutOfRange1)
                    {
                        isOK = false;
                        PimsMessage message = new PimsMessage
                            ("IDS_E674",
                            new string[] { TableName },
                             row.Name, "",
                             new string[] { row.Name, "Shutdown" });
                        PimsSession.Singleton.PimsMessages.Add(message);
                    }
                    
                    if (isOutOfRange2)
                    {
                        isOK = false;
                        PimsMessage message = new PimsMessage
                            ("IDS_E674",
                            new string[] { TableName },
                             row.Name, "",
                             new string[] { row.Name, "Startup"});
                        PimsSession.Singleton.PimsMessages.Add(message);
                    }
                }
            }


            // Check that if either PERDCAP or RSKDRAP has a value, check both have values
            PimsTableColumn PERDCAP = Columns[m_ParentModel.Keys[(int)PimsModel.Key.MIP_RGHTPERDDEF]];
            // These lookups use the Columns indexer, which may return null, and the null checks
            // below depend on that.
            PimsTableColumn RSKDRAP = Columns[m_ParentModel.Keys[(int)PimsModel.Key.MIP_RGHTRSKDDEF]];
            // When both columns exist, each row that has either value must have both; otherwise an
            // IDS_E701 message is raised for that row.
            if (PERDCAP != null && RSKDRAP != null)
            {
                foreach (PimsTableRow row in Rows)
                {
                    if (row[PERDCAP] != PimsTable.EMPTYVAL || row[RSKDRAP] != PimsTable.EMPTYVAL)
                    {
                        if (row[PERDCAP] == PimsTable.EMPTYVAL || row[RSKDRAP] == PimsTable.EMPTYVAL)
                        {
                            isOK = false;
                            PimsMessage message = new PimsMessage
                                ("IDS_E701",
                                new string[] { TableName },
		                         row.Name, "",
		                         new string[] { });
                            PimsSession.Singleton.PimsMessages.Add(message);
                        }
                        else
                        {
                            // RSKDRAP is checked only as a range, so 1, 1.5 and 2 pass while 0 and
                            // 3 fail with IDS_E702.
                            if (row[RSKDRAP] < 1 || row[RSKDRAP] > 2)
                            {
                                isOK = false;
                                PimsMessage message = new PimsMessage
                                    ("IDS_E702",
                                    new string[] { TableName },
		                             row.Name, RSKDRAP.Name,
		                             new string[] { row.Name});
                                PimsSession.Singleton.PimsMessages.Add(message);
                            }

                            // PERDCAP must be strictly positive; a value of 0 fails with IDS_E703.
                            if (row[PERDCAP] <= 0)
                            {
                                isOK = false;
                                PimsMessage message = new PimsMessage
                                    ("IDS_E703",
                                    new string[] { TableName },
		                             row.Name, PERDCAP.Name,
		                             new string[] { row.Name});
                                PimsSession.Singleton.PimsMessages.Add(message);
                            }
                        }
                    }
                }
            }
            else
            {
                // If only one of the two columns exists, a single IDS_E701 message with no row
                // name is raised for the table. If neither exists, nothing is checked.
                if ((RSKDRAP == null && PERDCAP != null) || (RSKDRAP != null && PERDCAP == null))
                {
                    //one cant exist without the other
                    isOK = false;
                    PimsMessage message = new PimsMessage
                        ("IDS_E701",
                        new string[] { TableName },
                         "", "",
                         new string[] { });
                    PimsSession.Singleton.PimsMessages.Add(message);
                }
            }

			// Returns false if any rule above failed; the cell values have been cleared or
			// defaulted either way.
			return isOK;
		}

        public override bool Generate()
        {
            // name1 and name2 are reused for every variable and equation name built below.
            string name1, name2;
            XLPEquation constraint;
            // Unlike Validate, Generate returns early only when the table has neither rows nor
            // columns.
            bool isOK = base.Generate();
    
            if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0)
                return isOK;

            // Counts the bound groups created in the loop below; its final value also sets where
            // the delta-cap numbering starts.
            int groupCounter = 0;   // for SOS sets

            // Bounds stuff
            foreach (PimsTableRow row in Rows)
            {
                // Rows that carry their own period tag in a periodic model are skipped by this
                // bounds loop.
                bool isPeriodic = false;
                if (m_ParentModel.IsPeriodic && row.Period.Count > 0)
                {
                    isPeriodic = true;
                }

                if (isPeriodic == false)
                {
                    // Counts periods from 0; it is used to pick the objective equation and to bump
                    // groupCounter only once per row.
                    int period_seq = 0;
                    foreach (PimsPeriod period in m_ParentModel.Tags.PeriodTagList)
                    {
                        // PeriodContext is set before any variable is made for the period; it is
                        // reset to null after the loop over rows.
                        m_ParentModel.PeriodContext = period;
                        XLPVariable variable;

                        // The variable name joins the row name, the period name and the model
                        // name.
                        name1 = m_ParentModel.nameConcat(row.Name, period.PeriodName, m_ParentModel.Name);
                        variable = m_ParentModel.pXLP.MakeAddReturnVariable(name1);

                        bool isPeriod = true;

                        // In a periodic model, periods without MIPFlag still get the bounds but
                        // keep their variable type.
                        if (m_ParentModel.IsPeriodic && !period.MIPFlag)
                        {
                            isPeriod = false;
                        }

                        // Give it some bounds
                        if (row["LI"] != PimsTable.EMPTYVAL)
                        {
                            // LI sets a lower bound and, in a MIP period, makes the variable
                            // integer.
                            if (isPeriod)
                            {
                                variable.VarType = (int)modLibrary.MPSVariableType.Integer;
                            }
                            variable.LowerBnd = row["LI"];
                        }
                        // UI sets an upper bound and, in a MIP period, makes the variable integer.
                        if (row["UI"] != PimsTable.EMPTYVAL)
                        {
                            if (isPeriod)
                            {
                                variable.VarType = (int)modLibrary.MPSVariableType.Integer;
                            }
                            variable.UpperBnd = row["UI"];
                        }
                        // BV comes after UI, so its upper bound of 1 and its Binary type override
                        // any UI values.
                        if (row["BV"] != PimsTable.EMPTYVAL)
                        {
                            if (isPeriod)
                            {
                                variable.VarType = (int)modLibrary.MPSVariableType.Binary;
                            }
                            variable.UpperBnd = 1;
                        }

                        // LBD or UBD creates a binary switch variable together with a pair of
                        // constraints that tie the row variable to it.
                        if (row["LBD"] != PimsTable.EMPTYVAL
                            || row["UBD"] != PimsTable.EMPTYVAL)
                        {
                            // The counter rises only in the first period, so every period of a row
                            // shares one group number.
                            if (period_seq == 0) groupCounter++;
                            string name = "";
                            // Group numbers are padded to three digits, for example 7 becomes
                            // "007", while 1234 stays "1234".
                            if (groupCounter < 1000)
                            {
                                name = groupCounter.ToString().PadLeft(3, '0');
                            }
                            else
                            {
                                name = groupCounter.ToString();
                            }

                            // Each period gets its own DELT variable, named with the group number,
                            // the period name and the model name.
                            XLPVariable delta = m_ParentModel.pXLP.GetXLPVariable(m_ParentModel.nameConcat("DELT", name, period.PeriodName, m_ParentModel.Name));
                            delta.VarType = (int)modLibrary.MPSVariableType.Binary;
                            delta.UpperBnd = 1;

                            // GBND reads variable − LBD·delta ≥ RHS, with no RHS set here. The
                            // delta coefficient is 0 when LBD is empty or the period is not a MIP
                            // period.
                            constraint = m_ParentModel.pXLP.GetXLPEquation(m_ParentModel.nameConcat("GBND", name, period.PeriodName, m_ParentModel.Name));
                            constraint.Type = (int)modLibrary.RowType.Greater_Than_Or_Equal;
                            m_ParentModel.NewXLPLinearNonZero(constraint, variable, 1);
                            if (row["LBD"] == PimsTable.EMPTYVAL || !(isPeriod))
                            {
                                m_ParentModel.NewXLPLinearNonZero(constraint, delta, 0);
                            }
                            else
                            {
                                m_ParentModel.NewXLPLinearNonZero(constraint, delta, -row["LBD"]);
                            }

                            // LBND reads variable − UBD·delta ≤ RHS, and uses 10000 as the
                            // coefficient when UBD is empty.
                            constraint = m_ParentModel.pXLP.GetXLPEquation(m_ParentModel.nameConcat("LBND", name, period.PeriodName, m_ParentModel.Name));
                            constraint.Type = (int)modLibrary.RowType.Less_Than_Or_Equal;
                            m_ParentModel.NewXLPLinearNonZero(constraint, variable, 1);
                            if (row["UBD"] == PimsTable.EMPTYVAL)
                            {
                                m_ParentModel.NewXLPLinearNonZero(constraint, delta, -10000);
                            }
                            else
                            {
                                m_ParentModel.NewXLPLinearNonZero(constraint, delta, -row["UBD"]);
                            }

                            // This is to force the delta if we evaluate one of these
                            if (m_ParentModel.IsPeriodic == false)
                            {
                                // In a non-periodic model the small cost goes into the objective
                                // at index period_seq and also into MINOBJ.
                                m_ParentModel.NewXLPLinearNonZero(MainModel.ObjEqns[period_seq], delta, 0.0001);
                                constraint = m_ParentModel.pXLP.FindEquationObject("MINOBJ");
                                m_ParentModel.NewXLPLinearNonZero(constraint, delta, 0.0001);
                            }
                            else
                            {
                                // In a periodic model the objective index is shifted by one, which
                                // matches the delta-cap section below, where the index starts at
                                // 1.
                                m_ParentModel.NewXLPLinearNonZero(MainModel.ObjEqns[period_seq + 1], delta, 0.0001);
                            }
                        } // some level bound exists
                        // Counted at the end of each period, so the period_seq == 0 check above is
                        // true only for the first period.
                        period_seq++;
                    } // periods
                } // not periodic
            } // rows

            // Clears the period context left over from the last period of the bounds loop.
            m_ParentModel.PeriodContext = null;

            // SOS stuff
            PimsTableColumn col_sosset = Columns["SOSSET"];
            // SOS sets are built only when the table has a SOSSET column.
            if (col_sosset != null)
            {
                // SET is a working copy of SOSSET; its cells are emptied as each set is built,
                // while SOSSET keeps its values.
                AddColumn("SET");
                foreach (PimsTableRow row in Rows)
                {
                    row["SET"] = row["SOSSET"];
                }

                // Go through each group
                foreach (PimsTableRow row in Rows)
                {
                    m_ParentModel.PeriodContext = null;
                    // The first row in row order that has a SET value and a SOSTYPE defines that
                    // set and gives it its name.
                    double set = row["SET"];
                    if (set != PimsTable.EMPTYVAL)
                    {
                        // Set numbers are cut to integers, so SET values 1.2 and 1.7 both fall in
                        // set 1.
                        int thisSet = (int)set;
                        double sosType = row["SOSTYPE"];

                        if (sosType != PimsTable.EMPTYVAL)
                        {
                            // SOSTYPE is cast to short and handed to MakeSpecialOrderedSet as its
                            // second argument.
                            short areSOS1 = (short)sosType;

                            // Does SOS have to be done by period
                            bool isPeriodic = false;
                            if (m_ParentModel.IsPeriodic && row.Period.Count > 0)
                            {
                                isPeriodic = true;
                            }

                            if (isPeriodic == false)
                            {
                                // For rows without their own period, one set is made per period,
                                // named by row, period and model. Its members are the per-period
                                // variables of every row in the same set, including this row.
                                foreach (PimsPeriod period in m_ParentModel.Tags.PeriodTagList)
                                {
                                    m_ParentModel.PeriodContext = period;
                                    name1 = m_ParentModel.nameConcat(row.Name, period.PeriodName, m_ParentModel.Name);
                                    XLPSpOrdSet sosset = m_ParentModel.pXLP.MakeSpecialOrderedSet(name1, areSOS1);

                                    foreach (PimsTableRow row2 in Rows)
                                    {
                                        // Stuff that belongs to this set
                                        if (row2["SET"] != PimsTable.EMPTYVAL && (int)(row2["SET"]) == thisSet)
                                        {
                                            name2 = m_ParentModel.nameConcat(row2.Name, period.PeriodName, m_ParentModel.Name);
                                            XLPVariable bin_var = m_ParentModel.pXLP.MakeAddReturnVariable(name2);
                                            m_ParentModel.pXLP.AddSpecialOrderedSetVariable(sosset, bin_var);
                                        }
                                    }
                                } // periods
                            }
                            else
                            {
                                // For a row with its own period, a single set named after the row
                                // is made, with members named by row name only.
                                XLPSpOrdSet sosset = m_ParentModel.pXLP.MakeSpecialOrderedSet(row.Name, areSOS1);

                                foreach (PimsTableRow row2 in Rows)
                                {
                                    if (row2["SET"] != PimsTable.EMPTYVAL && (int)(row2["SET"]) == thisSet)
                                    {
                                        // This one belongs to this SOS set
                                        XLPVariable variable = m_ParentModel.pXLP.MakeAddReturnVariable(row2.Name);
                                        m_ParentModel.pXLP.AddSpecialOrderedSetVariable(sosset, variable);
                                    }
                                }
                            }

                            // clear out used col values
                            foreach (PimsTableRow row2 in Rows)
                            {
                                // Empties SET for every member, so later rows of the same set do
                                // not build it again. A row with a SET value but no SOSTYPE is not
                                // cleared and can still start the set later.
                                if ((int)row2["SET"] == thisSet)
                                {
                                    row2["SET"] = PimsTable.EMPTYVAL;
                                }
                            }
                        }
                    }
                }
            }

            // These columns are looked up again because Generate runs separately from Validate's
            // local AddColumn results.
            PimsTableColumn col_twgtslck = Columns[m_ParentModel.Keys[(int)PimsModel.Key.MIP_TWGTLTSLK]];
            PimsTableColumn col_twgtltlta = Columns[m_ParentModel.Keys[(int)PimsModel.Key.MIP_TWGTLTLTA]];
            PimsTableColumn col_invtcst = Columns[m_ParentModel.Keys[(int)PimsModel.Key.MIP_INVTCST]];
            PimsTableColumn col_invtbal = Columns[m_ParentModel.Keys[(int)PimsModel.Key.MIP_INVTBAL]];
            PimsTableColumn col_cprod = Columns[m_ParentModel.Keys[(int)PimsModel.Key.MIP_CPROD]];
            PimsTableColumn col_citrf = Columns[m_ParentModel.Keys[(int)PimsModel.Key.MIP_CITRF]];
            PimsTableColumn col_ctratd = Columns[m_ParentModel.Keys[(int)PimsModel.Key.MIP_CTRATD]];

            //  New deltacap algorithm

            int deltaseq = 1000 + groupCounter;
            // Delta-cap numbers start just past the bound groups: for example, if groupCounter is
            // 3, the first row here becomes "004". This keeps the DELT, GBND and LBND names apart
            // from those made above.
            foreach (PimsTableRow row in Rows)
            {
                m_ParentModel.PeriodContext = null;
                // Only rows with a lower slack take part; Validate has already cleared the
                // transition columns for rows without one.
                if (row[col_twgtslck] != PimsTable.EMPTYVAL)
                {
                    double colINVTBAL = row[col_invtbal];
                    double colCPROD = row[col_cprod];
                    double colCITRF = row[col_citrf];
                    double colCTRATD = row[col_ctratd];
                    double colINVTCST = row[col_invtcst];

                    // A row needs an up-transition cost (INVTBAL) or a down-transition cost
                    // (CITRF) before any delta structure is built.
                    if (colINVTBAL != PimsTable.EMPTYVAL || colCITRF != PimsTable.EMPTYVAL)
                    {
                        deltaseq++;
                        // delidx is the three-digit form of the sequence minus 1000, shared by
                        // every period of this row.
                        string delidx = (deltaseq - 1000).ToString().PadLeft(3, '0');
                        XLPVariable varUpDelta = null;

                        // Cost is associated with weighting and delta caps
                        int period_seq = 0;
                        // varUpDelta holds the previous period's delta and is reset for each row,
                        // since it is declared inside the row check.
                        foreach (PimsPeriod period in m_ParentModel.Tags.PeriodTagList)
                        {
                            // Counted before it is used, so ObjEqns is indexed from 1 here.
                            period_seq++;
                            m_ParentModel.PeriodContext = period;
                            XLPEquation objFn = m_MainModel.ObjEqns[period_seq];

                            double periodFactor = 1.0;

                            // Periodic reports need to adjust factor
                            if (m_ParentModel.IsPeriodic)
                            {
                                // In a periodic model, costs and durations are divided by the
                                // period length; otherwise the factor stays 1.
                                periodFactor = period.Length;
                            }

                            bool isPeriod = true;

                            // The delta and transition variables are made integer only in MIP
                            // periods.
                            if (m_ParentModel.IsPeriodic && !period.MIPFlag)
                            {
                                isPeriod = false;
                            }

                            // This is to force the delta if we evaluate one of these
                            name1 = m_ParentModel.nameConcat("DELT", delidx, period.PeriodName, m_ParentModel.Name);
                            name2 = m_ParentModel.nameConcat(row.Name, period.PeriodName, m_ParentModel.Name);

                            // DELT is typed integer here rather than binary, and no upper bound is
                            // set on it in this method.
                            XLPVariable varDelta = m_ParentModel.pXLP.MakeAddReturnVariable(name1);

                            if (isPeriod)
                            {
                                varDelta.VarType = (int)modLibrary.MPSVariableType.Integer;
                            }
                            // Gives the delta a small objective cost of 0.0001.
                            m_ParentModel.NewXLPLinearNonZero(objFn, varDelta, 0.0001);

                            XLPVariable variable = m_ParentModel.pXLP.MakeAddReturnVariable(name2);

                            // Variable Deltas should always exist, even when monthly
                            name1 = m_ParentModel.nameConcat("GBND", delidx, period.PeriodName, m_ParentModel.Name);
                            // GBND: variable − TWGTLTSLK·delta ≥ RHS, so a delta of 1 forces at
                            // least the slack amount.
                            constraint = m_ParentModel.pXLP.GetXLPEquation(name1);
                            constraint.Type = (int)modLibrary.RowType.Greater_Than_Or_Equal;
                            m_ParentModel.NewXLPLinearNonZero(constraint, variable, 1);
                            m_ParentModel.NewXLPLinearNonZero(constraint, varDelta, -row[col_twgtslck]);

                            // LBND: variable − TWGTLTLTA·delta ≤ RHS. The upward and downward
                            // duration terms below also go into this same constraint2.
                            name1 = m_ParentModel.nameConcat("LBND", delidx, period.PeriodName, m_ParentModel.Name);
                            XLPEquation constraint2 = m_ParentModel.pXLP.GetXLPEquation(name1);
                            constraint2.Type = (int)modLibrary.RowType.Less_Than_Or_Equal;
                            m_ParentModel.NewXLPLinearNonZero(constraint2, variable, 1);
                            m_ParentModel.NewXLPLinearNonZero(constraint2, varDelta, -row[col_twgtltlta]);

                            // Upward transition
                            if (colINVTBAL != PimsTable.EMPTYVAL)
                            {
                                name1 = m_ParentModel.nameConcat("ZSUP", delidx, period.PeriodName, m_ParentModel.Name);
                                // ZSUP counts an upward switch; its objective coefficient is
                                // −INVTBAL/periodFactor, for example −300/30 = −10 for a 30-long
                                // period.
                                XLPVariable varUp = m_ParentModel.pXLP.MakeAddReturnVariable(name1);

                                if (isPeriod)
                                {
                                    varUp.VarType = (int)modLibrary.MPSVariableType.Integer;
                                }

                                // Now for the objective function
                                m_ParentModel.NewXLPLinearNonZero(objFn, varUp, -colINVTBAL / periodFactor);

                                // GSUP reads ZSUP − delta + previous delta ≥ RHS, so an up-switch
                                // is counted whenever delta rises from one period to the next.
                                name1 = m_ParentModel.nameConcat("GSUP", delidx, period.PeriodName, m_ParentModel.Name);
                                constraint = m_ParentModel.pXLP.GetXLPEquation(name1);
                                constraint.Type = (int)modLibrary.RowType.Greater_Than_Or_Equal;
                                m_ParentModel.NewXLPLinearNonZero(constraint, varUp, 1);
                                m_ParentModel.NewXLPLinearNonZero(constraint, varDelta, -1);

                                // Without a previous period delta the initial state is the right hand side
                                if (varUpDelta == null)
                                {
                                    // With no previous delta, the INVTCST flag from Validate
                                    // stands in for the starting state. In a non-periodic model
                                    // this happens in every period, because varUpDelta is never
                                    // set.
                                    constraint.RHS = -colINVTCST;
                                }
                                else
                                {
                                    m_ParentModel.NewXLPLinearNonZero(constraint, varUpDelta, 1);
                                }

                                // Express the active delta cap in period terms
                                if (colCPROD != PimsTable.EMPTYVAL && colCPROD > 0)
                                {
                                    // For example, CPROD 10, a period length of 30 and LTA 600
                                    // give 10/30·600 = 200, so LBND gets −200·ZSUP.
                                    double ltdcca = colCPROD / periodFactor * row[col_twgtltlta];
                                    m_ParentModel.NewXLPLinearNonZero(constraint2, varUp, -ltdcca);
                                }
                            }
                            // Downward transition
                            if (colCITRF != PimsTable.EMPTYVAL)
                            {
                                // ZSDN mirrors ZSUP for a downward switch, with a cost of
                                // −CITRF/periodFactor.
                                name1 = m_ParentModel.nameConcat("ZSDN", delidx, period.PeriodName, m_ParentModel.Name);
                                XLPVariable varDn = m_ParentModel.pXLP.MakeAddReturnVariable(name1);

                                if (isPeriod)
                                {
                                    varDn.VarType = (int)modLibrary.MPSVariableType.Integer;
                                }
                                m_ParentModel.NewXLPLinearNonZero(objFn, varDn, -colCITRF / periodFactor);

                                // GSDN reads ZSDN + delta − previous delta ≥ RHS, and uses
                                // +INVTCST as the starting state when there is no previous delta.
                                name1 = m_ParentModel.nameConcat("GSDN", delidx, period.PeriodName, m_ParentModel.Name);
                                constraint = m_ParentModel.pXLP.GetXLPEquation(name1);
                                constraint.Type = (int)modLibrary.RowType.Greater_Than_Or_Equal;
                                m_ParentModel.NewXLPLinearNonZero(constraint, varDn, 1);
                                m_ParentModel.NewXLPLinearNonZero(constraint, varDelta, 1);
                                if (varUpDelta == null)
                                {
                                    constraint.RHS = colINVTCST;
                                }
                                else
                                {
                                    m_ParentModel.NewXLPLinearNonZero(constraint, varUpDelta, -1);
                                }

                                // Express the active delta cap in period terms
                                if (colCTRATD != PimsTable.EMPTYVAL && colCTRATD > 0)
                                {
                                    // The startup duration CTRATD adds its own term to the same
                                    // LBND constraint, in the same way as CPROD above.
                                    double ltdcca = colCTRATD / periodFactor * row[col_twgtltlta];
                                    m_ParentModel.NewXLPLinearNonZero(constraint2, varDn, -ltdcca);
                                }
                            }

                            // If a model is period level, the next period links to this delta
                            if (m_ParentModel.IsPeriodic)
                            {
                                // Only periodic models chain the periods, so that the next
                                // period's GSUP and GSDN refer to this delta.
                                varUpDelta = varDelta;
                            }

                        } // for each model period
                    } // end if a transition cost exists
                } // end if wgt ctl
            } // end for each row            
            // Only the base result decides the return value, since nothing in Generate changes
            // isOK.
            return isOK;
        }
    }
}
