// Stand-in for the case collection of the maker's ManagedXLP matrix library (case stacking): the
// base matrix of a run and its linear copy, released together when the model is cleaned up.
// Nothing in this build fills PimsModel.caseCollections, so no collection holds a matrix.
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// The matrices kept for one case of a run.
    /// </summary>
    public class XLPCaseCollection
    {
        #region Properties

        /// <summary>The base matrix, null after <see cref="DestroyCollection"/>.</summary>
        public XLPManager BaseXLP { get; private set; }

        /// <summary>The linear copy, null after <see cref="DestroyCollection"/>.</summary>
        public XLPManager LinearXLP { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Drops both matrices; the caller destroys them first (PimsModel.CleanUp).
        /// </summary>
        public void DestroyCollection()
        {
            BaseXLP = null;
            LinearXLP = null;
        }

        #endregion
    }
}
