// Stand-in for the connection to the native property/formula library (ManagedLIB assembly). That
// library is not part of this build: this stand-in evaluates no formula and reads no settings, and
// says so by returning false (PimsModel.19.cs GetPropCalcResult, PimsModelFile.cs
// ProcessFormulasXml, pimsmodeldata.2.cs LoadNonDefaultSetting).
using System;

namespace Belnelia.SupplyChain.PIMS.ManagedLIB
{
    public class ConnectToLib
    {
        /// <summary>Evaluates nothing: result is left as given.</summary>
        public bool GetPropertyValue(string propName, string expression, double[] args, ref double result)
        {
            return false;
        }

        /// <summary>Knows no arguments: the label table has one row and no columns.</summary>
        public bool GetPropertyArgs(string propName, string expression, double[] starts, double[] ends,
                                    ref Array argLabels, ref double lowMin, ref double highMax)
        {
            argLabels = new string[1, 0];
            return false;
        }

        /// <summary>Has no non-default settings: settingsXml is left as given.</summary>
        public bool GetNonDefaultSettings(string modelFile, string section, ref object settingsXml)
        {
            return false;
        }
    }
}
