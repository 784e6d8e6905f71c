/*
 * Models a named receive-and-buy entry holding three string-keyed value dictionaries and a
 * string-keyed dictionary of PimsCrudeFraction objects. A list wrapper gathers such entries: they
 * are appended with Add and retrieved by name with a linear Find. The wrapper neither sorts nor
 * rejects duplicates.
 */
using System;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsReceiveBuy : PimsGlobalObject
    {
        #region Properties
        protected string strCode = "";
        protected System.Collections.Generic.Dictionary<string, double> m_aFix;
        protected System.Collections.Generic.Dictionary<string, double> m_aCost;
        protected System.Collections.Generic.Dictionary<string, double> m_aTime;

        /// <summary>
        /// Maps a string key to a PimsCrudeFraction, each of which carries its own period and its
        /// own Max and Min dictionaries.
        /// </summary>
        protected Dictionary<string, PimsCrudeFraction> m_CrudeFractions;
        #endregion
        #region Constructor
        /// <summary>
        /// All four dictionaries start empty, so a new entry can be filled without null checks
        /// until a setter replaces one.
        /// </summary>
        public PimsReceiveBuy(string name)
            : base(name)
        {
            strCode = name;
            m_aFix = new Dictionary<string, double>();
            m_aCost = new Dictionary<string, double>();
            m_aTime = new Dictionary<string, double>();
            m_CrudeFractions = new Dictionary<string, PimsCrudeFraction>();
        }
        #endregion
        #region Interfaces
        public string Name
        {
            get { return strCode; }
        }
        public System.Collections.Generic.Dictionary<string, double> Fix
        {
            get { return m_aFix; }
            set { m_aFix = value; }
        }
        public System.Collections.Generic.Dictionary<string, double> Cost
        {
            get { return m_aTime; }
            set { m_aTime = value; }
        }
        public System.Collections.Generic.Dictionary<string, double> Time
        {
            get { return m_aCost; }
            set { m_aCost = value; }
        }
        public Dictionary<string, PimsCrudeFraction> CrudeFractions
        {
            get { return m_CrudeFractions; }
            set { m_CrudeFractions = value; }
        }
        #endregion
    }
    public class PimsReceiveBuyList
    {
        #region Properties
        protected System.Collections.Generic.List<PimsReceiveBuy> pReceiveBuyList = null;
        #endregion
        #region Constructor
        public PimsReceiveBuyList()
        {
            pReceiveBuyList = new List<PimsReceiveBuy>();
        }
        #endregion
        #region Interfaces
        public int Count
        {
            get { return pReceiveBuyList.Count; }
        }
        /// <summary>
        /// Matching goes through List.Contains and the element's Equals on a freshly built entry,
        /// so the result depends on how PimsGlobalObject defines equality. Find, by contrast,
        /// compares Name strings directly.
        /// </summary>
        public Boolean Contains(string strCode)
        {
            PimsReceiveBuy pWork = new PimsReceiveBuy(strCode);
            if (pReceiveBuyList.Contains(pWork))
                return true;
            else
                return false;
        }
        public void Add(PimsReceiveBuy pReceiveBuy)
        {
            pReceiveBuyList.Add(pReceiveBuy);
        }
        /// <summary>
        /// Scans in insertion order and returns the first entry whose Name matches strCode exactly
        /// (case-sensitive), or null if none does.
        /// </summary>
        public PimsReceiveBuy Find(string strCode)
        {
            int i;
            for (i = 0; i < pReceiveBuyList.Count; i++)
            {
                if (pReceiveBuyList[i].Name == strCode)
                    return pReceiveBuyList[i];
            }
            return null;
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return pReceiveBuyList.GetEnumerator();
        }
        #endregion
    }
}
