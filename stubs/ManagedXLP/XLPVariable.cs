// Stand-in for the matrix column (variable) object of the maker's ManagedXLP matrix library.
// It holds what the model generation writes: name, bounds, start value and the column codes.
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// A matrix column. Created only by <see cref="XLPManager"/>; one object per name.
    /// </summary>
    public class XLPVariable
    {
        #region Fields

        private readonly string m_Name;
        private readonly int m_Index;

        #endregion

        #region Constructors

        internal XLPVariable(string name, int index)
        {
            m_Name = name;
            m_Index = index;
            LowerBnd = 0;
            UpperBnd = 1e20;
        }

        #endregion

        #region Properties

        /// <summary>Column name (ordinal, case-sensitive).</summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>Lower bound; 0 for a new column, -1e20 means no bound.</summary>
        public double LowerBnd { get; set; }

        /// <summary>Upper bound; 1e20 (no bound) for a new column.</summary>
        public double UpperBnd { get; set; }

        /// <summary>Temporary lower bound used while a bilinear column must stay away from zero.</summary>
        public double LowerTempBnd { get; set; }

        /// <summary>Start value.</summary>
        public double Value { get; set; }

        /// <summary>Column specification code (1 free, 2 recursion, 203 SCD input; 0 when not set).</summary>
        public int Spec { get; set; }

        /// <summary>Column type code (continuous when 0; integer and binary codes come from the caller).</summary>
        public int VarType { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Position of the column in its manager, in creation order starting at 0.
        /// </summary>
        public int VarIndexGet()
        {
            return m_Index;
        }

        #endregion
    }
}
