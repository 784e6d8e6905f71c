/*
 * Handles the BLNTARG table. It splits row and column tags into material, period and system-key
 * fields. During validation it clears target cells that have no matching BLNMIX entry, and during
 * generation it writes allocation equations and penalty coefficients into the XLP model. Column
 * parsing looks up the U and D key letters in the map that LoadSystemKeys fills. Generate relies
 * on the parsed Field lists and the model's period list, and ties each period's penalty-entry row
 * into the objective equations.
 */
using System;
using System.Collections;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	/// <summary>Base class to support schema BLNTARG.</summary>
	internal class PimsTableBLNTARG : PimsTableStandard
	{
		public PimsTableBLNTARG(PimsModel Model, System.Array Data) : base(Model, "BLNTARG", Data)
		{
			ValidationReportGroupOrder = "97000";
		}

		protected PimsTableBLNTARG()
			: base()
		{ }

        /// <summary>
        /// Replicates the current table.
        /// </summary>   
        /// <param name="replicaName">The new name of the replica object.</param>
        /// <returns>A replica table of the current object.</returns>
        /// 
        public override PimsTable ReplicateTable(string replicaName)
        {
            // The protected parameterless constructor supplies the empty instance stored in
            // m_Clone before the base call runs.
            this.m_Clone = new PimsTableBLNTARG();
            return base.ReplicateTable(replicaName);
        }

		public override void ParseRowTag(PimsTableRow pRow)
		{
			// With extended tags off, the fields are derived here from the name; with them on,
			// Field is used as it already stands.
			if (!MainModel.Settings.ExtendedTags)
			{
				// A four-character name such as "ABC1" gives material "ABC" and period "1"; any
				// other length keeps the whole name as the material and sets no period.
				if (pRow.Name.Length == 4)
				{
					pRow.Field.Add(pRow.Name.Substring(0,3));
					pRow.Field.Add(pRow.Name.Substring(3));
				}
				else
				{
					pRow.Field.Add(pRow.Name);
				}
			}

			// Field[0] is read unconditionally, so Field must hold at least one entry by this
			// point.
			pRow.Material.Value = pRow.Field[0];

			if (pRow.Field.Count > 1)
			{
				pRow.Period.Value = pRow.Field[1];
			}
		}

		public override void ParseColumnTag(PimsTableColumn pCol)
		{
			if (!MainModel.Settings.ExtendedTags)
			{
				// "ABC" becomes a plain material column, and "UABC" splits into key "U" and
				// material "ABC". UALL, DALL, other longer names and names under three characters
				// keep the whole name as their only field.
				if (pCol.Name.Length == 3)
				{
					pCol.Field.Add(pCol.Name);
					pCol.Material.Add(pCol.Name);
				}
				else if (pCol.Name.Length > 3)
				{
						if (pCol.Name.Substring(0,1) == "U" || pCol.Name.Substring(0,1) == "D")
						{
							if (pCol.Name != "UALL" && pCol.Name != "DALL")
							{
						
								pCol.Field.Add(pCol.Name.Substring(0,1));
								pCol.Field.Add(pCol.Name.Substring(1));
								pCol.SystemKey.Value = pCol.Field[0];
								// The type code is the key index that LoadSystemKeys mapped to
								// this letter.
								pCol.ColumnTypeCode = (int)(systemColumnKeys[pCol.Field[0]]);
								pCol.Material.Value = pCol.Field[1];
							}
							else
							{
								pCol.Field.Add(pCol.Name);
							}
						}
						else
						{
							pCol.Field.Add(pCol.Name);
						}
				}
				else
				{
					pCol.Field.Add(pCol.Name);
				}
			}
		}

		/// <summary>
		/// Each of the four indices is looked up in the parent model's Keys, and the resulting key
		/// maps back to that index for ParseColumnTag.
		/// </summary>
		public override void LoadSystemKeys() 
		{
			// Map the system key letters to keys.

			ArrayList arr = new ArrayList();

			arr.Add(106);
			arr.Add(107);
			arr.Add(108);
			arr.Add(109);

			// Map keys.

			foreach (int key in arr)
				this.systemColumnKeys.Add(this.m_ParentModel.Keys[key], key);
		}

		public override bool Validate()
		{
			bool result = base.Validate();
			bool cleared = false;

			// Check whether each BLNTARG material row and column are present in the BLNMIX table.
			// The latter must be present and contain the corresponding value.  Otherwise, clear the
			// BLNTARG value.

			foreach (PimsTableRow m in this.Rows)
			{
				foreach (PimsTableColumn col in this.Columns)
				{
					// Only filled cells are checked, in columns with a single field and a
					// material, so the two-field U and D system columns are excluded.
					if (m[col] != PimsTable.EMPTYVAL && col.Field.Count <= 1 && col.Material.Value != null)
					{
						PimsTableRow brow = this.m_ParentModel.BLNMIX.Rows[(string)m.Material];
						PimsTableColumn bcol = this.m_ParentModel.BLNMIX.Columns[(string)col.Material];

						// A missing BLNMIX row or column, or an empty BLNMIX cell, clears the
						// BLNTARG cell.
						if (brow == null || bcol == null || brow[bcol] == PimsTable.EMPTYVAL)
						{
							m[col] = PimsTable.EMPTYVAL;
							cleared = true;
						}
					}
				}
			}

			// Generate the warning message if required.

			if (cleared)
			{
				// One warning is raised for the table however many cells were cleared, and
				// validation then reports failure.
				PimsMessage pm = new PimsMessage("IDS_W042", new string[] { this.TableName, "BLNMIX" }, "", "");
				PimsSession.Singleton.PimsMessages.Add(pm);
				result = false;
			}

			return result;
		}
		
		public override bool Generate()
		{   
			bool result = base.Generate();

			// A table with no rows and no columns adds nothing to the model beyond the base
			// generation.
			if (this.Rows.RowList.Count == 0 && this.Columns.ColumnList.Count == 0)
				return result;

			string varName;
			double uVal;
			double dVal;
			bool gotATarget = false;
			XLPVariable var;
			XLPEquation allocRow, pentryRow;


			PimsTableColumn ualCol = this.Columns["UALL"];
			PimsTableColumn dalCol = this.Columns["DALL"];


			// Generate the allocation rows keyed on Recipe and Material 

			foreach (PimsTableColumn blend in this.Columns)
			{
				// Skip the system targets.

				if (blend == ualCol || blend == dalCol)
					continue;

				// Skip matrix targets

				if (blend.Field[1] != null)
					continue;

				string updateVarStub = null;

				foreach (PimsTableRow recipe in this.Rows)
				{
					double cell = recipe[blend];

					if (cell != PimsTable.EMPTYVAL)
					{
						uVal = PimsTable.EMPTYVAL;
						dVal = PimsTable.EMPTYVAL;

						// The UALL value is the default, and the blend's own column overrides it
						// when filled. With UALL 5 and UABC 2 for blend ABC, uVal is 2; if UABC is
						// empty, uVal stays 5. The D side works the same way.
						if (ualCol != null)
							uVal = recipe[ualCol];
						varName = this.m_ParentModel.nameConcat("U", blend.Name);
						double u2 = recipe[varName];
						if (u2!= PimsTable.EMPTYVAL)
							uVal = u2;
                        if (dalCol != null)
                            dVal = recipe[dalCol];
                        varName = this.m_ParentModel.nameConcat("D", blend.Name);
                        u2 = recipe[varName];
                        if (u2 != PimsTable.EMPTYVAL)
                            dVal = u2;

						// The update-variable stub is built once per blend, on the first recipe
						// with a value.
						if (updateVarStub == null)
							updateVarStub = this.m_ParentModel.nameConcat("BVBL", blend.Name);

						IEnumerator periodEnum = this.m_ParentModel.Tags.PeriodTagList.GetEnumerator();
						while (periodEnum.MoveNext())
						{
							PimsPeriod period = (PimsPeriod)periodEnum.Current;
							this.m_ParentModel.PeriodContext = period;

							pentryRow = this.m_ParentModel.pXLP.GetXLPEquation(this.m_ParentModel.nameConcat("Epentrg", 
								period.PeriodName, 
								this.m_ParentModel.Name));


							// Add the update variable's column coefficient. 

							var = this.m_ParentModel.pXLP.GetXLPVariable(this.m_ParentModel.nameConcat(updateVarStub,
								period.PeriodName,
								this.m_ParentModel.Name));

							varName = this.m_ParentModel.nameConcat("E", recipe.Name, blend.Name, 
								period.PeriodName, this.m_ParentModel.Name);

							allocRow = this.m_ParentModel.pXLP.GetXLPEquation(varName);
							// Row E<recipe><blend><period><model> collects cell × BVBL, −1 × B, +1
							// × U and −1 × D. With a cell of 0.3, that gives 0.3·BVBL − B + U − D.
							this.m_ParentModel.pXLP.NewXLPLinearNonZero(allocRow, var, cell);

							// Add the allocation variable column coefficient. 

							varName = this.m_ParentModel.nameConcat("B", recipe.Name, blend.Name, 
								period.PeriodName, this.m_ParentModel.Name);

							var = this.m_ParentModel.pXLP.GetXLPVariable(varName);
							this.m_ParentModel.pXLP.NewXLPLinearNonZero(allocRow, var, -1);


							// Add the allocation variable's upper bound, if we have one.

							varName = this.m_ParentModel.nameConcat("U", recipe.Name, blend.Name, 
								period.PeriodName, this.m_ParentModel.Name);

							var = this.m_ParentModel.pXLP.GetXLPVariable(varName);
							this.m_ParentModel.pXLP.NewXLPLinearNonZero(allocRow, var, 1);

							// A value of 1E30 adds no penalty coefficient, and any other value
							// adds one to the period's Epentrg row and marks that a target exists.
							if (uVal != 1E30d)
							{
								this.m_ParentModel.pXLP.NewXLPLinearNonZero(pentryRow, var, uVal);
								gotATarget = true;
							}
							// Add the allocation variable's lower bound, if we have one.

							varName = this.m_ParentModel.nameConcat("D", recipe.Name, blend.Name, 
								period.PeriodName, this.m_ParentModel.Name);

							var = this.m_ParentModel.pXLP.GetXLPVariable(varName);
							this.m_ParentModel.pXLP.NewXLPLinearNonZero(allocRow, var, -1);

							if (dVal != 1E30d)
							{
								this.m_ParentModel.pXLP.NewXLPLinearNonZero(pentryRow, var, dVal);
								gotATarget = true;
							}
						} //each period
					} // cell has value
				} // each recipe
			} // each blend

			// Once any penalty exists, each period's Epentrg row gets −1 on a variable of the same
			// name, and that variable enters the objective with −1.
			if (gotATarget)
			{
				int i = 0;
				IEnumerator periodEnum = this.m_ParentModel.Tags.PeriodTagList.GetEnumerator();
				while (periodEnum.MoveNext())
				{

					PimsPeriod period = (PimsPeriod)periodEnum.Current;
					this.m_ParentModel.PeriodContext = period;

					pentryRow = this.m_ParentModel.pXLP.GetXLPEquation(this.m_ParentModel.nameConcat("Epentrg", period.PeriodName, 
						this.m_ParentModel.Name));

					var = this.m_ParentModel.pXLP.GetXLPVariable(pentryRow.Name);
					this.m_ParentModel.pXLP.NewXLPLinearNonZero(pentryRow, var, -1);

					// i counts periods. Non-periodic models use ObjEqns[i] and also MINOBJ, while
					// periodic models use ObjEqns[i + 1].
					if (!this.m_ParentModel.IsPeriodic)
					{
						this.m_ParentModel.NewXLPLinearNonZero(m_MainModel.ObjEqns[i], var, -1);
						XLPEquation objEq = this.m_ParentModel.pXLP.FindEquationObject("MINOBJ");
						this.m_ParentModel.NewXLPLinearNonZero(objEq, var, -1);
					}
					else
					{
						this.m_ParentModel.NewXLPLinearNonZero(m_MainModel.ObjEqns[i + 1], var, -1);
					}
					i++;
				}
			}	
			return result;
		}

		public override bool IsToValidationReport
		{
			get
			{
				// Only a table named exactly BLNTARG appears in the validation report; the same
				// class under any other name does not.
				if (TableName == "BLNTARG")
					return true;
				else
					return false;
			}
		}
	}
}
