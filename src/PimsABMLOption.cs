using System;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// This class defines a ABML Option (from PIMS).  This class contains the key information about a Option, including the Blend Value assoicated with that Option.    
    /// </summary>
    [Serializable]
    public class PimsABMLOption : PimsGlobalObject
    {
        private System.String strName;
        private System.String strABMLCorrName;
        private System.String strOptionName;
        private Dictionary<System.String, System.Double> dBlendValue;

        /// <summary>
        /// The blend value dictionary starts empty and is never null unless a caller replaces it
        /// through the setter.
        /// </summary>
        public PimsABMLOption(System.String strName) : base(strName)
        {
            this.strName = strName;
            this.strABMLCorrName = "";
            this.strOptionName = "";
            this.dBlendValue = new Dictionary<string, double>();
        }

        public PimsABMLOption Clone()
        {
            PimsABMLOption newObj = new PimsABMLOption(this.Name);
            
            if (this.Description != null)
                newObj.Description = string.Copy(this.Description);
            if (this.PlantTag != null)
                newObj.PlantTag = String.Copy(this.PlantTag);
            if (this.ABMLCorrName != null)
                newObj.ABMLCorrName = String.Copy(this.ABMLCorrName);
            if (this.OptionName != null)
                newObj.OptionName = String.Copy(this.OptionName);
            // Keys are unique in the source dictionary, so adding them to the fresh dictionary
            // cannot throw on duplicates.
            if (this.BlendValue != null)
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Double> kvp in this.BlendValue)
                    newObj.BlendValue.Add(String.Copy(kvp.Key), kvp.Value);

            // Table references held by the base object are copied into the clone's own list.
            if (this.TableReferenceList != null)
                foreach (string sRef in this.TableReferenceList)
                    newObj.TableReferenceList.Add(String.Copy(sRef));

            return newObj;
        }

        /// <summary>
        /// This method returns the Correlation name of the Option.
        /// </summary>
        public string ABMLCorrName
        {
            get
            {
                return strABMLCorrName;
            }

            set
            {
                strABMLCorrName = value;
            }
        }

        /// <summary>
        /// This method returns the Option name of the Option.
        /// </summary>
        public string OptionName
        {
            get
            {
                return strOptionName;
            }

            set
            {
                strOptionName = value;
            }
        }

        /// <summary>
        /// This method returns the Blend and its Value related to the Option.
        /// </summary>
        public Dictionary<System.String, System.Double> BlendValue
        {
            get
            {
                return dBlendValue;
            }
            // The setter stores the caller's dictionary itself, so later changes made by the
            // caller show up in this option.
            set
            {
                dBlendValue = value;
            }
        }
    }
}
