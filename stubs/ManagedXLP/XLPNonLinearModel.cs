// Stand-in for the nonlinear-model view of the maker's ManagedXLP matrix library.
namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// Read access to the nonlinear terms of one <see cref="XLPManager"/>.
    /// </summary>
    public class XLPNonLinearModel
    {
        private readonly XLPManager m_Manager;

        internal XLPNonLinearModel(XLPManager manager)
        {
            m_Manager = manager;
        }

        /// <summary>
        /// First bilinear term of row <paramref name="eqnIndex"/> whose first column is
        /// <paramref name="varIndex"/> (indices as from EqnIndexGet/VarIndexGet), or null.
        /// </summary>
        public XLPNonlinearity GtFirstBiLinearVarEqn(int eqnIndex, int varIndex)
        {
            if (eqnIndex < 0 || eqnIndex >= m_Manager.Equations.Count || varIndex < 0 || varIndex >= m_Manager.Variables.Count)
            {
                return null;
            }
            XLPNonZero nonZero = m_Manager.FindNonZeroObject(m_Manager.Equations[eqnIndex], m_Manager.Variables[varIndex]);
            if (nonZero != null)
            {
                foreach (XLPNonlinearity term in nonZero.Terms)
                {
                    if (term.Form == XLPNonlinearity.Kind.Bilinear)
                    {
                        return term;
                    }
                }
            }
            return null;
        }
    }
}
