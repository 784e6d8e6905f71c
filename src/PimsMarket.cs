/*
 * Serializable market tag type that adds nothing beyond the base name constructor.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable]
    public class PimsMarket : PimsGlobalObject
	{
		public PimsMarket(string name) : base(name)
		{
        }	
	}
}
