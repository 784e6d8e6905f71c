using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel : PimsGlobalObject
    {
        #region Constants

        /// <summary>
        /// A missing value in a table cell, PimsTable.EMPTYVAL.
        /// </summary>
        public static readonly double NOVALUE = PimsTable.EMPTYVAL;

        /// <summary>
        /// A missing value in a table cell, PimsTable.EMPTYVAL.
        /// </summary>
        public static readonly double NA8 = PimsTable.EMPTYVAL;

        /// <summary>
        /// A placeholder entry (999, PimsTable.X999) that is passed over like a missing value.
        /// </summary>
        public static readonly double IGN8 = PimsTable.X999;

        /// <summary>
        /// Suffixes of the lower and upper bound columns and rows.
        /// </summary>
        public const string SHORT_MIN = "MIN";
        public const string SHORT_MAX = "MAX";

        public const string TABLE_PROCLIM = TableNames.PROCLIM;

        /// <summary>
        /// Names of the system variables and keys read by the SCD model.
        /// </summary>
        public static class SYSVARS
        {
            public const string SITOP = "SITOP";
            public const string SIBTM = "SIBTM";
            public const string ECPMAX = "ECPMAX";
            public const string ECPMIN = "ECPMIN";
            public const string MAX = "MAX";
            public const string MIN = "MIN";
            public const string SELL = "SELL";
        }

        /// <summary>
        /// Row codes for the buy and sell tables checked against MIP rows; 0 is left for BOUNDS,
        /// whose rows are matched by name.
        /// </summary>
        public enum RecordTypeCodes
        {
            Buy = 1,
            Sell = 2,
        }

        /// <summary>
        /// The INVTCST entry of a MIP row after it is reduced to its sign: 0 when it is not
        /// positive, 1 when it is.
        /// </summary>
        public enum InventoryBalanceSigns
        {
            BOOKED = 0,
            CURRENT = 1,
        }

        /// <summary>
        /// Positions in the fields of a buy or sell row.
        /// </summary>
        public enum SubfieldName
        {
            Sale = 0,
        }

        #endregion

        /// <summary>
        /// Splits a disable tag into its material and plant, the reverse of the tag that
        /// RemoveDisabledTags builds from a DISABLE row of a global model (material followed by
        /// plant). A tag with no plant part stands for all plants, ".".
        /// </summary>
        /// <param name="disabledTag">a tag from the disable list</param>
        /// <param name="material">the material part</param>
        /// <param name="plant">the plant part, "." for all plants</param>
        public void GetGlobalDisabledTag(string disabledTag, out string material, out string plant)
        {
            material = disabledTag;
            plant = ".";
            PimsTable aDisable = DISABLE;
            if (!IsGlobal || aDisable == null)
                return;
            foreach (PimsTableRow aDisableR in aDisable.Rows)
            {
                if (!String.IsNullOrEmpty(aDisableR.Field[1]) &&
                    aDisableR.Field[0] + aDisableR.Field[1] == disabledTag)
                {
                    material = aDisableR.Field[0];
                    plant = aDisableR.Field[1];
                    return;
                }
            }
        }
    }
}
