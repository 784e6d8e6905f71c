// Stand-in for the case collection of the maker's ManagedXLP matrix library (case stacking): the
// base matrix of a run and its linear copy, released together when the model is cleaned up.
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// The matrices kept for one case of a run.
    /// </summary>
    public class XLPCaseCollection
    {
        #region Fields

        private XLPManager m_BaseXLP;
        private XLPManager m_LinearXLP;

        #endregion

        #region Constructors

        /// <summary>Holds the base matrix and its linear copy (either may be null).</summary>
        public XLPCaseCollection(XLPManager baseXlp, XLPManager linearXlp)
        {
            m_BaseXLP = baseXlp;
            m_LinearXLP = linearXlp;
        }

        #endregion

        #region Properties

        /// <summary>The base matrix, null after <see cref="DestroyCollection"/>.</summary>
        public XLPManager BaseXLP
        {
            get { return m_BaseXLP; }
        }

        /// <summary>The linear copy, null after <see cref="DestroyCollection"/>.</summary>
        public XLPManager LinearXLP
        {
            get { return m_LinearXLP; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Drops both matrices; the caller destroys them first (PimsModel.CleanUp), which this
        /// does for any still alive.
        /// </summary>
        public void DestroyCollection()
        {
            if (m_BaseXLP != null && m_BaseXLP.Ptr != System.IntPtr.Zero)
            {
                m_BaseXLP.DestroyXLP();
            }
            if (m_LinearXLP != null && m_LinearXLP.Ptr != System.IntPtr.Zero)
            {
                m_LinearXLP.DestroyXLP();
            }
            m_BaseXLP = null;
            m_LinearXLP = null;
        }

        #endregion
    }
}
