namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Mode codes compared with Settings.PimsMode, the integer form of PimsModelType. They are
    /// integer constants because some switches on Settings.PimsMode use them without a cast.
    /// </summary>
    public static class PimsModeType
    {
        /// <summary>Single model, no period or plant suffix (PIMS).</summary>
        public const int Single = (int)PimsModelType.PIMS;

        /// <summary>Periodic model, the suffix is a period (PPIMS).</summary>
        public const int Temporal = (int)PimsModelType.PPIMS;
        public const int PERIODIC = (int)PimsModelType.PPIMS;

        /// <summary>Multi-plant model, the suffix is a plant (MPIMS).</summary>
        public const int Plant = (int)PimsModelType.MPIMS;
        public const int VERTIP = (int)PimsModelType.MPIMS;

        /// <summary>Global model, a period and then a plant suffix (XPIMS).</summary>
        public const int Global = (int)PimsModelType.XPIMS;
        public const int GLOBAL = (int)PimsModelType.XPIMS;
    }
}
