/*
 * Holds a crude cut's type and pool number, starting at -1 and 1; unlike its neighbours it is not
 * marked Serializable, so the inherited binary-formatter Clone cannot serialize it.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public class PimsCrudeCut : PimsGlobalObject
	{
		private int cutType; //can be less than 0 for ""
		private int poolNumber;

		public PimsCrudeCut(string name)
			: base(name)
		{
			this.cutType = -1;
			this.poolNumber = 1;
		}

		#region INTERFACE

		public int CutType
		{
			get
			{
				return (this.cutType);
			}
			set
			{
				this.cutType = value;
			}
		}
	
		public int PoolNumber
		{
			get
			{
				return (this.poolNumber);
			}
			set
			{
				this.poolNumber = value;
			}
		}
		
		#endregion
	}
}
