// Stand-in for the blend-correlation (BML) instance of the maker's ManagedXLP matrix library.
// The built-in correlations live in a native library that is not part of this build:
// XLPManager.GetBMLCorrelationIndex reports every name as unknown and
// XLPManager.MakeAddBMLCorrelationInstance makes no instance, so none of these members is reached.
using System;

namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// A built-in blend correlation. No instance exists in this build.
    /// </summary>
    public class XLPBMLCorrelation
    {
        private XLPBMLCorrelation()
        {
        }

        public int SetBMLInputProperties(int count, double[] values) { throw NoEngine(); }

        public void SetBMLCoefficient(int index, double value) { throw NoEngine(); }

        public void SetBMLMonotoneOption(double value) { throw NoEngine(); }

        public int BMLCalculate() { throw NoEngine(); }

        public double[] GetBMLOutputPropertyValues(int count) { throw NoEngine(); }

        public int GetBMLOutputPropertyCount() { throw NoEngine(); }

        public string GetBMLOutputPropertyId(int index) { throw NoEngine(); }

        public int GetBMLOutputPropertyType(int index) { throw NoEngine(); }

        public int GetBMLInputPropertyCount() { throw NoEngine(); }

        public string GetBMLInputPropertyId(int index) { throw NoEngine(); }

        public int GetBMLSlackCount() { throw NoEngine(); }

        public int GetBMLCoefficientCount() { throw NoEngine(); }

        public void GetBMLCoefficientValue(int index, ref string name, ref double defaultValue) { throw NoEngine(); }

        public int GetBMLCorrelationType() { throw NoEngine(); }

        public int GetBMLCorrelationBlendIndex() { throw NoEngine(); }

        private static Exception NoEngine()
        {
            return new NotSupportedException("The blend-correlation library is not part of this build.");
        }
    }
}
