// Stand-in for the library's model-mode codes (ManagedLIB assembly): the values of
// Settings.PimsMode that PimsTableMIP.cs switches on. Settings.PimsMode is (int)PimsModelType
// (PIMS 0, PPIMS 1, MPIMS 2, XPIMS 3); a MIP row name carries a period in the periodic mode
// (Decentralized) and a period and a plant in the periodic global mode (Central_Decentral).
namespace Belnelia.SupplyChain.PIMS.ManagedLIB
{
    public static class PimsSettings
    {
        public enum Mode
        {
            Centralized = 0,
            Decentralized = 1,
            User = 2,
            Central_Decentral = 3
        }
    }
}
