using System.Collections;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// The caller gets an untyped list and must cast each element.
    /// </summary>
    public interface IGlobal
    {
        /// <summary>
        /// Get the local models.
        /// </summary>
        ArrayList GetLocalModels();
    }
}
