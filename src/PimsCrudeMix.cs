/*
 * Models named crude mixes, each a string-keyed dictionary of fractions, and a list wrapper that
 * collects them. Mixes are appended with Add, looked up by name with Find, counted and enumerated.
 * The wrapper keeps no index, so every lookup scans the list in insertion order.
 */
using System;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsCrudeMix : PimsGlobalObject
    {
        #region Properties
        protected string strCode = "";
        protected Dictionary<string, double> m_CrudeMix;
        #endregion
        #region Constructor
        /// <summary>
        /// The name goes both to the base object and to strCode, and the fraction dictionary starts
        /// empty.
        /// </summary>
        public PimsCrudeMix(string name) : base(name)
        {
            strCode = name;
            m_CrudeMix = new Dictionary<string, double>();
        }
        #endregion
        #region Interfaces
        public Dictionary<string, double> CrudeMixFractions
        {
            get { return m_CrudeMix; }
            set { m_CrudeMix = value; }
        }
        #endregion
    }

    public class PimsCrudeMixList
    {
        #region Properties
        protected System.Collections.Generic.List<PimsCrudeMix> pCrudeMixList = null;
        #endregion
        #region Constructor
        public PimsCrudeMixList()
        {
            pCrudeMixList = new List<PimsCrudeMix>();
        }
        #endregion
        #region Interfaces
        public int Count
        {
            get { return pCrudeMixList.Count; }
        }
        /// <summary>
        /// Builds a throwaway mix from the code and asks List.Contains, which compares elements
        /// with Equals. The answer therefore depends on how PimsGlobalObject defines equality, not
        /// on a name comparison as in Find.
        /// </summary>
        public Boolean Contains(string strCode)
        {
            PimsCrudeMix pWork = new PimsCrudeMix(strCode);
            if (pCrudeMixList.Contains(pWork))
                return true;
            else
                return false;
        }
        public void Add(PimsCrudeMix pCrudeMix)
        {
            pCrudeMixList.Add(pCrudeMix);
        }
        /// <summary>
        /// Returns the first mix whose Name equals strCode under ordinal, case-sensitive string
        /// equality, or null when none matches. A duplicate added earlier shadows any later one.
        /// </summary>
        public PimsCrudeMix Find(string strCode)
        {
            int i;
            for (i = 0; i < pCrudeMixList.Count; i++)
            {
                if (pCrudeMixList[i].Name == strCode)
                    return pCrudeMixList[i];
            }
            return null;
        }
        /// <summary>
        /// Non-generic enumerator: items come back as object, and a foreach casts them to the
        /// declared loop variable type.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return pCrudeMixList.GetEnumerator();
        }
        #endregion
    }
}
