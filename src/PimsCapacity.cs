/*
 * Represents a named capacity and lazily builds one solver balance equation per model period. The
 * first GetBalanceEqn call that receives a PimsModel creates the equations for all periods at once
 * and, when the capacity has a penalty, wires increase and decrease variables into them; later
 * calls only index the cached list. Clear drops the cache so the next such call rebuilds it, and
 * the overload taking only period counts never builds and returns null until the other has run.
 */
using System;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsCapacity: PimsGlobalObject
	{
		private bool hasEntries;

		/// <summary>
		/// Null means not yet generated; NeedGeneration tests exactly that, and Clone leaves the
		/// copy's list null.
		/// </summary>
		private List<XLPEquation> CapBalEqns;

		#region INITIALIZATION

		public PimsCapacity(string name):base(name)
		{
			this.hasEntries = false;
			this.CapBalEqns = null;
		}

		#endregion

		#region INTERFACE

		public bool HasEntries
		{
			get
			{
				return(this.hasEntries);
			}
			set
			{
				this.hasEntries = value;
			}
		}
		#endregion

		public void Clear()
		{
			if (this.CapBalEqns != null)
			{
				this.CapBalEqns.Clear();
				this.CapBalEqns = null;
			}
		}

		public PimsCapacity Clone()
		{
			PimsCapacity aCapacity = new PimsCapacity(this.Name);
			aCapacity.HasEntries = this.HasEntries;
			if (this.Description != null)
			{
				aCapacity.Description = String.Copy(this.Description);
			}
			if (this.PlantTag != null)
			{
				aCapacity.PlantTag = String.Copy(this.PlantTag);
			}
			if (this.TableReferenceList != null && this.TableReferenceList.Count > 0)
			{
				foreach (string strTable in this.TableReferenceList)
				{
					aCapacity.TableReferenceList.Add(String.Copy(strTable));
				}
			}
			return (aCapacity);
		}

		#region Common Balance Code

		//if this is the first time the constraint was created,
		//we have to create them for all periods at this point.
		public bool NeedGeneration
		{
			get
			{
				return (this.CapBalEqns == null);
			}
		}

		public XLPEquation GetBalanceEqn(PimsModel Model, int nPer)
		{
			if (this.NeedGeneration)
			{
				//create the Balance Equations
				this.CapBalEqns = new List<XLPEquation>(Model.MainModel.Tags.PeriodTagList.Count);
				
				foreach (PimsPeriod pPer in Model.MainModel.Tags.PeriodTagList)
				{
					
					XLPEquation EqBal = Model.pXLP.MakeAddReturnEquation(
						Model.nameConcat(Model.Keys[(int)DataSection.RowsSection], this.Name, pPer.PeriodName, Model.Name));
					this.CapBalEqns.Add(EqBal);

					//add the penalty variable
					double penalty = Model.CAPS[Model.nameConcat("C", this.Name), "PENALTY"];
					// 1E+30 in the PENALTY column means no penalty variables; any other value,
					// e.g. 50, gives a uCAP variable at +1 and a dCAP variable at -1 in the
					// balance row, each entered at -50 in that period's penalty row.
					if (penalty != 1E+30)
					{
						//increase amount of capacity
						XLPVariable pVarInc = Model.pXLP.GetXLPVariable(
							Model.nameConcat("uCAP", this.Name, pPer.PeriodName, Model.Name));
						XLPEquation pEqnPen = Model.pXLP.GetXLPEquation(
							Model.nameConcat("Epenrow", pPer.PeriodName, Model.Name));

						Model.NewXLPLinearNonZero(EqBal, pVarInc, 1);
						Model.NewXLPLinearNonZero(pEqnPen, pVarInc, -penalty);

						//decrease amount of capacity
						XLPVariable pVarDec = Model.pXLP.GetXLPVariable(
							Model.nameConcat("dCAP", this.Name, pPer.PeriodName, Model.Name));

						Model.NewXLPLinearNonZero(EqBal, pVarDec, -1);
						Model.NewXLPLinearNonZero(pEqnPen, pVarDec, -penalty);
					}
				}
			}

			// A period index at or beyond the period count falls back to period 0's equation.
			if (nPer < Model.MainModel.Tags.PeriodTagList.Count)
				return (this.CapBalEqns[nPer]);
			return (this.CapBalEqns[0]);
		}

		//balance code when only the number of periods is passed in
		public XLPEquation GetBalanceEqn(int nPer, int nTotalPeriods)
		{
			if (this.NeedGeneration)
			{
				// This overload cannot create equations because it has no model to name them from.
				return (null);

			}

			if (nPer < nTotalPeriods)
				return (this.CapBalEqns[nPer]);

			return (this.CapBalEqns[0]);
		}
		#endregion
	}
}
