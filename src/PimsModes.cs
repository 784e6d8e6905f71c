namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Mode codes compared with Settings.PimsMode, the integer form of PimsModelType: the RTP mode
    /// reads a period suffix (PPIMS), the SPOP mode a plant suffix (MPIMS) and the RTPSPOP mode
    /// both (XPIMS).
    /// </summary>
    public enum PimsModes
    {
        RTPMode = PimsModelType.PPIMS,
        SPOPMode = PimsModelType.MPIMS,
        RTPSPOPMode = PimsModelType.XPIMS,
    }
}
