using System;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// This class defines a ABML Map (from PIMS).  This class contains the key information about a map.  
    /// </summary>
    [Serializable]
    public class PimsABMLMap : PimsGlobalObject
    {
        private System.String strName;
        private System.String inMapProp;
        private System.String outMapProp;
        private System.Collections.Generic.List<System.String> blendMap;
        private int nOrder;
        private int nEnd;


        /// <summary>
        /// Both properties start as empty strings, not null, so they are only null if a caller set
        /// them so.
        /// </summary>
        public PimsABMLMap(System.String strName)
            : base(strName)
        {
            this.strName = strName;
            this.inMapProp = "";
            this.outMapProp = "";
            nOrder = 0;
            nEnd = 0;

            blendMap = new System.Collections.Generic.List<System.String>();
        }

        /// <summary>
        /// Every string field is copied, and the clone gets its own blend list, so changes to the
        /// clone's list do not affect the source.
        /// </summary>
        public PimsABMLMap Clone()
        {
            PimsABMLMap newObj = new PimsABMLMap(this.Name);
            newObj.End = this.End;
            newObj.Order = this.Order;
            if (this.Description != null)
                newObj.Description = string.Copy(this.Description);
            // The null checks are needed because the property setters accept null and String.Copy
            // throws on it.
            if (this.InProp != null)
                newObj.InProp = string.Copy(this.InProp);
            if (this.OutProp != null)
                newObj.OutProp = string.Copy(this.OutProp);
            if (this.PlantTag != null)
                newObj.PlantTag = String.Copy(this.PlantTag);
            // The order of blends is kept, and duplicates in the source are copied as they are.
            if (this.Blends != null)
                foreach (System.String val in this.Blends)
                    newObj.Blends.Add(String.Copy(val));

            if (this.TableReferenceList != null)
                foreach (string sRef in this.TableReferenceList)
                    newObj.TableReferenceList.Add(String.Copy(sRef));

            return newObj;
        }

        /// <summary>
        /// This method returns the incoming property that the map assoicates with.
        /// </summary>
        public string InProp
        {
            get
            {
                return inMapProp;
            }

            set
            {
                inMapProp = value;
            }
        }

        /// <summary>
        /// This method returns the outgoing property that the map assoicates with.
        /// </summary>
        public string OutProp
        {
            get
            {
                return outMapProp;
            }

            set
            {
                outMapProp = value;
            }
        }

        /// <summary>
        /// This method returns the order of the map.
        /// </summary>
        public int Order
        {
            get
            {
                return nOrder;
            }

            set
            {
                nOrder = value;
            }
        }

        /// <summary>
        /// This method returns the number of terminator lines associated with the map.
        /// </summary>
        public int End
        {
            get
            {
                return nEnd;
            }

            set
            {
                nEnd = value;
            }
        }

        /// <summary>
        /// This method returns a List of string blend that the map contains.
        /// </summary>
        public System.Collections.Generic.List<System.String> Blends
        {
            get
            {
                return blendMap;
            }
        }
    }
}
