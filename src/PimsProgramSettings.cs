/*
 * Stores named program options in separate integer, double and string dictionaries, plus a warning
 * and an error color. The Add methods fill the tables and the Get methods look a name up,
 * returning whether it was found and filling the out value with a fallback when it was not. A
 * string value that parses as a number is also stored in the double table, so GetStringSetting and
 * GetDoubleSetting can both read it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsProgramSettings
    {
       Dictionary<string, System.Int32> intOptionsTable;
       Dictionary<string, double> dbleOptionsTable;
       Dictionary<string, string> stringOptionsTable;
       /// <summary>
       /// Both colors stay Color.Empty until they are set.
       /// </summary>
       Color warnColor;
       Color errorColor;

        public PimsProgramSettings()
        {
            intOptionsTable = new Dictionary<string, System.Int32>();
            dbleOptionsTable = new Dictionary<string, double>();
            stringOptionsTable = new Dictionary<string, string>();
        }

        public void AddIntSetting(String optName, System.Int32 optVal)
        {
            intOptionsTable.Add(optName, optVal);
        }

        public void AddStringSetting(String optName, String optVal)
        {
            // The value is stored before the null check, so a null value is kept and
            // GetStringSetting returns true with null. Adding the same name twice throws.
            stringOptionsTable.Add(optName, optVal);
            double returnValue;

            if(optVal == null)
            {
                return;
            }

            // For example, "2.5" is also stored as 2.5 in the double table, while "abc" stays only
            // in the string table.
            if (double.TryParse(optVal, out returnValue))
            {
                dbleOptionsTable.Add(optName, returnValue);
            }

        }

        public void AddSetting(String optName, Object optVal)
        {
            double returnValue;
            if (optVal is System.Int32)
            {
                intOptionsTable.Add(optName, (System.Int32)optVal);
                return;
            }
            // A value that is not a boxed Int32 must be a string or null, because any other type
            // makes this cast throw.
            stringOptionsTable.Add(optName, (String)optVal);

            if (optVal == null)
            {
                return;
            }

            if (double.TryParse((String)optVal, out returnValue))
            {
                dbleOptionsTable.Add(optName, returnValue);
            }
        }

        public bool GetIntegerSetting(String optName, out int ival)
        {
            if (!intOptionsTable.ContainsKey(optName))
            {
                ival = 0;
                return false;
            }

            ival = intOptionsTable[optName];
            return true;
        }

        public bool GetStringSetting(String optName, out string sval)
        {
            if (!stringOptionsTable.ContainsKey(optName))
            {
                // A missing string yields an empty string, not null.
                sval = "";
                return false;
            }

            sval = stringOptionsTable[optName];
            return true;
        }

        public bool GetDoubleSetting(String optName, out double dval)
        {
            if (!dbleOptionsTable.ContainsKey(optName))
            {
                // A missing double yields 1.0e30, so a caller that ignores the return value gets a
                // huge number rather than zero.
                dval = 1.0e30;
                return false;
            }

            dval = dbleOptionsTable[optName];
            return true;
        }

        public Color WarnColor
        {
            set { warnColor = value; }
            get { return warnColor; }
        }

        public Color ErrorColor
        {
            set { errorColor = value; }
            get { return errorColor; }
        }
    }
}
