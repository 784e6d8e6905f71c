using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// PimsPlant class stores the tag name for the plant. 
    /// </summary>
	public class PimsPlant : PimsGlobalObject
    {
        /// <summary>
        /// A plant carries only its tag name from the base object.
        /// </summary>
        public PimsPlant(String name)
            : base(name)
        {

        }
    }
}
