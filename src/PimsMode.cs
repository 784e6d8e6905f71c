using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    [Serializable]
    public class PimsMode : PimsGlobalObject
    {
        /// <summary>
        /// A mode carries only its tag name from the base object.
        /// </summary>
        public PimsMode(String name)
            : base(name)
        {
        }
    }
}
