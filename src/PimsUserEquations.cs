/*
 * Holds one user-defined equation: its row, parent group, index, flags for new, periodic and
 * suppressed, type, description, full text, right-hand side and variable names. The row also
 * becomes the base Name at construction.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsUserEquations: PimsGlobalObject
	{
		private string eqnRow;
		private string eqnParentGroup;
		private int eqnIndex;
		private bool eqnIsNew;
		private bool eqnIsPeriodic;
		private bool eqnIsSuppressed;
		private string eqnType;
		/// <summary>
		/// Kept apart from the base Description; EquationDescription reads this field, not
		/// Description.
		/// </summary>
		private string eqnRowDescr;
		private string eqnFull;
		private double eqnRHS;

		private string[] eqnVariables;

		#region INITIALIZATION

		/// <summary>
		/// Copies only the first nVars entries of strVar, which must hold at least that many or the
		/// loop throws IndexOutOfRangeException; nVars of zero or less leaves StrVariables null.
		/// </summary>
		public PimsUserEquations(string row, string parentGroup, int index, bool IsNew,
						bool IsPeriodic, bool IsSuppressed, string type, 
						string rowDescrp, string equation, double RHS, int nVars, string[] strVar):base(row)
		{
			this.eqnRow = row;
			this.eqnParentGroup = parentGroup;
			this.eqnIndex = index;
			this.eqnIsNew = IsNew;
			this.eqnIsPeriodic = IsPeriodic;
			this.eqnIsSuppressed = IsSuppressed;
			this.eqnType = type;
			this.eqnRowDescr = rowDescrp;
			this.eqnFull = equation;
			this.eqnRHS = RHS;

			if(nVars > 0)
			{
				this.eqnVariables = new string[nVars];
				for(int i=0; i<nVars; i++)
				{
					this.eqnVariables[i] = strVar[i];
				}
			}

			return;
		
		}

		#endregion

		#region INTERFACE

		public string Equation
		{
			get
			{
				return(this.eqnFull);
			}
			set
			{
				this.eqnFull = value;
			}
		}

		/// <summary>
		/// Changing Row later does not update the base Name, which keeps the construction-time row
		/// for Equals and GetHashCode.
		/// </summary>
		public string Row
		{
			get
			{
				return(this.eqnRow);
			}
			set
			{
				this.eqnRow = value;
			}
		}

		public string ParentGroup
		{
			get
			{
				return(this.eqnParentGroup);
			}
			set
			{
				this.eqnParentGroup = value;
			}
		}

		public int Index
		{
			get
			{
				return(this.eqnIndex);
			}
			set
			{
				this.eqnIndex = value;
			}
		}

		public bool IsNew 
		{
			get
			{
				return(this.eqnIsNew);
			}
			set
			{
				this.eqnIsNew = value;
			}
		}

		public bool IsPeriodic
		{
			get
			{
				return(this.eqnIsPeriodic);
			}
			set
			{
				this.eqnIsPeriodic = value;
			}
		}

		public bool IsSuppressed
		{
			get
			{
				return(this.eqnIsSuppressed);
			}
			set
			{
				this.eqnIsSuppressed = value;
			}
		}

		public double RHS 
		{
			get
			{
				return(this.eqnRHS);
			}
			set
			{
				this.eqnRHS = value;
			}
		}
		
		public string EquationDescription 
		{
			get 
			{
				return(this.eqnRowDescr);
			}
			set 
			{
				this.eqnRowDescr = value;
			}
		}

		public string Type
		{
			get
			{
				return(this.eqnType);
			}
			set
			{
				this.eqnType = value;
			}
		}

		/// <summary>
		/// The setter stores the caller's array itself, unlike the constructor, which copies into a
		/// new one.
		/// </summary>
		public string[] StrVariables
		{
			get
			{
				return(this.eqnVariables);
			}
			set
			{
				this.eqnVariables = value;
			}
		}
		#endregion
		
	}
}
