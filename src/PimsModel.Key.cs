namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public partial class PimsModel
    {
        /// <summary>
        /// Key codes of the MIP and MODELS table columns, indices into Keys. The text of each key
        /// is the member name without its table prefix.
        /// </summary>
        public enum Key
        {
            MIP_TWGTLTSLK = 250,
            MIP_TWGTLTLTA = 251,
            MIP_TWGTDCC = 252,
            MIP_LTDCC = 253,
            MIP_OLTDCC = 254,
            MIP_RGHTPERDDEF = 255,
            MIP_RGHTRSKDDEF = 256,
            MIP_TWGTCTL = 257,
            MIP_TWGTSPT = 258,
            MIP_INVTCST = 259,
            MIP_INVTBAL = 260,
            MIP_CPROD = 261,
            MIP_CITRF = 262,
            MIP_CTRATD = 263,
            MODELS_REPMOD = 264,
            MODELS_MODETYP = 265,
        }
    }
}
