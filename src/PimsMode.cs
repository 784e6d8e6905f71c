using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    [Serializable]
    public class PimsMode : PimsGlobalObject
    {
        /// <summary>
        /// Mode codes compared with Settings.PimsMode, the integer form of PimsModelType:
        /// Operations reads a period suffix, Planning and Scheduler a plant suffix.
        /// </summary>
        public const int Operations = (int)PimsModelType.PPIMS;
        public const int Planning = (int)PimsModelType.MPIMS;
        public const int Scheduler = (int)PimsModelType.XPIMS;

        /// <summary>
        /// Mode code of a periodic model, compared with Settings.PimsMode (the integer form of
        /// PimsModelType, where PPIMS = 1).
        /// </summary>
        public const int Periodic = (int)PimsModelType.PPIMS;

        /// <summary>
        /// A mode carries only its tag name from the base object.
        /// </summary>
        public PimsMode(String name)
            : base(name)
        {
        }
    }
}
