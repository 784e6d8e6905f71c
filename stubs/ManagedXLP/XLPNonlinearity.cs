// Stand-in for the nonlinearity object of the maker's ManagedXLP matrix library. It records
// the form, the row, the coefficient and the column and value lists the generation attaches.
// Nothing here evaluates the nonlinearity: no solver is part of this build.
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// A nonlinear term of one row. Created only by <see cref="XLPManager"/>.
    /// </summary>
    public class XLPNonlinearity
    {
        /// <summary>How the term was made.</summary>
        public enum Kind
        {
            /// <summary>coefficient * x1 * x2 (AddBilinearTerm).</summary>
            Bilinear,
            /// <summary>coefficient * x1 * x2 * x3 (AddTrilinearTerm).</summary>
            Trilinear,
            /// <summary>Function of a type code (MakeNonLinearityFast).</summary>
            Function,
            /// <summary>Blend correlation output (MakeNonLinearityFastBML).</summary>
            BML,
            /// <summary>Wrapped blend correlation output (MakeNonLinearityFastWRAP).</summary>
            WRAP,
            /// <summary>Expression (MakeNonLinearityFastNLE).</summary>
            NLE,
            /// <summary>Crude-distillation closed-form output (MakeNonLinearityFastSCD).</summary>
            SCD
        }

        #region Fields

        private readonly Kind m_Form;
        private readonly XLPEquation m_Equation;
        private readonly List<XLPVariable> m_Variables = new List<XLPVariable>();
        private readonly List<double> m_Values = new List<double>();

        #endregion

        #region Constructors

        internal XLPNonlinearity(Kind form, XLPEquation equation, double coefficient)
        {
            m_Form = form;
            m_Equation = equation;
            Coefficient = coefficient;
        }

        #endregion

        #region Properties

        /// <summary>How the term was made.</summary>
        public Kind Form
        {
            get { return m_Form; }
        }

        /// <summary>The row the term belongs to.</summary>
        public XLPEquation Equation
        {
            get { return m_Equation; }
        }

        /// <summary>Coefficient (bilinear/trilinear) or offset/multiplier of the other forms.</summary>
        public double Coefficient { get; internal set; }

        /// <summary>Function type code (Function form).</summary>
        public short FunctionType { get; internal set; }

        /// <summary>Correlation name (BML, WRAP), term name (NLE, SCD); null otherwise.</summary>
        public string Name { get; internal set; }

        /// <summary>Expression text (NLE form).</summary>
        public string Expression { get; internal set; }

        /// <summary>Output index (BML, WRAP, SCD forms).</summary>
        public short OutputIndex { get; internal set; }

        /// <summary>Columns in the order they were attached.</summary>
        public IReadOnlyList<XLPVariable> Variables
        {
            get { return m_Variables; }
        }

        /// <summary>Values in the order they were attached (curves: all X, then all Y).</summary>
        public IReadOnlyList<double> Values
        {
            get { return m_Values; }
        }

        #endregion

        internal void AddVariable(XLPVariable variable)
        {
            m_Variables.Add(variable);
        }

        internal void AddValue(double value)
        {
            m_Values.Add(value);
        }
    }
}
