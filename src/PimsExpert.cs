/*
 * Stores one expert rule: an if-condition given by table, row, column and value, a set-action
 * given by the same four parts, a relation, a period and an original rule number. The rule number
 * string doubles as the object's Name and its ToString text. CompareTo orders rules by set table
 * and then numerically by rule number, so sorting groups rules per set table; Clone copies every
 * field into a new rule.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsExpert:PimsGlobalObject, IComparable
	{
		
		private string ruleNumber;
		private string ifTable;
		private string ifRow;
		private string ifColumn;
		private double ifValue;
		private string setTable;
		private string setRow;
		private string setColumn;
		private double setValue;

		private string relation;
		
		private string period;
		private string origRuleNumber;

		#region Initialization

		/// <summary>
		/// Returns the stored rule number, not the base Name, though the constructor sets both to
		/// the same string.
		/// </summary>
		public override string ToString()
		{
			return ruleNumber; 
		}
		/// <summary>
		/// Primary column is the SetTable.
		/// Secondary is the rule number itself.
		/// This means that rules are grouped together based on the table sets, 
		/// and sorted by number within that table set.
		/// </summary>
		/// <param name="pEx"></param>
		/// <returns></returns>
		int IComparable.CompareTo(object pEx)
		{
			//return the set table comparison if it is a difference,
			//otherwise just the rule number comparison
			int result = String.Compare(this.SetTable, ((PimsExpert)pEx).SetTable);
			// Only on equal set tables does the rule number decide, e.g. rules 12 and 5 in one
			// table give Math.Sign(7) = 1, so 5 sorts first; String.Compare puts a null SetTable
			// before any non-null one.
			if (result == 0)
			{
				// Both rule numbers are parsed through RuleNumber, so a non-numeric rule string
				// throws FormatException here; an argument that is not a PimsExpert has already
				// thrown InvalidCastException in the cast above.
				result = Math.Sign(this.RuleNumber - ((PimsExpert)pEx).RuleNumber);
			}
			return result;
		}
		public PimsExpert(string ruleNumber):base(ruleNumber)
		{
			this.ruleNumber = ruleNumber;

		}

		/// <summary>
		/// Returns PimsExpert and so hides the ICloneable Clone inherited from PimsGlobalObject;
		/// the copy takes the rule number as its name, so a Name changed after construction is not
		/// carried over.
		/// </summary>
		public PimsExpert Clone()
		{
			PimsExpert pExpert = new PimsExpert(this.ruleNumber);
			pExpert.IfValue = this.IfValue;
			pExpert.SetValue = this.SetValue;
			if (this.Description != null)
			{
				pExpert.Description = String.Copy(this.Description);
			}
			if (this.IfColumn != null)
			{
				pExpert.IfColumn = String.Copy(this.IfColumn);
			}
			if (this.IfRow != null)
			{
				pExpert.IfRow = String.Copy(this.IfRow);
			}
			if (this.IfTable != null)
			{
				pExpert.IfTable = String.Copy(this.IfTable);
			}
			if (this.PlantTag != null)
			{
				pExpert.PlantTag = String.Copy(this.PlantTag);
			}
			if (this.Relation != null)
			{
				pExpert.Relation = String.Copy(this.Relation);
			}
			if (this.SetColumn != null)
			{
				pExpert.SetColumn = String.Copy(this.SetColumn);
			}
			if (this.SetRow != null)
			{
				pExpert.SetRow = String.Copy(this.SetRow);
			}
			if (this.SetTable != null)
			{
				pExpert.SetTable = String.Copy(this.SetTable);
			}
			if (this.Period != null)
			{
				pExpert.Period = String.Copy(this.Period);
			}
			if (this.origRuleNumber != null)
			{
				pExpert.OrigRuleNumber = String.Copy(this.OrigRuleNumber);
			}
			if (this.TableReferenceList != null)
			{
				foreach (string strTable in this.TableReferenceList)
				{
					pExpert.TableReferenceList.Add(String.Copy(strTable));
				}
			}
			return (pExpert);
		}
		#endregion

		#region INTERFACE

		/// <summary>
		/// Parses the stored string on each read with Convert.ToInt32, which returns 0 for null and
		/// throws FormatException for text that is not an integer.
		/// </summary>
		public int RuleNumber
		{
			get
			{
				return (Convert.ToInt32(this.ruleNumber));
			}
		}
		
		public string IfTable
		{
			get
			{
				return (this.ifTable);
			}
			set
			{
				this.ifTable = value;
			}
		}
		
		public string IfRow
		{
			get
			{
				return (this.ifRow);
			}
			set
			{
				this.ifRow = value;
			}
		}
		
		public string IfColumn
		{
			get
			{
				return (this.ifColumn);
			}
			set
			{
				this.ifColumn = value;
			}
		}
		
		public double IfValue
		{
			get
			{
				return (this.ifValue);
			}
			set
			{
				this.ifValue = value;
			}
		}
		
		public string SetTable
		{
			get
			{
				return (this.setTable);
			}
			set
			{
				this.setTable = value;
			}
		}
		
		public string SetRow
		{
			get
			{
				return (this.setRow);
			}
			set
			{
				this.setRow = value;
			}
		}
		
		public string SetColumn
		{
			get
			{
				return (this.setColumn);
			}
			set
			{
				this.setColumn = value;
			}
		}
		
		public double SetValue
		{
			get
			{
				return (this.setValue);
			}
			set
			{
				this.setValue = value;
			}
		}
		
		public string Relation
		{
			get
			{
				return (this.relation);
			}
			set
			{
				this.relation = value;
			}
		}
		
		public string Period
		{
			get
			{
				return (this.period);
			}
			set
			{
				this.period = value;
			}
		}

        public string OrigRuleNumber
        {
            get
            {
                return (this.origRuleNumber);
            }
            set
            {
                this.origRuleNumber = value;
            }
        }
        #endregion

	}
}
