// A case edit as recorded by the XLPCaseManager stand-in (case stacking); not used outside it.
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// One change a case makes to the base matrix, recorded by <see cref="XLPCaseManager"/>.
    /// </summary>
    internal class XLPCaseEdit
    {
        /// <summary>What the edit changes.</summary>
        public enum Kind
        {
            /// <summary>A column bound: <see cref="Code"/> -1 lower, +1 upper, 0 both (fix).</summary>
            VarBound,
            /// <summary>The linear coefficient of (<see cref="Equation"/>, <see cref="Variable"/>).</summary>
            MatrixCoeff,
            /// <summary>The row type: <see cref="Code"/> is the new XLPEquation.Type.</summary>
            EqnType,
            /// <summary>The coefficient of <see cref="Nonlinearity"/>.</summary>
            NonLinearityCoeff
        }

        internal XLPCaseEdit(Kind form, XLPEquation equation, XLPVariable variable, XLPNonlinearity nonlinearity, short code, double value)
        {
            Form = form;
            Equation = equation;
            Variable = variable;
            Nonlinearity = nonlinearity;
            Code = code;
            Value = value;
        }

        /// <summary>What the edit changes.</summary>
        public Kind Form { get; }

        /// <summary>Row of a coefficient or row-type edit.</summary>
        public XLPEquation Equation { get; }

        /// <summary>Column of a bound or coefficient edit.</summary>
        public XLPVariable Variable { get; }

        /// <summary>Term of a nonlinear coefficient edit.</summary>
        public XLPNonlinearity Nonlinearity { get; }

        /// <summary>Bound type (VarBound) or row type (EqnType).</summary>
        public short Code { get; }

        /// <summary>New bound or coefficient.</summary>
        public double Value { get; }
    }
}
