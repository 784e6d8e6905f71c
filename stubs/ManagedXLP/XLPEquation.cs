// Stand-in for the matrix row (equation) object of the maker's ManagedXLP matrix library.
// It holds the row name, the row type code and the right-hand side.
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// A matrix row. Created only by <see cref="XLPManager"/>; one object per name.
    /// Type codes: 2 equality (the default), 3 less-or-equal, 4 greater-or-equal, 5 free.
    /// The code is stored as given.
    /// </summary>
    public class XLPEquation
    {
        /// <summary>Row type codes named by the callers.</summary>
        public enum EqnType
        {
            /// <summary>Equality row.</summary>
            E = 2
        }

        #region Fields

        private readonly string m_Name;
        private readonly int m_Index;

        #endregion

        #region Constructors

        internal XLPEquation(string name, int index)
        {
            m_Name = name;
            m_Index = index;
            Type = (int)EqnType.E;
        }

        #endregion

        #region Properties

        /// <summary>Row name (ordinal, case-sensitive).</summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>Right-hand side; 0 for a new row.</summary>
        public double RHS { get; set; }

        /// <summary>Row type code; 2 (equality) for a new row.</summary>
        public int Type { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Position of the row in its manager, in creation order starting at 0.
        /// </summary>
        public int EqnIndexGet()
        {
            return m_Index;
        }

        #endregion
    }
}
