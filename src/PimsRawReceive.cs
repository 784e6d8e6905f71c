/*
 * Records one raw receipt identified by a name and a date, both fixed at construction. It also
 * carries settable rate, cost, amount, crude-mode text, a crude-mix flag and two string-keyed
 * value dictionaries. No member computes from another, so keeping the flag and the dictionaries
 * consistent is up to the code that fills them.
 */
using System;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsRawReceive : PimsGlobalObject
    {
        #region Properties
        protected string strCode = "";
        protected string strCrudeMode = "";
        protected double dRate;
        protected double dCost;
        protected double dAmount;
        protected Boolean bCrudeMix;
        /// <summary>
        /// This default DateTime is always overwritten by the constructor's date argument.
        /// </summary>
        protected System.DateTime dateDate = new System.DateTime();
        protected System.Collections.Generic.Dictionary<string, double> crudeCols;
        protected System.Collections.Generic.Dictionary<string, double> crudeMixCols;
        #endregion
        #region Constructor
        /// <summary>
        /// The name is passed to the base and kept in strCode, which backs this class's own
        /// read-only Name. The flag starts false and both dictionaries start empty.
        /// </summary>
        public PimsRawReceive(string name, System.DateTime date)
            : base(name)
        {
            strCode = name;
            dateDate = date;
            bCrudeMix = false;
            crudeCols = new Dictionary<string, double>();
            crudeMixCols = new Dictionary<string, double>();
        }
        #endregion
        #region Interfaces
        public string Name
        {
            get { return strCode; }
        }
        public System.DateTime Date
        {
            get { return dateDate; }
        }
        public double Rate
        {
            get { return dRate; }
            set { dRate = value; }
        }
        public double Cost
        {
            get { return dCost; }
            set { dCost = value; }
        }
        public double Amount
        {
            get { return dAmount; }
            set { dAmount = value; }
        }
        public Boolean CrudeMix
        {
            get { return bCrudeMix; }
            set { bCrudeMix = value; }
        }
        public string CrudeMode
        {
            get { return strCrudeMode; }
            set { strCrudeMode = value; }
        }
        public System.Collections.Generic.Dictionary<string, double> CrudeCols
        {
            get { return crudeCols; }
            set { crudeCols = value; }
        }
        public System.Collections.Generic.Dictionary<string, double> CrudeMixCols
        {
            get { return crudeMixCols; }
            set { crudeMixCols = value; }
        }
        #endregion
    }
}
