/*
 * Describes the VACDISTL table, which reuses all PimsTableCRDDISTL behaviour under its own name
 * except validation.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    using System;

    internal class PimsTableVACDISTL : PimsTableCRDDISTL
    {
        public PimsTableVACDISTL(PimsModel Model, Array Data) : base(Model, "VACDISTL", Data)
        {
        }

        protected PimsTableVACDISTL()
        {
        }

        public override PimsTable ReplicateTable(string replicaName)
        {
            this.m_Clone = new PimsTableVACDISTL();
            return base.ReplicateTable(replicaName);
        }

        /// <summary>
        /// Marks the table as validated and reports success without running any base checks.
        /// </summary>
        public override bool Validate()
        {
            base.isValidated = true;
            return true;
        }
    }
}
