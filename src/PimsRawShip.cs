/*
 * Records one raw shipment identified by a name and a date, both set only by the constructor, with
 * settable rate, price, amount and line text. No value is derived from another. Unset numbers read
 * as zero and unset strings as empty rather than null.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsRawShip : PimsGlobalObject
    {
        #region Properties
        protected string strCode = "";
        protected string strCrudeMode = "";
        protected string strLine = "";
        protected double dRate;
        protected double dPrice;
        protected double dAmount;
        protected System.DateTime dateDate = new System.DateTime();
        #endregion
        #region Constructor
        /// <summary>
        /// Name goes to the base and to strCode, which backs the read-only Name declared below.
        /// </summary>
        public PimsRawShip(string name, System.DateTime date)
            : base(name)
        {
            strCode = name;
            dateDate = date;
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
        public double Price
        {
            get { return dPrice; }
            set { dPrice = value; }
        }
        public double Amount
        {
            get { return dAmount; }
            set { dAmount = value; }
        }
        public string Line
        {
            get { return strLine; }
            set { strLine = value; }
        }
        #endregion
    }
}
