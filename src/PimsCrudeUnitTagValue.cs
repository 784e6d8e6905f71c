/*
 * Stores a named value for a crude unit tag; the value starts at 1E+30 until set, and both name
 * and value can be changed later.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[System.Serializable]
	public class PimsCrudeUnitTagValue
	{
		private string tagName;
		private double tagValue;

		public PimsCrudeUnitTagValue(string name)
		{
			this.tagName = name;
			this.tagValue = 1E+30;

		}

		#region INTERFACE

		public double TagValue
		{
			get
			{
				return (this.tagValue);
			}
			set
			{
				this.tagValue = value;
			}
		}
	
		public string TagName
		{
			get
			{
				return (this.tagName);
			}
			set
			{
				this.tagName = value;
			}
		}
		#endregion
	}
}
