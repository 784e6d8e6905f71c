// Stand-in for the library's solver-mode codes (ManagedLIB assembly): the values of
// Settings.PimsMode that PimsTableNONLIN.cs switches on, (int)PimsModelType like PimsSettings.Mode:
// a NONLIN row name carries a period in the periodic mode and a period and a plant in the
// periodic global mode.
namespace ManagedLIB
{
    public enum Solvers
    {
        PIMS_MODE_PMGA = 1,
        PIMS_MODE_ETHENEONLY = 3
    }
}
