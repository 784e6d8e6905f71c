/*
 * Handles a blend specification table for periodic models. It parses row and column tags into key,
 * quality and user fields, then checks row names and copies scale values in from the scale table.
 * It builds the matrix equations that tie each blend's quality specs to per-period blend volumes,
 * weights, component inputs and inventories, and turns case changes into coefficient edits. Row
 * parsing fills Field, Quality and SystemKey, which Validate, Generate and Modify all read:
 * Field[1] names the quality and a key of X or N sets the direction of a spec. Generate finds by
 * name the variables its earlier phases made, and Modify finds the spec equations and blend
 * variables by the same names in the case's matrix.
 */
using System;
using System.Collections;
using System.Resources;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.PimsTableSubclasses;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>
	/// Summary description for PimsTablePBLNSPEC.
	/// </summary>
	/// 
	internal class PimsTablePBLNSPEC: PimsTableStandard{

		#region Constructors

			public PimsTablePBLNSPEC(PimsModel Model, Array/*string[,]*/ Data) 
				: base(Model,TableNames.PBLNSPEC,Data){

			}

			/// <summary>
			/// Parameterless constructor used by ReplicateTable to make the empty instance stored
			/// in m_Clone before the base replication runs.
			/// </summary>
			protected PimsTablePBLNSPEC(){

			}

			/// <summary>
			/// Creates a replica class of this PimsTable Class
			/// </summary>
            public override PimsTable ReplicateTable(string replicaName)
            {
				// The fresh instance goes into m_Clone before the base call, so the base
				// replication works on an object of this class rather than on whatever m_Clone
				// held before; the base call then returns the replica.
				m_Clone = new PimsTablePBLNSPEC();
				return base.ReplicateTable(replicaName);
			}

		#endregion 

		#region Methods

            /// <summary>
			/// Parses the table with extended tags
			/// </summary>
			/// <param name="pRow"></param>
            public override void ParseRowTag(PimsTableRow pRow)
            {
				// The base parse runs first; with extended tags the row's fields must already be
				// filled by it, since Field[0] is read straight away.
				base.ParseRowTag(pRow);
				if(MainModel.Settings.ExtendedTags)
				{
					// With extended tags the first field is the system key, so a row whose fields
					// are X, ABC and so on gets key X. The lookup yields null when that string is
					// not in systemRowKeys, and such a row keeps its type code and gets no user
					// fields.
					pRow.SystemKey.Value = pRow.Field[0];
					object rowkey = systemRowKeys[pRow.SystemKey.Value];

					if (rowkey != null)
					{
						pRow.RowTypeCode = (int)rowkey;

						// For the three spec row kinds, Field[1] also becomes the row's quality.
						// Both branches copy every field after the key into User, so only the
						// quality assignment differs between them.
						switch ( pRow.RowTypeCode )
						{
							case PIMSKey.PROPERTY:
							case PIMSKey.BLENDNAME:
							case PIMSKey.NOORDERSPEC: 
								pRow.Quality.Add(pRow.Field[1]); 
								for (int i = 1; i < pRow.Field.Count; i++)
									pRow.User.Add(pRow.Field[i]);
								break;
							default:
								for (int i = 1; i < pRow.Field.Count; i++)
									pRow.User.Add(pRow.Field[i]);
								break;
						}
					} 
				}
				else
				{
					// Without extended tags the row name alone carries the key. An exact match
					// stores the whole name as the first field and as the key, and gives the row
					// no quality.
					if (systemRowKeys.ContainsKey(pRow.Name))
					{
						pRow.Field.Add(pRow.Name);
						pRow.SystemKey.Value = pRow.Name;
						pRow.RowTypeCode = (int) systemRowKeys[pRow.SystemKey.Value];
					}
					else //Check for OBJ, CBS, SPEC
					{
						String rowName = pRow.Name;

						// Otherwise the first key met that prefixes the name wins, and the break
						// below stops the search. The match is case-sensitive under the model's
						// English culture. With a key X and a row named XABCDE, Field becomes X
						// then ABC, the quality is ABC, and the remainder DE is left in fieldVal2
						// without being added to any field.
						foreach (string sKey in systemRowKeys.Keys)
						{
							if(rowName.StartsWith( sKey, false, m_ParentModel.englishCulture))
							{
								pRow.Field.Add(sKey);
								pRow.SystemKey.Value = sKey;
								pRow.RowTypeCode = (int) systemRowKeys[sKey];
								
									
								String fieldVal2 = pRow.Name.Substring(sKey.Length);									

								switch ( pRow.RowTypeCode )
								{
									case PIMSKey.PROPERTY:
									case PIMSKey.BLENDNAME:
									case PIMSKey.NOORDERSPEC:
										// At most three characters after the key become the
										// quality, so a name with only one or two characters after
										// the key yields a shorter quality. Exact matches were
										// handled above, so some text always follows the key here.
										pRow.Field.Add(fieldVal2.Substring(0,Math.Min(fieldVal2.Length,3)));
										pRow.Quality.Add(pRow.Field[1]);
										if (fieldVal2.Length > 3)
											fieldVal2 = fieldVal2.Substring(3);
										else
											fieldVal2 = "";
										break;
									default:
										break;
								}
									
								break;																							
							}  
						}										
					}				
					// A row still coded -1 after both lookups gets its whole name as its field,
					// with no key or quality set by this method.
					if (pRow.RowTypeCode == -1)
					{		
						pRow.Field.Add(pRow.Name);	
					}

				}
			}


			/// <summary>
			/// Parses the table with extended tags
			/// </summary>
			/// <param name="pCol"></param>
            public override void ParseColumnTag(PimsTableColumn pCol)
            {
                // Without extended tags the column name itself is added as the field. In both
                // modes User then takes the first field, which with extended tags must have come
                // from the base parse.
                base.ParseColumnTag(pCol);
				if(!MainModel.Settings.ExtendedTags)
				{
					pCol.Field.Add(pCol.Name);
				}
				pCol.User.Value = pCol.Field[0];
			}

			public override void LoadSystemKeys()
            {
				// Maps the model's key string for each of the three spec row kinds to its PIMSKey
				// code. ParseRowTag looks rows up by these strings and reads the code back as the
				// row type.
				ArrayList SK = new ArrayList();
				SK.Add(PIMSKey.PROPERTY);
				SK.Add(PIMSKey.NOORDERSPEC);
				SK.Add(PIMSKey.BLENDNAME);



				foreach (int k in SK){
					systemRowKeys.Add(m_ParentModel.Keys[k],k);
				}
			}

            /// <summary>
			/// Validates the table data
			/// </summary>
			/// <returns></returns>
			public override bool Validate()
            {
                // Non-periodic models skip all validation, the base checks included, and report
                // success; Generate returns early on the same test.
                if (!m_ParentModel.MainModel.IsPeriodic)
                {
                    return true;
                }
				bool retVal = base.Validate();
				// A table with no rows returns the base result without the name-length check or
				// any scale copying.
				if (this.Rows.RowList.Count == 0)
					return retVal;
				ClearEmptyRows();
				if(!MainModel.Settings.ExtendedTags)
				{
					foreach(PimsTableRow row in this.Rows)
					{
						// Without extended tags, names are limited to four characters: XABC
						// passes, while XABCD is reported with warning IDS_W034_1 and marked. Rows
						// are only marked inside the loop and are dropped afterwards by
						// ClearDeletedRows, so the collection is not changed while it is being
						// enumerated.
						if(row.Name.Length > 4) //Apply this check ONLY for Product and Pool Row name lengths
						{
							PimsMessage pimsMessageObj = new PimsMessage("IDS_W034_1",new string[]{this.m_TableName},row.Name,"",new string[]{row.Name,this.m_TableName});
							PimsSession.Singleton.PimsMessages.Add(pimsMessageObj);
							row.MarkRowForDelete = true;
						} 
					}
				}
				this.ClearDeletedRows();

				// The SCAL2INTER column is added to this table only when the scale table has one.
				// Each copy also checks polScaleCol, so colSP is never used while it is null.
				PimsTable scaleTable = Model.GetTable(TABLENAME.SCALE);
				if (scaleTable != null && scaleTable.Rows.RowList.Count > 0)
				{
					PimsTableColumn polScaleCol = scaleTable.Columns[m_ParentModel.Keys[PIMSKey.SCAL2INTER]];
					PimsTableColumn colSP = null;
					if (polScaleCol != null)
						{colSP = AddColumn(m_ParentModel.Keys[PIMSKey.SCAL2INTER]);}

					foreach (PimsTableRow row in scaleTable.Rows)
					{
						if (polScaleCol != null && row[polScaleCol] != EMPTYVAL)
							{
								foreach (PimsTableRow rowBLNSPEC in Rows)
								{
									// Every spec row whose quality equals the scale row name
									// receives the value, so minimum and maximum rows for the
									// same quality are both scaled.
									if(rowBLNSPEC.Field[1] == row.Name)
									{
										rowBLNSPEC[colSP] = row[polScaleCol];
										continue;
									}
								}
							}

					}
				}
				return retVal;
			}

			/// <summary>
			/// Generates the table data.
			/// </summary>
			/// <returns></returns>
			public override bool Generate()
            {
                if (!m_ParentModel.MainModel.IsPeriodic)
                {
                    return true;
                }

				//1) Computes linear terms representing inventory differences for specified qualities

                PimsTable blnxxx = m_ParentModel.GetTable(TABLENAME.BLNXXX);
                // Looked up before base.Generate. The column exists when the data had it or
                // Validate added it from the scale table, and a null here turns off the penalty
                // terms in the spec equations below.
                PimsTableColumn colSpec = Columns[m_ParentModel.Keys[PIMSKey.SCAL2INTER] ];
			
				string strval;
				XLPEquation nbleq_quality;
				XLPVariable nblvar_quality;
				bool retVal = base.Generate();
				// Returns only when the table has neither rows nor columns. A table with columns
				// but no rows still builds the volume and weight balances, which walk PBLNPER
				// rather than this table.
				if (Rows.RowList.Count == 0 && Columns.ColumnList.Count == 0)
					return retVal;
				// The first for() loop deals with quality blending property balances
				foreach (PimsTableRow rPER in m_ParentModel.PBLNPER.Rows.RowList){
                    // One volume balance per blend row in PBLNPER: GVBL with coefficient 1, minus
                    // tag.Length times the BVBL variable of each component with a PBLNMIX entry,
                    // in each period with a PBLNPER entry, plus inventory terms. A blend with
                    // component C active in periods of length 10 and 20 gets GVBL − 10·BVBL(C,P1)
                    // − 20·BVBL(C,P2).
                    nbleq_quality = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("eVBL",rPER.Name,".",m_ParentModel.Name));
					nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("GVBL",rPER.Name,".",m_ParentModel.Name));
					m_ParentModel.NewXLPLinearNonZero(nbleq_quality,nblvar_quality,1.0);
					foreach(PimsTableColumn c in rPER.SparseColumnEntries){
						if (rPER[c] != PimsTable.EMPTYVAL){
                            PimsPeriod tag = m_ParentModel.Tags.Periods(c.Name);
							m_ParentModel.PeriodContext = tag;
                            PimsTableColumn colMix = m_ParentModel.PBLNMIX.Columns[rPER.Name];
							foreach(PimsTableRow rMix in colMix.SparseRowEntries){
								PimsMaterial material = m_ParentModel.Tags.Materials(rMix.Name);
								// v starts as the XVTW setting, or GVTW for gas materials, and
								// scales the SPG guesses and coefficients below.
								double v = m_ParentModel.Settings.XVTW;
                                if (material != null && material.IsGas)
                                { 
                                    v = m_ParentModel.Settings.GVTW; 
                                }
								if (rMix[colMix] != PimsTable.EMPTYVAL){
									// The BVBL variable is looked up by component, period and
									// model name, not created here.
									nblvar_quality = m_ParentModel.pXLP.FindVariableObject(m_ParentModel.nameConcat("BVBL",rMix.Name,tag.PeriodName,m_ParentModel.Name));
                                    m_ParentModel.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -tag.Length);
									PimsTableRow rINV = m_ParentModel.PINV.Rows[rMix.Name];
                                    // Inventory terms are added only when RECINVSP is 2 and the
                                    // component has a PINV row; an empty initial inventory counts
                                    // as 0.
                                    if (rINV != null && Model.Settings.RECINVSP == 2)
                                    { 
                                        double inv = rINV[m_ParentModel.Keys[PIMSKey.INITINVENTORY]]; 
                                        if (inv == PimsTable.EMPTYVAL)
                                        {
                                            inv = 0.0;
                                        }
                                        // idxper becomes the position of the current period in
                                        // PeriodTagList, 0 for the first. If the name is not
                                        // found, it ends equal to the list count.
                                        int idxper = 0;
                                        foreach (PimsPeriod p in m_ParentModel.Tags.PeriodTagList){
                                            if (p.PeriodName == tag.PeriodName)
                                            { 
                                                break;
                                                }
                                            idxper++;
                                        }
                                        // sp is v times the SPG recursion's initial value for the
                                        // previous period. For the first period, or when too few
                                        // initials exist, it is v times the PGUESS SPG value, with
                                        // ±999 ignored, or else v times the first initial. With no
                                        // recursion it is the material's VTW, or v when the
                                        // material is unknown. With v = 2, initials 0.8 and 0.85,
                                        // and idxper 2, sp = 2 × 0.85 = 1.7.
                                        PimsRecursion r = m_ParentModel.GetRecursion("SPG", rMix.Name);
                                        PimsTableColumn col;
                                        double sp;
                                        if (r != null && r.Initials.Count > 0)
                                        {
                                            if (idxper > 0 && r.Initials.Count >= idxper)
                                                sp = v * (double)r.Initials[idxper - 1];
                                            else
                                            {
                                                PimsTableRow pg = m_ParentModel.PGUESS.Rows[rMix.Name];
                                                col = m_ParentModel.PGUESS.Columns["SPG"];
                                                if (pg != null && col != null && pg[col] != EMPTYVAL && Math.Abs(pg[col]) != 999)
                                                {
                                                    sp = v * pg[col];
                                                }
                                                else
                                                {
                                                    sp = v * (double)r.Initials[0];
                                                }
                                            }
                                        }
                                        else if (material != null)
                                        {
                                            sp = material.VTW;
                                        }
                                        else
                                        {
                                            sp = v;
                                        }
                                        col = m_ParentModel.PINV.Columns[m_ParentModel.Keys[PIMSKey.INVENTORYUNIT]];
                                        PimsPeriod prevPeriod = null;
                                        // The first period takes the initial inventory into the
                                        // right-hand side; each later period instead subtracts the
                                        // INVT variable of the period before it.
                                        if (idxper > 0)
                                        {
                                            prevPeriod = m_ParentModel.Tags.PeriodTagList[idxper - 1];
                                        }
                                        if (prevPeriod == null)
                                        {
                                            // Volume-basis models, or rows with a value in the
                                            // inventory unit column, add the inventory unchanged.
                                            // Otherwise it is divided by sp, so 100 with sp 1.7
                                            // adds about 58.8.
                                            if (m_ParentModel.Settings.VolumeBasis || (rINV != null && col != null && rINV[col] != PimsTable.EMPTYVAL))
                                            { 
                                                nbleq_quality.RHS = nbleq_quality.RHS + inv; 
                                            }
                                            else 
                                            {
                                                nbleq_quality.RHS = nbleq_quality.RHS + inv / sp;    
                                            }
                                            
                                        }
                                        else
                                        {
                                            // Later periods subtract INVT with coefficient −1 on
                                            // volume basis or when IVol is above 0. Otherwise INVT
                                            // is scaled by the SPG: as a bilinear term with the
                                            // previous period's inverse-recursion variable times
                                            // −1/v, or as a linear −1/sp when the recursion yields
                                            // no variable.
                                            if (m_ParentModel.Settings.VolumeBasis || material.IVol > 0)
                                            {
                                                nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("INVT", rMix.Name, prevPeriod.Name, m_ParentModel.Name));
                                                m_ParentModel.pXLP.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -1.0);
                                            }
                                            else 
                                            {
                                                nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("INVT", rMix.Name, prevPeriod.Name, m_ParentModel.Name));
                                                r = m_ParentModel.GetRecursion("SPG", rMix.Name);
                                                XLPVariable sp_var;
                                                if (r != null)
                                                {
                                                    sp_var = r.GetXlpVar(m_ParentModel, idxper - 1);
                                                }
                                                else
                                                {
                                                    sp_var = null;
                                                }
                                                if (sp_var != null)
                                                {
                                                    // GetRecInverse supplies a second recursion, and its
                                                    // variable for the previous period multiplies INVT
                                                    // in the bilinear term.
                                                    PimsRecursion rinv = r.GetRecInverse(m_ParentModel);
                                                    XLPVariable spinv_var = rinv.GetXlpVar(m_ParentModel, idxper - 1);
                                                    m_ParentModel.pXLP.AddBilinearTerm(nbleq_quality, nblvar_quality, spinv_var, -1.0 / v);
                                                }
                                                else
                                                {
                                                    m_ParentModel.pXLP.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -1.0 / sp);
                                                }
                                            }
                                        }
                                    }
									}
								}
							}
						}								
					// Weight balance, built the same way with GWBL and BWBL. The inventory is
					// converted the opposite way: multiplied by sp on volume basis or with an
					// inventory unit, and added unchanged otherwise. For example, 100 with sp 1.7
					// adds 170.
					nbleq_quality = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("eWBL",rPER.Name,".",m_ParentModel.Name));
					nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("GWBL",rPER.Name,".",m_ParentModel.Name));
					m_ParentModel.NewXLPLinearNonZero(nbleq_quality,nblvar_quality,1.0);
					foreach(PimsTableColumn c in rPER.SparseColumnEntries){
						if (rPER[c] != PimsTable.EMPTYVAL){
                            PimsPeriod tag = m_ParentModel.Tags.Periods(c.Name);
							m_ParentModel.PeriodContext = tag;
                            PimsTableColumn colMix = m_ParentModel.PBLNMIX.Columns[rPER.Name];
							foreach(PimsTableRow rMix in colMix.SparseRowEntries){
								PimsMaterial material = m_ParentModel.Tags.Materials(rMix.Name);
								double v = m_ParentModel.Settings.XVTW;
                                if (material != null && material.IsGas)
                                { 
                                    v = m_ParentModel.Settings.GVTW;
                                }
								if (rMix[colMix] != PimsTable.EMPTYVAL){
									nblvar_quality= m_ParentModel.pXLP.FindVariableObject(m_ParentModel.nameConcat("BWBL",rMix.Name,tag.PeriodName,m_ParentModel.Name));
                                    m_ParentModel.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -tag.Length);
									PimsTableRow rINV = m_ParentModel.PINV.Rows[rMix.Name];
									if (rINV != null && Model.Settings.RECINVSP == 2)
									{
										double inv = rINV[m_ParentModel.Keys[PIMSKey.INITINVENTORY]];
										if (inv == PimsTable.EMPTYVAL)
										{
											inv = 0.0;
										}
										int idxper = 0;
										foreach(PimsPeriod p in m_ParentModel.Tags.PeriodTagList)
										{
											if (p.PeriodName == tag.PeriodName){
												break;
												}
											idxper++;
										}
										PimsRecursion r = m_ParentModel.GetRecursion("SPG", rMix.Name);
										PimsTableColumn col;
										double sp;
										if (r != null && r.Initials.Count > 0)
										{
											if (idxper > 0 && r.Initials.Count >= idxper)
												sp = v*(double)r.Initials[idxper - 1];
											else
											{
												PimsTableRow pg = m_ParentModel.PGUESS.Rows[rMix.Name];
												col = m_ParentModel.PGUESS.Columns["SPG"];
												if (pg != null && col != null && pg[col] != EMPTYVAL && Math.Abs(pg[col]) != 999)
												{
													sp = v * pg[col];
												}
												else
												{
													sp = v * (double)r.Initials[0];
												}
											}
										}
										else if (material != null)
										{
											sp = material.VTW;
										}
										else
										{
											sp = v;
										}
											
										col = m_ParentModel.PINV.Columns[m_ParentModel.Keys[PIMSKey.INVENTORYUNIT]];
										PimsPeriod prevPeriod = null;
										if (idxper > 0)
										{
											prevPeriod = m_ParentModel.Tags.PeriodTagList[idxper - 1];
										}
										if (prevPeriod == null)
										{
											if (m_ParentModel.Settings.VolumeBasis || (rINV != null && col != null && rINV[col] != PimsTable.EMPTYVAL))
											{
												nbleq_quality.RHS = nbleq_quality.RHS + inv*sp;
											}
											else 
											{
												nbleq_quality.RHS = nbleq_quality.RHS + inv;    
											}
                                            continue;
										}
										else
										{
											// For later periods the weight balance subtracts INVT
											// with −1 when the model is not on volume basis and
											// IVol is below 1. Otherwise INVT is scaled by the
											// SPG: bilinear with the previous period's SPG
											// variable times −v, or linear −sp.
											if (!m_ParentModel.Settings.VolumeBasis && material.IVol < 1)
											{
												nblvar_quality= m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("INVT",rMix.Name,prevPeriod.Name,m_ParentModel.Name));
                                                m_ParentModel.pXLP.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -1.0);
											}
											else 
											{
												nblvar_quality= m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("INVT",rMix.Name,prevPeriod.Name,m_ParentModel.Name));
												r = m_ParentModel.GetRecursion("SPG", rMix.Name);
												XLPVariable sp_var;
												if (r != null)
												{
													sp_var = r.GetXlpVar(m_ParentModel, idxper-1); 
												}
												else
												{
													sp_var = null;
												}
												if (sp_var != null)
												{
													m_ParentModel.pXLP.AddBilinearTerm(nbleq_quality, nblvar_quality, sp_var, -1.0 * v);
												}
												else
												{
                                                    m_ParentModel.pXLP.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -1.0 * sp);
												}
											}
										}
									}
								}
							}
						}
					}
				}
				
				//Quality and Mix Balance

				foreach(PimsTableRow row in this.Rows){
					// strval holds the quality named in Field[1]; rows whose quality is not a
					// known tag are skipped.
					strval = row.Field[1];
					PimsQuality quality = m_ParentModel.Tags.Qualities(row.Field[1] );
					if (quality != null){
						foreach(PimsTableColumn c in row.SparseColumnEntries){
							// Reset for every column because the period loop below leaves the
							// context set to the last period it visited.
							m_ParentModel.PeriodContext = null; // PERIOD CONTEXT NOT ALLOWED FOR QUALITY BALANCE VARIABLES
							// Each non-empty column other than SCAL2INTER names a blend, used as
							// both the PBLNPER row and the PBLNMIX column. The spec value
							// multiplies the blend total from the balance phase above: GWBL for
							// weight qualities, GVBL otherwise.
							if ((row[c] != PimsTable.EMPTYVAL) && (c.Name != m_ParentModel.Keys[PIMSKey.SCAL2INTER])){
								
								nbleq_quality = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat(row.Name, c.Name,".",m_ParentModel.Name));
								
								if(quality.WeightQuality){
									nblvar_quality = m_ParentModel.pXLP.FindVariableObject(m_ParentModel.nameConcat("GWBL",c.Name,".",m_ParentModel.Name));
                                    m_ParentModel.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, row[c]);
								}
								else{
									nblvar_quality = m_ParentModel.pXLP.FindVariableObject(m_ParentModel.nameConcat("GVBL",c.Name,".",m_ParentModel.Name));
                                    m_ParentModel.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, row[c]);
								}
								//product volume balance
								PimsTableRow rowPER = m_ParentModel.PBLNPER.Rows[c.Name];
								foreach(PimsTableColumn cPER in rowPER.SparseColumnEntries){
									if (rowPER[cPER] != PimsTable.EMPTYVAL){
                                        PimsPeriod tag = m_ParentModel.Tags.Periods(cPER.Name);
										m_ParentModel.PeriodContext = tag;
                                        PimsTableColumn colMix = m_ParentModel.PBLNMIX.Columns[c.Name];
										foreach(PimsTableRow rMix in colMix.SparseRowEntries){
											if (rMix[colMix]!=PimsTable.EMPTYVAL){
												nblvar_quality =  m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("e",strval,rMix.Name,tag.PeriodName,m_ParentModel.Name));
												m_ParentModel.NewXLPLinearNonZero(nbleq_quality,nblvar_quality,-tag.Length);
											}
										}
									}
								}
                                // In ACCUQUAL's column for the blend, rows whose second field
                                // matches the quality supply a factor when the first field is A
                                // and a value when it is Q; a later matching row overwrites an
                                // earlier one. Only when both are found is RHS = A·(Q − spec), so
                                // A 100, Q 90 and spec 92 give −200.
                                double prod_quality = EMPTYVAL;
                                double prod_qe = EMPTYVAL;
                                if (m_ParentModel.HaveTable("ACCUQUAL"))
                                {
                                    PimsTableColumn col_accuqual = m_ParentModel.ACCUQUAL.Columns[c.Name];
                                    if (col_accuqual != null )
                                    {
                                        foreach (PimsTableRow row_accuqual in col_accuqual.SparseRowEntries)
                                        {
                                            if (row_accuqual.Field[1] == strval)
                                            {
                                                if (row_accuqual.Field[0] == "A")
                                                {
                                                    prod_qe = row_accuqual[col_accuqual];
                                                }
                                                else if (row_accuqual.Field[0] == "Q")
                                                {
                                                    prod_quality = row_accuqual[col_accuqual];
                                                }
                                            }
                                        }
                                    }
                                    if (prod_qe != EMPTYVAL && prod_quality != EMPTYVAL)
                                    {
                                        nbleq_quality.RHS = prod_qe * (prod_quality - row[c]);
                                    }
                                }

								// X rows become ≥ and N rows ≤; any other key leaves the type that
								// MakeAddReturnEquation gave the equation.
								if (row.SystemKey.Value == "X")
								{
									nbleq_quality.Type = (int)PimsEquationType.GE;
								}
								else if (row.SystemKey.Value == "N")
                                {
                                    nbleq_quality.Type = (int)PimsEquationType.LE;
                                }

                                // With a SCAL2INTER value, a variable named from the lowercased
                                // first field, the quality and the blend enters the spec equation
                                // with −1 and is charged −scale in a shared Epenrow equation for
                                // the first period. That equation and its Epencol variable are
                                // made once, with Epencol at 1 in Epenrow and −1 in ObjEqns[1];
                                // later rows only add their own coefficient.
                                if (colSpec != null && row[colSpec] != PimsTable.EMPTYVAL)
                                {
                                    nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat(row.Field[0].ToLower(), (String)row.Quality, c.Name, ".", m_ParentModel.Name));
                                    m_ParentModel.pXLP.SetLinearNonZeroEntry(nbleq_quality,nblvar_quality,-1.0);
                                    XLPEquation epennew = Model.pXLP.FindEquationObject(Model.nameConcat("Epenrow", Model.Tags.PeriodTagList[0].ToString()));
                                    if(epennew == null)
                                    {
                                        epennew = Model.pXLP.MakeAddReturnEquation(Model.nameConcat("Epenrow", Model.Tags.PeriodTagList[0].ToString()));
                                        XLPVariable epencolnew = Model.pXLP.MakeAddReturnVariable(Model.nameConcat("Epencol", Model.Tags.PeriodTagList[0].ToString()));
                                        Model.pXLP.SetLinearNonZeroEntry(epennew, epencolnew, 1);
                                        Model.pXLP.SetLinearNonZeroEntry(MainModel.ObjEqns[1], epencolnew, -1);                                        
                                    }
                                    Model.pXLP.SetLinearNonZeroEntry(epennew, nblvar_quality, -row[colSpec]);
                                }
                                
								
							}
						}
					}
				}


				// The last phase defines each e variable used above. For every component of the
				// blend and every period in PeriodTagList, not only those active in PBLNPER, it
				// builds equation e(q, component, period) with the e variable at 1, minus terms
				// for the component's inputs and inventory.
				foreach(PimsTableRow row in this.Rows){
					strval = row.Field[1]; 
					PimsQuality quality = m_ParentModel.Tags.Qualities(row.Field[1]);
					if (quality != null){
						foreach(PimsTableColumn c in row.SparseColumnEntries){							
							m_ParentModel.PeriodContext = null; // PERIOD CONTEXT NOT ALLOWED FOR QUALITY BALANCE VARIABLES
							if ((row[c] != PimsTable.EMPTYVAL) && (c.Name != m_ParentModel.Keys[PIMSKey.SCAL2INTER] )){
								PimsTableColumn colMix = m_ParentModel.PBLNMIX.Columns[c.Name];
								foreach (PimsTableRow rMix in colMix.SparseRowEntries)
								{
									PimsMaterial material = m_ParentModel.Tags.Materials(rMix.Name);
									double v = m_ParentModel.Settings.XVTW;
									if (material != null && material.IsGas)
									{ 
										v = m_ParentModel.Settings.GVTW;
									}
									if (rMix[colMix] != PimsTable.EMPTYVAL)
									{
										// idxper counts the periods of this loop and indexes the
										// recursion variables. It must advance for every period,
										// which is why the early continue further down increments
										// it as well.
										int idxper = 0;
										foreach (PimsPeriod tag in m_ParentModel.Tags.PeriodTagList)
										{
											m_ParentModel.PeriodContext = tag;
											double plen = tag.Length;
											nbleq_quality = m_ParentModel.pXLP.MakeAddReturnEquation(m_ParentModel.nameConcat("e", strval, rMix.Name, tag.PeriodName, m_ParentModel.Name));
											nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("e", strval, rMix.Name, tag.PeriodName, m_ParentModel.Name));
											m_ParentModel.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, 1.0);
											XLPVariable qvar;
											if (!quality.WeightQuality)
											{
												// For ABML output qualities, a QVBL variable times
												// the component's quality recursion variable is
												// subtracted. Without such a recursion, a new Q
												// variable takes the recursion variable's place.
												if (quality.AbmlOutputQuality)
												{
													nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QVBL", rMix.Name, tag.PeriodName, m_ParentModel.Name));
													PimsRecursion r = m_ParentModel.GetRecursion(strval, material.Name);
													if (r != null)
													{
														qvar = r.GetXlpVar(m_ParentModel,idxper);
													}
													else
													{
														qvar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", strval, rMix.Name, tag.PeriodName, m_ParentModel.Name));  
													}
													m_ParentModel.AddBilinearTerm(nbleq_quality, nblvar_quality, qvar, -1.0);
												}

												// Each input of the component in BLNMIX adds its B
												// variable. Without a quality recursion, the
												// coefficient is minus the BLNXXX quality, and an
												// empty lookup is retried with the period context
												// cleared and then restored. With a recursion, the B
												// variable forms a bilinear term with the
												// recursion's variable for this period.
												PimsTableColumn colBLN = m_ParentModel.BLNMIX.Columns[rMix.Name];
												foreach (PimsTableRow rBLN in colBLN.SparseRowEntries)
												{													
													nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", rBLN.Name, rMix.Name, tag.PeriodName, m_ParentModel.Name));
													PimsRecursion r = m_ParentModel.GetRecursion(strval, rBLN.Name);
													if (r == null)
													{
														if (blnxxx[rBLN.Name, strval] != PimsTable.EMPTYVAL)
														{
															m_ParentModel.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -blnxxx[rBLN.Name, strval]);
														}
														else
														{
															m_ParentModel.PeriodContext = null;
															if (blnxxx[rBLN.Name, strval] != PimsTable.EMPTYVAL)
															{
																m_ParentModel.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -blnxxx[rBLN.Name, strval]);
															}
															m_ParentModel.PeriodContext = tag;
														}
													}
													else
													{
														qvar = r.GetXlpVar(m_ParentModel,idxper);
														m_ParentModel.AddBilinearTerm(nbleq_quality, nblvar_quality, qvar, -1.0);
													}
												}
												
												// Inventory terms for volume qualities. sp is found
												// as in the balances. qi is the quality recursion's
												// initial for the previous period, else the PGUESS
												// value for this quality with ±999 ignored, else the
												// first initial, or 1 when there is no recursion.
												PimsTableRow rINV = m_ParentModel.PINV.Rows[rMix.Name];
												if (rINV != null && Model.Settings.RECINVSP == 2)
												{
													double inv = rINV[m_ParentModel.Keys[PIMSKey.INITINVENTORY]];
													if (inv == PimsTable.EMPTYVAL)
													{
														inv = 0.0;
													}
													int idxper2 = 0;
													foreach (PimsPeriod p in m_ParentModel.Tags.PeriodTagList)
													{
														if (p.PeriodName == tag.PeriodName)
														{
															break;
														}
														idxper2++;
													}

													PimsRecursion r = m_ParentModel.GetRecursion("SPG", rMix.Name);
													PimsTableColumn col;
													double sp;
													if (r != null && r.Initials.Count > 0)
													{
														if (idxper2 > 0 && r.Initials.Count >= idxper2)
															sp = v * (double)r.Initials[idxper2 - 1];
														else
														{
															PimsTableRow pg = m_ParentModel.PGUESS.Rows[rMix.Name];
															col = m_ParentModel.PGUESS.Columns["SPG"];
															if (pg != null && col != null && pg[col] != EMPTYVAL && Math.Abs(pg[col]) != 999)
															{
																sp = v * pg[col];
															}
															else
															{
																sp = v * (double)r.Initials[0];
															}
														}
													}
													else if (material != null)
													{
														sp = material.VTW;
													}
													else
													{
														sp = v;
													}
													r = m_ParentModel.GetRecursion(strval, rMix.Name);
													double qi;
													if (r != null && r.Initials.Count > 0)
													{
														if (idxper2 > 0 && r.Initials.Count >= idxper2)
															qi = (double)r.Initials[idxper2 - 1];
														else
														{
															PimsTableRow pg = m_ParentModel.PGUESS.Rows[rMix.Name];
															col = m_ParentModel.PGUESS.Columns[strval];
															if (pg != null && col != null && pg[col] != EMPTYVAL && Math.Abs(pg[col]) != 999)
															{
																qi = pg[col];
															}
															else
															{
																qi = (double)r.Initials[0];
															}
														}
													}
													else
													{
														qi = 1;
													}
													col = m_ParentModel.PINV.Columns[m_ParentModel.Keys[PIMSKey.INVENTORYUNIT]];
													PimsPeriod prevPeriod = null;
													if (idxper2 > 0)
													{
														prevPeriod = m_ParentModel.Tags.PeriodTagList[idxper2 - 1];
													}
													// For the first period the RHS is replaced, not
													// added to, with inv·qi/plen. When neither volume
													// basis nor an inventory unit applies, it becomes
													// inv·qi/(sp·plen) instead. With inv 100, qi 90 and
													// plen 10 it is 900, or 450 with sp 2.
													if (prevPeriod == null)
													{
														
														if (m_ParentModel.Settings.VolumeBasis || (rINV != null && col != null && rINV[col] != PimsTable.EMPTYVAL))
														{
															nbleq_quality.RHS = inv*qi/plen;
														}
														else 
														{
															nbleq_quality.RHS = inv*qi/(sp*plen);    
														}
													}
													else
													{
														// Later periods subtract INVT of the previous period
														// with qi/plen on volume basis or when IVol is above
														// 0. Otherwise they use a bilinear term with the
														// inverse SPG variable times qi/(v·plen), or a
														// linear qi/(sp·plen) when no recursion variable
														// exists.
														if (m_ParentModel.Settings.VolumeBasis || material.IVol > 0)
														{
															nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("INVT", rMix.Name, prevPeriod.Name, m_ParentModel.Name));
															m_ParentModel.pXLP.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -1.0 * qi/plen);
														}
														else 
														{
															nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("INVT", rMix.Name, prevPeriod.Name, m_ParentModel.Name));
															r = m_ParentModel.GetRecursion("SPG", rMix.Name);
															XLPVariable sp_var;
															if (r != null)
															{
																sp_var = r.GetXlpVar(m_ParentModel, idxper2 - 1);
															}
															else
															{
																sp_var = null;
															}
															if (sp_var != null)
															{
																PimsRecursion rinv = r.GetRecInverse(m_ParentModel);
																XLPVariable spinv_var = rinv.GetXlpVar(m_ParentModel, idxper2 - 1);
																m_ParentModel.pXLP.AddBilinearTerm(nbleq_quality, nblvar_quality, spinv_var, -1.0*qi/(v*plen));
															}
															else
															{
																m_ParentModel.pXLP.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -1.0 * qi/(sp*plen));
															}
														}
													}
												}
											}
											else
											{
												// Weight qualities follow the same shape with QWBL,
												// but each input's quality is also scaled by its own
												// SPG.
												if (quality.AbmlOutputQuality)
												{
													nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("QWBL", rMix.Name, tag.PeriodName, m_ParentModel.Name));
													PimsRecursion r = m_ParentModel.GetRecursion(strval, material.Name);
													if (r != null)
													{
														qvar = r.GetXlpVar(m_ParentModel,idxper);
													}
													else
													{
														qvar = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("Q", strval, rMix.Name, tag.PeriodName, m_ParentModel.Name));  
													}
													m_ParentModel.AddBilinearTerm(nbleq_quality, nblvar_quality, qvar, -1.0);
												}

												PimsTableColumn colBLN = m_ParentModel.BLNMIX.Columns[rMix.Name];
												foreach (PimsTableRow rBLN in colBLN.SparseRowEntries)
												{
													PimsMaterial rmaterial = m_ParentModel.Tags.Materials(rBLN.Name);
													nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("B", rBLN.Name, rMix.Name, tag.PeriodName, m_ParentModel.Name));
													PimsRecursion r = m_ParentModel.GetRecursion(strval, rmaterial.Name);
													PimsRecursion rsp = m_ParentModel.GetRecursion("SPG", rmaterial.Name);
													// spi is the input material's VTW, or v times its
													// BLNXXX SPG when that is given. Without either
													// recursion, the coefficient is −spi × quality, so
													// spi 1.7 and quality 90 give −153. With only an SPG
													// recursion it is bilinear with the SPG variable at
													// −v × quality. With only a quality recursion it is
													// bilinear at −spi. With both it is trilinear at −v.
													double spi = rmaterial.VTW;
													if (blnxxx[rBLN.Name, "SPG"] != PimsTable.EMPTYVAL)
													{
														spi = v * blnxxx[rBLN.Name, "SPG"];
													}
													if (r == null && rsp == null)
													{
														if (blnxxx[rBLN.Name, strval] != PimsTable.EMPTYVAL)
														{
															m_ParentModel.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -spi * blnxxx[rBLN.Name, strval]);
														}
														else
														{
															m_ParentModel.PeriodContext = null;
															if (blnxxx[rBLN.Name, strval] != PimsTable.EMPTYVAL)
															{
																m_ParentModel.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -spi * blnxxx[rBLN.Name, strval]);
															}
															m_ParentModel.PeriodContext = tag;
														}
													}
													else if (r == null)
													{
														qvar = rsp.GetXlpVar(m_ParentModel, idxper);
														if (blnxxx[rBLN.Name, strval] != PimsTable.EMPTYVAL)
														{
															m_ParentModel.AddBilinearTerm(nbleq_quality, nblvar_quality, qvar, -v * blnxxx[rBLN.Name, strval]);
														}
														else
														{
															m_ParentModel.PeriodContext = null;
															if (blnxxx[rBLN.Name, strval] != PimsTable.EMPTYVAL)
															{
																m_ParentModel.AddBilinearTerm(nbleq_quality, nblvar_quality, qvar, -v * blnxxx[rBLN.Name, strval]);
															}
															m_ParentModel.PeriodContext = tag;
														}
													}
													else if (rsp == null)
													{
														qvar = r.GetXlpVar(m_ParentModel, idxper);
														m_ParentModel.AddBilinearTerm(nbleq_quality, nblvar_quality, qvar, -spi);
													}
													else
													{//both quality and spgr are gammafuncs
														qvar = r.GetXlpVar(m_ParentModel, idxper);
														XLPVariable spgvar = rsp.GetXlpVar(m_ParentModel, idxper);
														m_ParentModel.AddTrilinearTerm(nbleq_quality, nblvar_quality, qvar, spgvar, -v);
													}
												}

												PimsTableRow rINV = m_ParentModel.PINV.Rows[rMix.Name];
												if (rINV != null && Model.Settings.RECINVSP == 2)
												{
													double inv = rINV[m_ParentModel.Keys[PIMSKey.INITINVENTORY]];
													if (inv == PimsTable.EMPTYVAL)
													{
														inv = 0.0;
													}
													int idxper2 = 0;
													foreach (PimsPeriod p in m_ParentModel.Tags.PeriodTagList)
													{
														if (p.PeriodName == tag.PeriodName)
														{
															break;
														}
														idxper2++;
													}

													PimsRecursion r = m_ParentModel.GetRecursion("SPG", rMix.Name);
													PimsTableColumn col;
													double sp;
													if (r != null && r.Initials.Count > 0)
													{
														if (idxper2 > 0 && r.Initials.Count >= idxper2)
															sp = v * (double)r.Initials[idxper2 - 1];
														else
														{
															PimsTableRow pg = m_ParentModel.PGUESS.Rows[rMix.Name];
															col = m_ParentModel.PGUESS.Columns["SPG"];
															if (pg != null && col != null && pg[col] != EMPTYVAL && Math.Abs(pg[col]) != 999)
															{
																sp = v * pg[col];
															}
															else
															{
																sp = v * (double)r.Initials[0];
															}
														}
													}
													else if (material != null)
													{
														sp = material.VTW;
													}
													else
													{
														sp = v;
													}
													r = m_ParentModel.GetRecursion(strval, rMix.Name);
													double qi;
													if (r != null && r.Initials.Count > 0)
													{
														if (idxper2 > 0 && r.Initials.Count >= idxper2)
															qi = (double)r.Initials[idxper2 - 1];
														else
														{
															PimsTableRow pg = m_ParentModel.PGUESS.Rows[rMix.Name];
															col = m_ParentModel.PGUESS.Columns[strval];
															if (pg != null && col != null && pg[col] != EMPTYVAL && Math.Abs(pg[col]) != 999)
															{
																qi = pg[col];
															}
															else
															{
																qi = (double)r.Initials[0];
															}
														}
													}
													else
													{
														qi = 1;
													}
													col = m_ParentModel.PINV.Columns[m_ParentModel.Keys[PIMSKey.INVENTORYUNIT]];
													PimsPeriod prevPeriod = null;
													if (idxper2 > 0)
													{
														prevPeriod = m_ParentModel.Tags.PeriodTagList[idxper2 - 1];
													}
													if (prevPeriod == null)
													{
														// First period: without volume basis and without an
														// inventory unit, the RHS is inv·qi/plen; otherwise
														// it is inv·qi·sp/plen. idxper is advanced before
														// continue because the continue skips the increment
														// at the end of the period loop.
														if (!m_ParentModel.Settings.VolumeBasis)
														{ 
															if (rINV == null || col == null || rINV[col] == PimsTable.EMPTYVAL)
															{
																nbleq_quality.RHS = inv*qi/plen;
																idxper++;
																continue;
															}
														}
														nbleq_quality.RHS = inv*qi*sp/plen;
													}
													else
													{
														// Later periods subtract INVT of the previous period
														// at qi/plen when the model is not on volume basis
														// and IVol is below 1. Otherwise they use a bilinear
														// term with the SPG variable at qi·v/plen, or a
														// linear sp·qi/plen.
														if (!m_ParentModel.Settings.VolumeBasis && material.IVol < 1)
														{
															nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("INVT", rMix.Name, prevPeriod.Name, m_ParentModel.Name));
															m_ParentModel.pXLP.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -1.0 * qi/plen);
														}
														else 
														{
															nblvar_quality = m_ParentModel.pXLP.MakeAddReturnVariable(m_ParentModel.nameConcat("INVT", rMix.Name, prevPeriod.Name, m_ParentModel.Name));
															r = m_ParentModel.GetRecursion("SPG", rMix.Name);
															XLPVariable sp_var;
															if (r != null)
															{
																sp_var = r.GetXlpVar(m_ParentModel, idxper2 - 1);
															}
															else
															{
																sp_var = null;
															}
															if (sp_var != null)
															{
																m_ParentModel.pXLP.AddBilinearTerm(nbleq_quality, nblvar_quality, sp_var, -1.0 * qi*v/plen);
															}
															else
															{
																m_ParentModel.pXLP.NewXLPLinearNonZero(nbleq_quality, nblvar_quality, -1.0 * sp*qi/plen);
															}
														}
													}
												}
											}
											// Advanced once per period so the recursion variable
											// index stays aligned with the position in
											// PeriodTagList.
											idxper++;
										}
									}
								}
							}
						}
					}
				}

				return retVal;
		}
        
		public override bool Modify(PimsCase pimsCase, PimsCase currentCase, System.Collections.Generic.List<string> errMsg, System.Collections.Generic.List<string> warMsg)
		{

   
			// The base changes are applied first, and a base failure stops here before any
			// coefficient edits are queued.
			bool retVal = base.Modify(pimsCase, currentCase, errMsg, warMsg);


            if (!retVal)
			{return false;}

            string eqnname, varname, rowstr, prefix;
            string sep = ".";
            XLPEquation eqn;
            XLPVariable var;

            //Extract Index Spec from Property Spec
            if (m_ParentModel.Settings.ConvertProp2IndexSpec || m_ParentModel.MainModel.Settings.ConvertProp2IndexSpec)
            {
                // Each row starting with X or N is passed to ConvertPropBlnspec, which may change
                // the ZBLNSPEC replica passed by reference; modifiedSpec records whether any row
                // changed.
                bool changedSpec = false;
                bool modifiedSpec = false;
                PimsTable table = ReplicateTable(TABLENAME.ZBLNSPEC);
                foreach (PimsTableRow row in Rows)
                {
                    if (row.Name.StartsWith("X", false, m_ParentModel.englishCulture) || row.Name.StartsWith("N", false, m_ParentModel.englishCulture))
                    {
                        changedSpec = m_ParentModel.ConvertPropBlnspec(row.Name, row.Field[1], this, ref table, null, false);
                        if (changedSpec)
                        {
                            modifiedSpec = true;
                        }
                    }
                }
                if (modifiedSpec)
                {

                    // When any row changed, the case's cached table is fetched before this table
                    // is cleared. The table is then rebuilt from the replica cell by cell, and
                    // each cell is mirrored into the cached table when one exists, so both hold
                    // the converted data.
                    PimsTable bspecTableCase = currentCase.GetTableCache(TableName, m_ParentModel);

                    Clear(); //clear out the blnspec table

                    foreach (PimsTableRow mRow in table.Rows)
                    {
                        PimsTableRow newRow = AddRow(mRow.Name);
                        PimsTableRow newRowCase = null;
                        if (bspecTableCase != null)
                        {
                            newRowCase = bspecTableCase.AddRow(mRow.Name);
                        }
                        foreach (PimsTableColumn mCol in table.Columns)
                        {
                            PimsTableColumn newCol = AddColumn(mCol.Name);
                            newRow[newCol] = mRow[mCol];
                            if (newRowCase != null)
                                {
                                    PimsTableColumn newColCase = bspecTableCase.AddColumn(mCol.Name);
                                    newRowCase[newColCase] = mRow[mCol];
                                }
                        }
                    }

                }
            }


            // For each X or N row with a known quality, each sparse cell becomes a coefficient
            // edit on the blend's GWBL or GVBL variable in the spec equation, mirroring the
            // coefficient Generate set.
            foreach (PimsTableRow row in this.Rows)
            {
                if ((row.SystemKey.Value == "N") || (row.SystemKey.Value == "X"))
                {
                    if (row.Quality.Value != null)
                    {
                        PimsQuality quality = Model.Tags.Qualities((String)row.Quality);
                        if (quality != null)
                        {
                            if (quality.WeightQuality)
                            {
                                prefix = "GWBL";
                            }
                            else
                            {
                                prefix = "GVBL";
                            }
                            // The row must also exist in orgTable; otherwise an error is recorded
                            // and the whole row is skipped.
                            PimsTableRow rowNew = this.orgTable.Rows[row.Name];
                            if (rowNew == null)
                            {
                                rowstr = string.Format(PimsTableStrings.CannotModifyRowInTable, row.Name, TableName);
                                errMsg.Add(rowstr);
                                retVal = false;
                                continue;
                            }

                            foreach (PimsTableColumn col in row.SparseColumnEntries)
                            {
                                eqnname = Model.nameConcat(row.Field[0], row.Field[1], col.Name, sep);
                                varname = Model.nameConcat(prefix, col.Name, sep);
                                // Equation, variable and nonzero are looked up in the case model's
                                // matrix. A missing one adds an error and sets the result false,
                                // but the loop continues, so every failing cell is reported in one
                                // pass.
                                eqn = pimsCase.PimsModel.pXLP.FindEquationObject(eqnname);
                                if (eqn == null)
                                {
                                    rowstr = string.Format(PimsTableStrings.ErrorApplyingCaseUpdateEquation, TableName, eqnname);
                                    errMsg.Add(rowstr);
                                    retVal = false;
                                    continue;
                                }
                                var = pimsCase.PimsModel.pXLP.FindVariableObject(varname);
                                if (var == null)
                                {
                                    rowstr = string.Format(PimsTableStrings.ErrorApplyingCaseUpdateVariable, TableName, varname);
                                    errMsg.Add(rowstr);
                                    retVal = false;
                                    continue;
                                }
                                XLPNonZero nnz = pimsCase.PimsModel.pXLP.FindNonZeroObject(eqn, var);
                                if (nnz == null)
                                {
                                    rowstr = string.Format(PimsTableStrings.ErrorApplyingCaseUpdateNonZero, TableName, varname, eqnname);
                                    retVal = false;
                                    errMsg.Add(rowstr);
                                    continue;
                                }
                                pimsCase.CaseMgr.AddMatrixCoeffEdit(nnz, row[col]);
                            }
                        }
                    }
                }
            }
            // False when any row or cell could not be applied; edits queued before a failure
            // remain queued.
            return retVal;
        }

		#endregion
    }

}
