// Stand-in for the special ordered set object of the maker's ManagedXLP matrix library.
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// A special ordered set: name, type code (7 marks a derived property) and member columns.
    /// Created only by <see cref="XLPManager"/>.
    /// </summary>
    public class XLPSpOrdSet
    {
        #region Fields

        private readonly string m_Name;
        private readonly short m_Type;
        private readonly List<XLPVariable> m_Variables = new List<XLPVariable>();

        #endregion

        #region Constructors

        internal XLPSpOrdSet(string name, short type)
        {
            m_Name = name;
            m_Type = type;
        }

        #endregion

        #region Properties

        /// <summary>Set name.</summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>Set type code.</summary>
        public short Type
        {
            get { return m_Type; }
        }

        /// <summary>Member columns in the order they were added.</summary>
        public IReadOnlyList<XLPVariable> Variables
        {
            get { return m_Variables; }
        }

        #endregion

        internal void AddVariable(XLPVariable variable)
        {
            m_Variables.Add(variable);
        }
    }
}
