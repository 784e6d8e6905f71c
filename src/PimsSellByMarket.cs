/*
 * Holds one market's sell entry for a material, stored in PimsMaterial.ISellByMarket.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[System.Serializable()]
	public class PimsSellByMarket
	{
		public string MarketName = null;
		public int ISell;
		public double[] dVprice = null;
		public double dGroup = 0;

		public PimsSellByMarket (string marketName)
		{
			this.MarketName = marketName;
		}
	}
}
