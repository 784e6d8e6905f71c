/*
 * Declares the MICROCUT table, which takes all its parsing, validation and generation from
 * PimsTableASSAYS and supplies only its own name and a clone of its own type for replication.
 */
using System;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    internal class PimsTableMICROCUT : PimsTableASSAYS
    {
        public PimsTableMICROCUT(PimsModel Model, System.Array Data)
            : base(Model, "MICROCUT", Data)
        {}

        protected PimsTableMICROCUT() : base() { }


        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableMICROCUT();
            return base.ReplicateTable(replicaName);
        }
    }
}
