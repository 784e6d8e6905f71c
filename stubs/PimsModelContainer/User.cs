// Stand-in for the model container's user kind (PimsModelContainer assembly): who works with the
// model. PimsModel.User holds it; loading reads it (PimsModel.Load.cs: Auditor skips the PERIOD
// checks, Operator and Auditor get warnings for bad CASE cells; PimsTable.ApplyPeriodSpecifier:
// XPIMS keeps tables whose period tag is unknown). A new model has the first value, XPIMS.
namespace BelneLia.Psc.PimsModelContainer
{
    public enum User
    {
        XPIMS = 0,
        Operator = 1,
        Auditor = 2
    }
}
