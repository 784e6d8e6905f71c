// Stand-in for the connection to the native property/formula library (ManagedLIB assembly). That
// library is not part of this build: this stand-in evaluates property formulas with NCalc (so a
// formula is written in NCalc's syntax, and its arguments are the expression's parameters in order
// of first appearance) and reads no settings (PimsModel.ABMLBounds.cs GetPropCalcResult, PimsModelFile.cs
// ProcessFormulasXml, PimsModel.PropertyCalc.cs LoadNonDefaultSetting).
using System;
using System.Collections.Generic;
using System.Globalization;
using NCalc;

namespace Belnelia.SupplyChain.PIMS.ManagedLIB
{
    public class ConnectToLib
    {
        /// <summary>
        /// Evaluates the expression with args[i] bound to its i-th argument; false (result left as
        /// given) when it can't be evaluated.
        /// </summary>
        public bool GetPropertyValue(string propName, string expression, double[] args, ref double result)
        {
            try
            {
                Expression formula = new Expression(expression);
                List<string> names = formula.GetParameterNames();
                for (int i = 0; i < names.Count && i < args.Length; i++)
                {
                    formula.Parameters[names[i]] = args[i];
                }
                result = Convert.ToDouble(formula.Evaluate(), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Names the expression's arguments in one row, and gives the smallest and largest value of
        /// the formula at the starting and at the ending ranges; false when it doesn't parse.
        /// </summary>
        public bool GetPropertyArgs(string propName, string expression, double[] starts, double[] ends,
                                    ref Array argLabels, ref double lowMin, ref double highMax)
        {
            argLabels = new string[1, 0];
            List<string> names;
            try
            {
                names = new Expression(expression).GetParameterNames();
            }
            catch (Exception)
            {
                return false;
            }
            string[,] labels = new string[1, names.Count];
            for (int i = 0; i < names.Count; i++)
            {
                labels[0, i] = names[i];
            }
            argLabels = labels;
            double atStarts = 0;
            double atEnds = 0;
            if (GetPropertyValue(propName, expression, starts, ref atStarts) &&
                GetPropertyValue(propName, expression, ends, ref atEnds))
            {
                lowMin = Math.Min(atStarts, atEnds);
                highMax = Math.Max(atStarts, atEnds);
            }
            return true;
        }

        /// <summary>Has no non-default settings: settingsXml is left as given.</summary>
        public bool GetNonDefaultSettings(string modelFile, string section, ref object settingsXml)
        {
            return false;
        }
    }
}
