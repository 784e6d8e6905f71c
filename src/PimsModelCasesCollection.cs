using System.Collections;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// The model cases of a case, at most one per submodel.
    /// </summary>
    public class PimsModelCasesCollection : IEnumerable<PimsModelCase>
    {
        private List<PimsModelCase> m_List = new List<PimsModelCase>();

        /// <summary>
        /// Adds the model case unless this very object is already held.
        /// </summary>
        public void Add(PimsModelCase modelCase)
        {
            if (!m_List.Contains(modelCase))
                m_List.Add(modelCase);
        }

        public bool Contains(PimsModelCase modelCase)
        {
            return m_List.Contains(modelCase);
        }

        public bool Contains(PimsModel model)
        {
            return this[model] != null;
        }

        /// <summary>
        /// The model case for the model, or null when there is none.
        /// </summary>
        public PimsModelCase this[PimsModel model]
        {
            get
            {
                foreach (PimsModelCase modelCase in m_List)
                {
                    if (modelCase.Model == model)
                        return modelCase;
                }
                return null;
            }
        }

        public void Clear()
        {
            m_List.Clear();
        }

        public IEnumerator<PimsModelCase> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }
    }
}
