namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// CRDCUTS cut types (PimsCrudeCut.CutType) as the crude unit generation reads them. Types 0 to 3
    /// must come in order; 2 is the marquee cut that needs a type 3 cut after it, 3 the reduced crude
    /// that needs a vacuum tower, 4 a cut between intermediate cuts (relabelled 34 when the cut
    /// above is type 3), 9 a cut on the DBAL layer. Types 5 and -5 are turned into SWING rows
    /// before generation.
    /// </summary>
    public enum pimsCrudeCutTypes
    {
        LPG = 0,
        SRG = 0,
        NAP = 2,
        NDN = 3,
        FVT = 3,
        RUP = 4,
        SWINGCUT = 9,
        BUP = 34,
        LVT = 34,
    }
}
