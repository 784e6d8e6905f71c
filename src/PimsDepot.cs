/*
 * Serializable depot tag type that adds nothing beyond the base name constructor.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	[Serializable]
    public class PimsDepot : PimsGlobalObject
	{
		public PimsDepot(string name) : base(name)
		{
        }
	}
}
