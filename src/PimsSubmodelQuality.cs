using Belnelia.SupplyChain.PIMS.ManagedXLP;


namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// The Individual quality class for extended quality communication with submodels. 
    /// </summary>
    public class PimsSubmodelQuality : PimsGlobalObject
    {
        /// <summary>
        /// Variable to Hold the Quality of a component for a given submodel.
        /// </summary>
        private PimsQuality quality;
        /// <summary>
        /// Variable to Hold the dvalue of component for a given submodel.
        /// </summary>
        private double val;

        /// <summary>
        /// Holds one quality and its value for a component within a submodel; both can be replaced
        /// through the properties.
        /// </summary>
        public PimsSubmodelQuality(string name, PimsQuality pQual, double dVal)
            : base(name)
        {
            this.quality = pQual;
            this.val = dVal;
        }
        public PimsQuality pQuality
        {
            get { return quality; }
            set { quality = value; }
        }

        public double dValue
        {
            get { return val; }
            set { val = value; }
        }
    }
}
