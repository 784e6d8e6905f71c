/*
 * Describes one material tag and creates its per-period material balance equations in the linear
 * program. Flags and indexes such as IVol, IBuy and ISell start at -99 or false and are set by
 * callers. SetIVol derives IVol from a table row. GetBalanceEqn first checks for an alternate
 * material, which may handle the request instead, and otherwise builds the equations into BalEqns
 * once and serves them from there. BuildDepotBalanceEqns always rebuilds BalEqns with names that
 * carry the depot, and Clear empties BalEqns and the recursion list.
 */
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using System;
using System.Collections;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsMaterial : PimsTag
	{
		/// <summary>
		/// Values of the GROUP entry that mark a root variable; 99 is a tank.
		/// </summary>
		public enum RootVarKeys
		{
			Tank = 99,
		}

		/// <summary>
		/// Starts at 1.0E30 unless a caller sets VTW.
		/// </summary>
		protected double dVTW = 1.0E30;
		protected bool isGas = false;
		protected bool needSPG = false;
		protected bool isGroup = false;
		protected bool isCrude = false;
		protected string tagUnit = null;
		protected List <string> cutNames;
		protected BlendType blendType;
		private List <PimsRecursion> recursionTagList;
		protected ArrayList marketTags = null;
		public Dictionary<string, PimsSellByMarket> ISellByMarket;
		/// <summary>
		/// The -99 default fails the IBuy &gt;= 0 test in GetBalanceEqn and the IVol &gt; 0 test in
		/// the equation builders.
		/// </summary>
		protected int iVol = -99;
		protected int iBuy = -99;
		protected int iSell = -99;

		public PimsMaterial (string name) : base(name)
		{
			recursionTagList = new List <PimsRecursion>();
			cutNames = new List <string>();
		}

		/// <summary>
		/// Copies flags, strings and lists. ISellByMarket keys are copied, but the PimsSellByMarket
		/// objects are shared with the original. ISellByMarket and MarketTags stay null in the
		/// clone unless the source has entries. BalEqns is not copied.
		/// </summary>
		public PimsMaterial Clone ()
		{
			PimsMaterial tag = new PimsMaterial(Name);
			tag.BlendType = this.BlendType;
			tag.dVTW = this.dVTW;
			tag.IBuy = this.IBuy;
			tag.ISell = this.ISell;
			tag.IsGas = this.IsGas;
			tag.IsGroup = this.IsGroup;
			tag.IsCrude = this.IsCrude;
			tag.IVol = this.IVol;
			tag.NeedSPG = this.NeedSPG;
			tag.TagType = this.TagType;
			tag.MaterialBalanceType = this.MaterialBalanceType;
			if (Description != null)
				tag.Description = string.Copy(Description);
			if (PlantTag != null)
				tag.PlantTag = string.Copy(PlantTag);
			if (TagUnit != null)
				tag.TagUnit = string.Copy(TagUnit);
			if (AltTagList != null)
			{
				if (AltTagList.Count > 0)
				{
					foreach (string str in AltTagList)
					{
						tag.AltTagList.Add(string.Copy(str));
					}
				}
			}
			if (Consumed != null)
			{
				if (Consumed.Count > 0)
				{
					foreach (string str in Consumed)
					{
						tag.Consumed.Add(string.Copy(str));
					}
				}
			}
			if (CutNames != null)
			{
				if (CutNames.Count > 0)
				{
					foreach (string str in CutNames)
					{
						tag.CutNames.Add(string.Copy(str));
					}
				}
			}
			if (ISellByMarket != null)
			{
				if (ISellByMarket.Count > 0)
				{
				    tag.ISellByMarket = new Dictionary<string, PimsSellByMarket>();
					foreach (var entry in ISellByMarket)
					{
						tag.ISellByMarket.Add(string.Copy(entry.Key), entry.Value);
					}
				}
			}
			if (MarketTags != null)
			{
				if (MarketTags.Count > 0)
				{
					tag.MarketTags = new ArrayList();
					foreach (string str in MarketTags)
					{
						tag.MarketTags.Add(string.Copy(str));
					}
				}
			}
			if (Produced != null)
			{
				if (Produced.Count > 0)
				{
					foreach (string str in Produced)
					{
						tag.Produced.Add(string.Copy(str));
					}
				}
			}
			if (RecursionTagList != null)
			{
				if (RecursionTagList.Count > 0)
				{
					foreach (PimsRecursion tg in RecursionTagList)
					{
						tag.RecursionTagList.Add(tg.Clone());
					}
				}
			}				
			if (TagMap != null)
			{
				// Copies the four TagMap slots 0 to 3 into the clone's TagMap.
				tag.TagMap[1] = TagMap[1];
				tag.TagMap[0] = TagMap[0];
				tag.TagMap[3] = TagMap[3];
				tag.TagMap[2] = TagMap[2];
			}
			if (TableReferenceList != null)
			{
				if (TableReferenceList.Count > 0)
				{
					foreach (string str in TableReferenceList)
					{
						tag.TableReferenceList.Add(string.Copy(str));
					}
				}
			}

			return (tag);
		}

		public void Clear ()
		{
			if (BalEqns != null)
			{
				BalEqns.Clear();
				BalEqns = null;
			}
			if (RecursionTagList != null)
			{
				RecursionTagList.Clear();
			}
		}


		/// <summary>
		/// Only the Specification and Formula blend types count; every other BlendType gives false.
		/// </summary>
		public bool IsBlend
		{
			get
			{
				if (BlendType == BlendType.Specification)
					return (true);
				if (BlendType == BlendType.Formula)
					return (true);
				return (false);
			}
		}

		public bool IsTransferredIn
		{
			get
			{
				// Compares the numeric value of tagType, so any type whose value is 64 or more
				// counts.
				return ((int) this.tagType >= 64);
			}
		}


		public bool IsGas
		{
			get { return isGas; }
			set { isGas = value; }
		}

		public bool IsGroup
		{
			get { return isGroup; }
			set { isGroup = value; }
		}

		public bool IsCut
		{
			get
			{
				if (cutNames.Count > 0)
					return (true);
				return (false);
			}
		}

		public bool NeedSPG
		{
			get { return needSPG; }
			set { needSPG = value; }
		}

		public double VTW
		{
			get { return dVTW; }
			set { dVTW = value; }
		}

		public BlendType BlendType
		{
			get { return blendType; }
			set { blendType = value; }
		}

		public string TagUnit
		{
			get { return tagUnit; }
			set { tagUnit = value; }
		}

		public List <string> CutNames
		{
			get { return cutNames; }
		}

		public ArrayList MarketTags
		{
			get { return marketTags; }
			set { marketTags = value; }
		}

		public int IVol
		{
			get { return iVol; }
			set { iVol = value; }
		}

		public int IBuy
		{
			get { return iBuy; }
			set { iBuy = value; }
		}

		public int ISell
		{
			get { return iSell; }
			set { iSell = value; }
		}

		public bool IsRecursed
		{
			get
			{
				if (recursionTagList.Count > 0)
					return (true);
				return (false);
			}
		}

		public bool IsCrude
		{
			get { return isCrude; }
			set { isCrude = value; }
		}

		public List <PimsRecursion> RecursionTagList
		{
			get { return recursionTagList; }
		}

		/// <summary>
		/// Returns the equation for period nPer, or the first period's equation when nPer is not
		/// below the main model's period count.
		/// </summary>
		public XLPEquation GetBalanceEqn (PimsModel pModel, int nPer)
		{
			//Xref check for blend and recursed buys
			PimsAltTag altTag;
			altTag = pModel.Tags.AltMatTags(this.Name);
			if (altTag != null)
			{
				// The alternate material's equation is used unless both materials are crude; only
				// when both are crude does this material build its own.
				if ((altTag.Material.IsCrude == false) || (isCrude == false))
					return (altTag.Material.GetBalanceEqn(pModel, nPer));
			}
			if (NeedGeneration == true)
			{
				BalEqns = new List<XLPEquation>(pModel.MainModel.Tags.PeriodTagList.Count);
				XLPEquation tinEquation;
				foreach (PimsPeriod period in pModel.MainModel.Tags.PeriodTagList)
				{
					string balName;
					balName = pModel.nameConcat(this.Name, period.PeriodName);
					// In a global model an equation is added only when IBuy is at least 0, so the
					// default IBuy of -99 adds nothing for that period, and its type is set to
					// E_EQ. Other models name the equation with the model name and take their type
					// from MaterialBalanceType.
					if (pModel.IsGlobal)
					{
						if (IBuy >= 0)
						{
							tinEquation = pModel.pXLP.MakeAddReturnEquation(pModel.nameConcat(pModel.KeyTable.LPRowPrefixTable[301], balName));
							BalEqns.Add(tinEquation);
							tinEquation.Type = XLPConstraintType.E_EQ;
						}
					}
					else
					{
						// IVol of 1 selects key 42; 0 or the default -99 selects key 45.
						if (this.IVol > 0)
							tinEquation = pModel.pXLP.MakeAddReturnEquation(pModel.nameConcat(pModel.Keys[42], balName, pModel.Name));
						else
							tinEquation = pModel.pXLP.MakeAddReturnEquation(pModel.nameConcat(pModel.Keys[45], balName, pModel.Name));
						BalEqns.Add(tinEquation);
						tinEquation.Type = MaterialBalanceType;
					}
				}
			}
			if (nPer < pModel.MainModel.Tags.PeriodTagList.Count)
				return (BalEqns[nPer]);
			return (BalEqns[0]);
		}

		/// <summary>
		/// Replaces any cached BalEqns without checking NeedGeneration. Periods come from
		/// Model.Tags instead of MainModel.Tags, and each name ends with depotName.
		/// </summary>
		public void BuildDepotBalanceEqns (PimsModel Model, string depotName)
		{
			BalEqns = new System.Collections.Generic.List <XLPEquation>(Model.Tags.PeriodTagList.Count);
			XLPEquation balanceEquation;
			foreach (PimsPeriod period in Model.Tags.PeriodTagList)
			{
				if (this.IVol > 0)
					balanceEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.Keys[42], this.Name, period.PeriodName, depotName));
				else
					balanceEquation = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.Keys[45], this.Name, period.PeriodName, depotName));
				BalEqns.Add(balanceEquation);
				balanceEquation.Type = MaterialBalanceType;
			}
		}

		/// <summary>
		/// On a volume basis IVol is 1 unless the row's WGT value differs from 1.0E30, and then it
		/// is 0. Otherwise IVol is 0 unless VOL differs from 1.0E30, and then it is 1. The local
		/// iVol hides the field; the property setter writes the result.
		/// </summary>
		public void SetIVol (PimsModel pModel, PimsTableRow pRow)
		{
			int iVol;
			if (pModel.Settings.VolumeBasis == true)
			{
				iVol = 1;
				if (pRow["WGT"] != 1.0E30)
					iVol = 0;
			}
			else
			{
				iVol = 0;
				if (pRow["VOL"] != 1.0E30)
					iVol = 1;
			}
			this.IVol = iVol;
		}
	}
}
