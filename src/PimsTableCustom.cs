/*
 * Generic table type with no tag parsing of its own. Only the named constructor calls
 * DefaultTableConstruct, and ReplicateTable sets m_Clone to this type before the base method
 * copies.
 */
namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsTableCustom : PimsTable
    {
        #region constructors
        public PimsTableCustom(PimsModel Model, string PimsTableName) : base (Model, PimsTableName) { DefaultTableConstruct(); }
        public PimsTableCustom() : base () { }
        #endregion
        #region public methods
        public override PimsTable ReplicateTable(string replicaName)
        {
            m_Clone = new PimsTableCustom();
            return base.ReplicateTable(replicaName);
        }
        #endregion
    }
}
