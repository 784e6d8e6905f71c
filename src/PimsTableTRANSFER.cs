using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Class for the transfer table; it uses the standard table handling.
    /// </summary>
    public class PimsTableTRANSFER : PimsTableStandard
    {
        /// <summary>
        /// Public constructor
        /// </summary>
        public PimsTableTRANSFER(PimsModel Model, Array Data)
            : base(Model, "TRANSFER", Data)
        {
        }

        /// <summary>
        /// Protected constructor, used in tables replication
        /// </summary>
        protected PimsTableTRANSFER()
            : base()
        {
        }

        /// <summary>
        /// Table replication
        /// </summary>
        /// <param name="replicaName">table name</param>
        /// <returns>replicated TRANSFER table</returns>
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableTRANSFER();
            return base.ReplicateTable(replicaName);
        }
    }
}
