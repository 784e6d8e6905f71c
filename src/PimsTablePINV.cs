using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Class for the PINV inventory table; it uses the standard table handling.
    /// </summary>
    public class PimsTablePINV : PimsTableStandard
    {
        /// <summary>
        /// Public constructor
        /// </summary>
        public PimsTablePINV(PimsModel Model, Array Data)
            : base(Model, "PINV", Data)
        {
        }

        /// <summary>
        /// Protected constructor, used in tables replication
        /// </summary>
        protected PimsTablePINV()
            : base()
        {
        }

        /// <summary>
        /// Table replication
        /// </summary>
        /// <param name="replicaName">table name</param>
        /// <returns>replicated PINV table</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTablePINV();
            return base.ReplicateTable(replicaName);
        }
    }
}
