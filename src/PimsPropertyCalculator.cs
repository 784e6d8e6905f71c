/*
 * Describes one property calculation: a named expression with inversion and suppression flags,
 * comment and description text, a single start and end range, and per-argument start and end
 * ranges with argument names. The constructor copies the first nArgs entries of each argument
 * array into arrays of its own; everything else is plain get and set state.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsPropertyCalculator: PimsGlobalObject
	{
		
		/// <summary>
		/// Set from the same name as the base Name but kept separately; changing PropertyName later
		/// leaves Name, and so Equals and GetHashCode, unchanged.
		/// </summary>
		private string propertyName;				//name of the property
		private string propertyExpression;			//property expression
		private bool propertyInversion;				//if the property should be used for inverse calcs
		private string propertyComment;				//comment for the property calculation
		/// <summary>
		/// Separate from the base Description, which stays at its empty-string default here.
		/// </summary>
		private string propertyDescription;			//short text
		private bool propertySuppressed;			//if suppressed
		private double sRange;						//starting value of range
		private double eRange;						//ending value of range
		private int nArgs;							//number of multidimentional arguments
		private double[] startRanges;				//starting values for ranges of each argument
		private double[] endRanges;					//ending value of each argument
		private string[] strArgs;					//array of argument names


		#region INITIALIZATION

		public PimsPropertyCalculator(string name, string expression, bool inversion, string comment,
						string description, bool suppress, double sRange, double eRange, int nArgs,
						double[] startRange, double[] endRange, string[] strArg):base(name)
		{
			this.propertyName = name;
			this.propertyExpression = expression;
			this.propertyInversion = inversion;
			this.propertyComment = comment;
			this.propertyDescription = description;
			this.propertySuppressed = suppress;
			this.sRange = sRange;
			this.eRange = eRange;
			this.nArgs = nArgs;
			// With nArgs zero or negative the three arrays stay null; otherwise each input array
			// must hold at least nArgs items or the copy throws IndexOutOfRangeException. Extra
			// items are ignored, e.g. nArgs 2 with three-element inputs copies only indices 0 and
			// 1.
			if(nArgs > 0)
			{
				this.startRanges = new double[nArgs];
				this.endRanges = new double[nArgs];
				this.strArgs = new string[nArgs];
				for(int i=0; i<nArgs;i++)
				{
					this.startRanges[i] = startRange[i];
					this.endRanges[i] = endRange[i];
					this.strArgs[i] = strArg[i];
				}
					
			}
		}
		#endregion

		#region INTERFACE
		
		public string PropertyName
		{
			get
			{
				return(this.propertyName);
			}
			set
			{
				this.propertyName = value;
			}
		}

		/// <summary>
		/// Setting this does not resize StartRanges, EndRanges or StrArgs, so the count and the
		/// array lengths can then differ.
		/// </summary>
		public int NArgs
		{
			get
			{
				return(this.nArgs);
			}
			set
			{
				this.nArgs = value;
			}
		}
		public string PropertyExpression
		{
			get
			{
				return(this.propertyExpression);
			}
			set
			{
				this.propertyExpression = value;
			}
		}
		
		public bool PropertyInversion
		{
			get
			{
				return(this.propertyInversion);
			}
			set
			{
				this.propertyInversion = value;
			}
		}
	
		public string PropertyComment
		{
			get
			{
				return(this.propertyComment);
			}
			set
			{
				this.propertyComment = value;
			}
		}
		
		public string PropertyDescription
		{
			get
			{
				return(this.propertyDescription);
			}
			set
			{
				this.propertyDescription = value;
			}
		}
	
		public bool PropertySuppressed
		{
			get
			{
				return(this.propertySuppressed);
			}
			set
			{
				this.propertySuppressed = value;
			}
		}

		public double StartRange
		{
			get
			{
				return(this.sRange);
			}
			set
			{
				this.sRange = value;
			}
		}

		public double EndRange
		{
			get
			{
				return(this.eRange);
			}
			set
			{
				this.eRange = value;
			}
		}

		public double[] StartRanges
		{
			get
			{
				return(this.startRanges);
			}
			set
			{
				this.startRanges = value;
			}
		}
		public double[] EndRanges
		{
			get
			{
				return(this.endRanges);
			}
			set
			{
				this.endRanges = value;
			}
		}
		public string[] StrArgs
		{
			get
			{
				return(this.strArgs);
			}
			set
			{
				this.strArgs = value;
			}
		}
		#endregion
		
	}
}
