// Stand-in for the matrix coefficient (nonzero) object of the maker's ManagedXLP matrix library.
// One object per (row, column) pair: the linear coefficient plus the bilinear and trilinear
// terms whose first column is this column.
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// The entry of one column in one row. Created only by <see cref="XLPManager"/>.
    /// </summary>
    public class XLPNonZero
    {
        #region Fields

        private readonly XLPEquation m_Equation;
        private readonly XLPVariable m_Variable;
        private readonly List<XLPNonlinearity> m_Terms = new List<XLPNonlinearity>();

        #endregion

        #region Constructors

        internal XLPNonZero(XLPEquation equation, XLPVariable variable)
        {
            m_Equation = equation;
            m_Variable = variable;
        }

        #endregion

        #region Properties

        /// <summary>The row.</summary>
        public XLPEquation Equation
        {
            get { return m_Equation; }
        }

        /// <summary>The column.</summary>
        public XLPVariable Variable
        {
            get { return m_Variable; }
        }

        /// <summary>Linear coefficient (0 when only nonlinear terms were written).</summary>
        public double Value { get; internal set; }

        /// <summary>True once a linear coefficient (possibly 0) was written for the pair.</summary>
        public bool IsLinear { get; internal set; }

        /// <summary>Bilinear and trilinear terms in this row whose first column is this column.</summary>
        public IReadOnlyList<XLPNonlinearity> Terms
        {
            get { return m_Terms; }
        }

        #endregion

        internal void AddTerm(XLPNonlinearity term)
        {
            m_Terms.Add(term);
        }
    }
}
