// Stand-in for the XLP key codes (Belnelia.SupplyChain.PIMS.ManagedXLP, ManagedXLP assembly) used
// by PimsUtility.cs: UTlALL is the index of the utility balance row key (UBAL) in the model's key
// table.
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    public enum XLPKeys
    {
        UTlALL = 40,
    }
}
