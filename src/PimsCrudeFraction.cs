/*
 * Holds string-keyed maximum and minimum values for one period. The period string is passed to the
 * PimsGlobalObject base and also kept for the read-only Period property.
 */
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsCrudeFraction : PimsGlobalObject
    {
        #region Properties
        protected string m_strPeriod;
        protected Dictionary<string, double> m_aMax;
        protected Dictionary<string, double> m_aMin;
        #endregion
        #region Constructor
        /// <summary>
        /// Both dictionaries start empty rather than null, so callers can add entries at once. The
        /// Max and Min setters can replace them with any dictionary, null included.
        /// </summary>
        public PimsCrudeFraction(string strPeriod)
            : base(strPeriod)
        {
            m_strPeriod = strPeriod;
            m_aMax = new Dictionary<string, double>();
            m_aMin = new Dictionary<string, double>();
        }
        #endregion
        #region Interfaces
        public string Period
        {
            get { return m_strPeriod; }
        }
        public Dictionary<string, double> Max
        {
            get { return m_aMax; }
            set { m_aMax = value; }
        }
        public Dictionary<string, double> Min
        {
            get { return m_aMin; }
            set { m_aMin = value; }
        }
        #endregion
    }
}
