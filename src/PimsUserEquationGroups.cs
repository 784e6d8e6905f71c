/*
 * Stores a user equation group's name, description and suppression flag.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable()]
	public class PimsUserEquationGroups: PimsGlobalObject
	{		
		private string groupName;
		private string groupDescrp;
		private bool groupIsSuppressed;

		#region INITIALIZATION

		public PimsUserEquationGroups(string Name, string Descrp, bool IsSuppressed):base(Name)
		{
			this.groupName = Name;
			this.groupDescrp = Descrp;
			this.groupIsSuppressed = IsSuppressed;
			return;

		}

		#endregion
		#region INTERFACE

		/// <summary>
		/// Hides the base Name and Description with separate fields, so setting them here does not
		/// change the base values that Equals and GetHashCode use, and a PimsGlobalObject reference
		/// still reads the base ones.
		/// </summary>
		public string Name 
		{
			get 
			{
				return (this.groupName);
			}
			set 
			{
				this.groupName = value;
			}

		}
		
		public string Description
		{
			get
			{
				return (this.groupDescrp);
			}
			set
			{
				this.groupDescrp = value;
			}
		}

		public bool IsSuppressed 
		{
			get
			{
				return (this.groupIsSuppressed);
			}
			set 
			{
				this.groupIsSuppressed = value;
			}
		}

		#endregion
	}
}
