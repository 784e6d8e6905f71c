using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    public class PimsSetting
    {
        /// <summary>
        /// Setting names, in upper case, that CASE tables treat specially.
        /// </summary>
        public const string FIXBAL = "FIXBAL";
        public const string GENERATEON = "GENERATEON";
        public const string MINOBJ = "MINOBJ";

        private string settingID;
        private Type dotNetType;
        private PimsSettingTypes settingType;
        private object settingVal;

        /// <summary>
        /// Types of settings.
        /// </summary>
        public enum PimsSettingTypes
        {
            integerType, floatingType, stringType, datetimeType
        };

        /// <summary>
        /// Constructor for a new setting of the given type.
        /// </summary>
        /// <param name="settingname"></param>
        /// <param name="typeOfSetting"></param>
        public PimsSetting(string settingname, PimsSettingTypes typeOfSetting)
        {
            settingID = settingname;
            settingType = typeOfSetting;
            // Any value not listed in the enum leaves dotNetType null.
            switch (settingType)
            {
                case PimsSettingTypes.integerType:
                    dotNetType = typeof(int);
                    break;
                case PimsSettingTypes.floatingType:
                    dotNetType = typeof(double);
                    break;
                case PimsSettingTypes.stringType:
                    dotNetType = typeof(String);
                    break;
                case PimsSettingTypes.datetimeType:
                    dotNetType = typeof(DateTime);
                    break;
            }
        }

        /// <summary>
        /// Get or set the value of this setting
        /// </summary>
        public object SettingValue
        {
            get { return settingVal; }
            set
            {
                // The value is stored without checking it against SettingDotNetType.
                settingVal = value;
            }
        }

        /// <summary>
        /// Get the type of this PIMS setting.
        /// </summary>
        public PimsSettingTypes SettingType
        {
            get { return settingType; }
        }

        /// <summary>
        /// Get the .NET type of this setting
        /// </summary>
        public Type SettingDotNetType
        {
            get { return dotNetType; }
        }

        /// <summary>
        /// Get the string ID of this setting
        /// </summary>
        public string SettingName
        {
            get { return settingID; }
        }
    }
}
