// Stand-in for the case manager of the maker's ManagedXLP matrix library (case stacking). A case
// records its changes against the base matrix; ApplyEdits gives the case's own matrix: a copy of
// the base with those changes applied in the order they were recorded.
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// The edits of one case against a base matrix.
    /// </summary>
    public class XLPCaseManager
    {
        #region Fields

        private readonly XLPManager m_BaseXLP;
        private readonly List<XLPCaseEdit> m_Edits = new List<XLPCaseEdit>();

        #endregion

        #region Constructors

        /// <summary>Starts an empty edit list against <paramref name="baseXlp"/>.</summary>
        public XLPCaseManager(XLPManager baseXlp)
        {
            m_BaseXLP = baseXlp;
        }

        #endregion

        #region Recording

        /// <summary>Sets a bound of the column: -1 lower, +1 upper, 0 fixes it (both bounds).</summary>
        public void AddVarBoundEdit(XLPVariable variable, short boundType, double value)
        {
            m_Edits.Add(new XLPCaseEdit(XLPCaseEdit.Kind.VarBound, null, variable, null, boundType, value));
        }

        /// <summary>Sets (or adds) the linear coefficient of the pair.</summary>
        public void AddMatrixCoeffEdit(XLPEquation equation, XLPVariable variable, double value)
        {
            m_Edits.Add(new XLPCaseEdit(XLPCaseEdit.Kind.MatrixCoeff, equation, variable, null, 0, value));
        }

        /// <summary>Sets the linear coefficient of the entry.</summary>
        public void AddMatrixCoeffEdit(XLPNonZero nonZero, double value)
        {
            AddMatrixCoeffEdit(nonZero.Equation, nonZero.Variable, value);
        }

        /// <summary>Sets the row type (codes of XLPEquation.Type).</summary>
        public void AddEqnTypeEdit(XLPEquation equation, short type)
        {
            m_Edits.Add(new XLPCaseEdit(XLPCaseEdit.Kind.EqnType, equation, null, null, type, 0));
        }

        /// <summary>Sets the coefficient of a nonlinear term of the base matrix.</summary>
        public void AddMatrixNonLinearityCoeffEdit(XLPNonlinearity nonlinearity, double value)
        {
            m_Edits.Add(new XLPCaseEdit(XLPCaseEdit.Kind.NonLinearityCoeff, nonlinearity.Equation, null, nonlinearity, 0, value));
        }

        #endregion

        #region Applying

        /// <summary>
        /// Returns a new matrix: a copy of the base with the recorded edits applied in order.
        /// Rows and columns are matched by name; the base is not changed.
        /// </summary>
        public XLPManager ApplyEdits()
        {
            XLPManager caseXlp = new XLPManager(m_BaseXLP.ModelName);
            Dictionary<XLPNonlinearity, XLPNonlinearity> copies = new Dictionary<XLPNonlinearity, XLPNonlinearity>();
            caseXlp.CopyFrom(m_BaseXLP, copies);
            foreach (XLPCaseEdit edit in m_Edits)
            {
                switch (edit.Form)
                {
                    case XLPCaseEdit.Kind.VarBound:
                        XLPVariable variable = caseXlp.Map(edit.Variable);
                        if (edit.Code <= 0)
                        {
                            variable.LowerBnd = edit.Value;
                        }
                        if (edit.Code >= 0)
                        {
                            variable.UpperBnd = edit.Value;
                        }
                        break;
                    case XLPCaseEdit.Kind.MatrixCoeff:
                        caseXlp.SetLinearNonZeroEntry(caseXlp.Map(edit.Equation), caseXlp.Map(edit.Variable), edit.Value);
                        break;
                    case XLPCaseEdit.Kind.EqnType:
                        caseXlp.Map(edit.Equation).Type = edit.Code;
                        break;
                    case XLPCaseEdit.Kind.NonLinearityCoeff:
                        copies[edit.Nonlinearity].Coefficient = edit.Value;
                        break;
                }
            }
            return caseXlp;
        }

        #endregion
    }
}
