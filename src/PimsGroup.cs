/*
 * Models a named group of global objects, with its own specification list and a per-period cache
 * of balance equations. The constructor creates empty member and spec lists. GetBalanceEqn fills
 * the GrpBalEqns cache once, with one equation per period of the main model, and then serves later
 * calls from it. Clear drops the cache so that the next GetBalanceEqn call builds the equations
 * again. Both GetBalanceEqn overloads read and fill the same cache, so after Clear the overload
 * that runs first decides which names the equations get.
 */
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[System.Serializable()]
	public class PimsGroup : PimsGlobalObject
	{
		private int nGroup;
		private GroupType grpType;
		private GroupUsage grpUsage;

		private List<PimsGlobalObject> memberList;
		private List<PimsSpec> specList;
		private List<XLPEquation> GrpBalEqns;

		public PimsGroup (string name) : base(name)
		{
			GrpBalEqns = null;
			// A new group has number -99 until GroupNumber is set.
			nGroup = -99;
			grpType = GroupType.Unknown;
			grpUsage = GroupUsage.Unknown;
			memberList = new List <PimsGlobalObject>();
			specList = new List <PimsSpec>();
		}

		/// <summary>
		/// Members and specs are cloned one by one, and strings are copied, but GrpBalEqns is left
		/// null, so the clone builds its own equations when first asked.
		/// </summary>
		public PimsGroup Clone ()
		{
			PimsGroup group = new PimsGroup(this.Name);
			group.GrpType = GrpType;
			group.GrpUsage = GrpUsage;
			group.GroupNumber = GroupNumber;
			if (Description != null)
				group.Description = string.Copy(Description);
			if (PlantTag != null)
				group.PlantTag = string.Copy(PlantTag);
			if (MemberList != null) {
				foreach (PimsGlobalObject pgo in MemberList) {
					group.MemberList.Add((PimsGlobalObject) pgo.Clone());
				}
			}
			if (SpecList != null) {
				foreach (PimsSpec spec in SpecList) {
					group.SpecList.Add(spec.Clone());
				}
			}
			if (TableReferenceList != null) {
				foreach (string str in TableReferenceList) {
					group.TableReferenceList.Add(string.Copy(str));
				}
			}
			return (group);
		}

		/// <summary>
		/// Setting the cache back to null makes NeedGeneration true again.
		/// </summary>
		public void Clear ()
		{
			if (GrpBalEqns != null) {
				GrpBalEqns.Clear();
				GrpBalEqns = null;
			}
		}

		public int GroupNumber
		{
			get { return nGroup; }
			set { nGroup = value; }
		}

		/// <summary>
		/// Returns true as soon as any one of the four tables exists and gives a non-null row under
		/// this group's name, checked in the order listed.
		/// </summary>
		public bool IsBalanced (PimsModel Model)
		{
			List<string> tableNames = new List<string>();
			tableNames.Add("BUY");
			tableNames.Add("SELL");
			tableNames.Add("UTILBUY");
			tableNames.Add("UTILSEL");
			foreach (string tableName in tableNames)
			{
				PimsTable table;
				table = Model.GetTable(tableName);
				if (table != null)
				{
					PimsTableRow row;
					row = table.Rows[this.Name];
					if (row != null)
						return (true);
				}
			}
			return (false);
		}

		public List<PimsGlobalObject> MemberList
		{
			get { return memberList; }
		}

		public List <PimsSpec> SpecList
		{
			get { return specList; }
		}

		public GroupType GrpType
		{
			get { return grpType; }
			set { grpType = value; }
		}

		public GroupUsage GrpUsage
		{
			get { return grpUsage; }
			set { grpUsage = value; }
		}

		/// <summary>
		/// Works like find-or-add: if a spec with the same Quality and NorX exists, it is returned,
		/// so no duplicate pair is ever added.
		/// </summary>
		public PimsSpec AddSpec (string spec, string nOrx)
		{
			PimsSpec s;
			foreach (PimsSpec grpSpec in specList)
			{
				if (grpSpec.Quality == spec)
				{
					if (grpSpec.NorX == nOrx)
						return (grpSpec);
				}
			}
			s = new PimsSpec(spec, nOrx);
			specList.Add(s);
			return (s);
		}

		public bool NeedGeneration
		{
			get
			{
				if (GrpBalEqns == null)
					return (true);
				return (false);
			}
		}


		/// <summary>
		/// Returns the cached equation for period nPer; if nPer is not below the period count, it
		/// falls back to the first period's equation.
		/// </summary>
		public XLPEquation GetBalanceEqn (PimsModel Model, int nPer)
		{
			XLPEquation balEqn;
			if (NeedGeneration == true)
			{
				GrpBalEqns = new List <XLPEquation>(Model.MainModel.Tags.PeriodTagList.Count);
				string mname = Model.Name;
				// An unnamed global model takes the plant tag as the name part, or "." when no
				// plant tag is set. For example, group "ABC" with no plant tag in period P1 gets
				// nameConcat(prefix, "ABC", ".", "P1").
				if ((mname == "") && Model.IsGlobal)
				{
					if (this.plantTag != null)
						mname = this.plantTag;
					else
						mname = ".";
				}
				foreach (PimsPeriod pPeriod in Model.MainModel.Tags.PeriodTagList)
				{
					// The usage chooses the prefix: Buy and UtilBuy take index 201, GSupply and
					// Supply take 203, and every other usage takes 202.
					if (this.GrpUsage == GroupUsage.Buy || this.GrpUsage == GroupUsage.UtilBuy)
						balEqn = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[201], this.Name, mname, pPeriod.PeriodName));
					else if (this.GrpUsage == GroupUsage.GSupply)
						balEqn = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[203], this.Name, mname, pPeriod.PeriodName));
					else if (this.GrpUsage == GroupUsage.Supply)
					{
						// A Supply group whose name is longer than three characters leaves the
						// model name out, so "SUPP" gets prefix, name, period, while "SUP" also
						// includes mname.
						if (this.Name.Length > 3) //supply column: tags are SUPP????, ????, ???,????
							balEqn = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[203], this.Name, pPeriod.PeriodName));
						else
							balEqn = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[203], this.Name, mname, pPeriod.PeriodName));
					}
					else
						balEqn = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[202], this.Name, mname, pPeriod.PeriodName));
					GrpBalEqns.Add(balEqn);
				}
			}
			if (nPer < Model.MainModel.Tags.PeriodTagList.Count)
				return (GrpBalEqns[nPer]);
			return (GrpBalEqns[0]);
		}


		/// <summary>
		/// Returns null unless the group has members and Supply usage. pDepot is not read. The
		/// names never include the model name.
		/// </summary>
		public XLPEquation GetBalanceEqn (PimsModel Model, PimsDepot pDepot, int nPer)
		{
			XLPEquation balEqn;
			if (MemberList.Count == 0)
				return (null);
			if (this.GrpUsage != GroupUsage.Supply)
				return (null);
			if (NeedGeneration == true)
			{
				GrpBalEqns = new List <XLPEquation>(Model.MainModel.Tags.PeriodTagList.Count);
				foreach (PimsPeriod pPeriod in Model.MainModel.Tags.PeriodTagList)
				{
					balEqn = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.KeyTable.LPColumnPrefixTable[203], this.Name, pPeriod.PeriodName));
					GrpBalEqns.Add(balEqn);
				}
			}
			if (nPer < Model.MainModel.Tags.PeriodTagList.Count)
				return (GrpBalEqns[nPer]);
			return (GrpBalEqns[0]);
		}
	}
}
