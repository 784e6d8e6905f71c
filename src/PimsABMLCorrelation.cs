using System;
using System.Collections.Generic;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// This class defines a ABML Correlation (from PIMS).  This class contains the key information about a correlation.  
    /// </summary>
    [Serializable]
    public class PimsABMLCorrelation : PimsGlobalObject
    {
        //Name of the correlation
        private System.String strCorrName;
        //Correlation Index (only valid for index correlations)
        private int numCorrIndex;
        //Type of the correlation (0=Factor, 1=Cubic, 2=Enhanced quadratic)
        private int numCorrType;
        //Number of slack variables (zero or 1, depending on no slack or a slack)
        private int numSlacks;
        //Number of incoming variables (sub-properties) is the 3 sets
        private int numInProps;
        //Number of outgoing variables (sub-properties) is the 3 sets
        private int numOutProps;
        //Number of coefficients in the correlation section
        private int numCoeffs;
        //Correlation is in user (PMPROB) section
        private int numCorrUser;
        //Expression for user supplied correlations
        private string strExpression;
        //Correlation order (this is a user input)
        private int numOrder;
        //Number of terminator lines after this correlation
        private int numEnd;

        //Incoming variables
        private System.Collections.Generic.List<System.String> strInProps;
        private System.Collections.Generic.List<System.String> strInPropText;
        //Outgoing variables
        private System.Collections.Generic.List<System.String> strOutProps;
        private System.Collections.Generic.List<System.String> strOutPropText;
        //Coefficient values and related linear scaling properties
        private System.Collections.Generic.List<System.String> strCoeffs;
        private System.Collections.Generic.List<System.Double> dCoeffValues;
        private System.Collections.Generic.List<System.Double> dScale;
        private System.Collections.Generic.List<System.Double> dOffset;
        private System.Collections.Generic.List<System.Double> dGain;
        private System.Collections.Generic.List<System.Double> dBias;
        private Dictionary<System.String, System.Double[]> dBlendScale;
        private Dictionary<System.String, System.Double[]> dBlendOffset;
        private Dictionary<System.String, System.Double[]> dBlendGain;
        private Dictionary<System.String, System.Double[]> dBlendBias;

        /// <summary>
        /// Counts start at zero and index and type at -1; none of the counts are kept in step with
        /// the list sizes automatically.
        /// </summary>
        public PimsABMLCorrelation(System.String strName)
            : base(strName)
        {
            strCorrName = strName;
            numCorrIndex = -1;
            numCorrType = -1;
            numSlacks = 0;
            numInProps = 0;
            numOutProps = 0;
            numCoeffs = 0;
            numCorrUser = 0;
            strExpression = "";

            //Incoming variables
            strInProps = new System.Collections.Generic.List<System.String>();
            strInPropText = new System.Collections.Generic.List<System.String>();
            //Outgoing variables
            strOutProps = new System.Collections.Generic.List<System.String>();
            strOutPropText = new System.Collections.Generic.List<System.String>();
            //Coefficient values and related linear scaling properties
            strCoeffs = new System.Collections.Generic.List<System.String>();
            dCoeffValues = new System.Collections.Generic.List<System.Double>();
            dScale = new System.Collections.Generic.List<System.Double>();
            dOffset = new System.Collections.Generic.List<System.Double>();
            dGain = new System.Collections.Generic.List<System.Double>();
            dBias = new System.Collections.Generic.List<System.Double>();
            dBlendScale = new Dictionary<string, double[]>();
            dBlendOffset = new Dictionary<string, double[]>();
            dBlendGain = new Dictionary<string, double[]>();
            dBlendBias = new Dictionary<string, double[]>();
        }

        /// <summary>
        /// Strings are copied with String.Copy, but the double arrays in the blend dictionaries are
        /// added by reference, so changing an element of such an array in the clone also changes
        /// the source.
        /// </summary>
        public PimsABMLCorrelation Clone()
        {
            // The constructor already creates empty lists and dictionaries in the new object, so
            // the loops below add to fresh collections.
            PimsABMLCorrelation newObj = new PimsABMLCorrelation(this.Name);

            // The slack count and the other scalar values are copied from the source.
            newObj.nSlacks = this.nSlacks;
            newObj.nCoeffs = this.nCoeffs;
            newObj.nCorrIndex = this.nCorrIndex;
            newObj.nCorrType = this.nCorrType;
            newObj.nCorrUser = this.nCorrUser;
            newObj.End = this.End;
            newObj.nInProps = this.nInProps;
            newObj.Order = this.Order;
            newObj.nOutProps = this.nOutProps;
            // The null checks guard String.Copy, which throws on null; a null Description or
            // PlantTag is left as the new object leaves it.
            if (this.Description != null)
                newObj.Description = string.Copy(this.Description);
            if (this.PlantTag != null)
                newObj.PlantTag = String.Copy(this.PlantTag);
            if (this.PCExpression != null)
                newObj.PCExpression = String.Copy(this.PCExpression);
            // The blend dictionaries have public setters and may be null on the source; the clone
            // reads them through those properties and writes into its own fresh dictionaries.
            if (this.BlendBias != null)
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Double[]> kvp in this.BlendBias)
                    newObj.BlendBias.Add(String.Copy(kvp.Key), kvp.Value);
            if (this.BlendGain != null)
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Double[]> kvp in this.BlendGain)
                    newObj.BlendGain.Add(String.Copy(kvp.Key), kvp.Value);
            if (this.BlendOffset != null)
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Double[]> kvp in this.BlendOffset)
                    newObj.BlendOffset.Add(String.Copy(kvp.Key), kvp.Value);
            if (this.BlendScale != null)
                foreach (System.Collections.Generic.KeyValuePair<System.String, System.Double[]> kvp in this.BlendScale)
                    newObj.BlendScale.Add(String.Copy(kvp.Key), kvp.Value);
            // Value lists are copied element by element in their existing order, so index
            // positions stay aligned across CoeffValues, Scale, Offset, Gain and Bias.
            if (this.CoeffValues != null)
                foreach (System.Double val in this.CoeffValues)
                    newObj.CoeffValues.Add(val);
            if (this.Bias != null)
                foreach (System.Double val in this.Bias)
                    newObj.Bias.Add(val);
            if (this.Gain != null)
                foreach (System.Double val in this.Gain)
                    newObj.Gain.Add(val);
            if (this.Offset != null)
                foreach (System.Double val in this.Offset)
                    newObj.Offset.Add(val);
            if (this.Scale != null)
                foreach (System.Double val in this.Scale)
                    newObj.Scale.Add(val);
            if (this.Coeffs != null)
                foreach (System.String val in this.Coeffs)
                    newObj.Coeffs.Add(String.Copy(val));
            if (this.InProps != null)
                foreach (System.String val in this.InProps)
                    newObj.InProps.Add(String.Copy(val));
            if (this.InPropText != null)
                foreach (System.String val in this.InPropText)
                    newObj.InPropText.Add(String.Copy(val));
            if (this.OutProps != null)
                foreach (System.String val in this.OutProps)
                    newObj.OutProps.Add(String.Copy(val));
            if (this.OutPropText != null)
                foreach (System.String val in this.OutPropText)
                    newObj.OutPropText.Add(String.Copy(val));
            // Table references held by the base object are copied as new strings into the clone's
            // own list.
            if (this.TableReferenceList != null)
                foreach (string sRef in this.TableReferenceList)
                    newObj.TableReferenceList.Add(String.Copy(sRef));

            return newObj;
        }

        /// <summary>
        /// This method returns the Correlation Index (only valid for index correlations).
        /// </summary>
        public int nCorrIndex
        {
            get
            {
                return numCorrIndex;
            }

            set
            {
                numCorrIndex = value;
            }
        }

        /// <summary>
        /// This method returns the Correlation Type (0=Factor, 1=Cubic, 2=Enhanced quadratic).
        /// </summary>
        public int nCorrType
        {
            get
            {
                return numCorrType;
            }

            set
            {
                numCorrType = value;
            }
        }

        /// <summary>
        /// This method returns true if the correlation is an index-type correlation.
        /// </summary>
        public bool IsIndexCorrelation
        {
            get
            {
                // Only the type codes -4 and -6 count as index correlations; the default -1 and
                // the documented codes 0 to 2 all return false.
                if (this.nCorrType == -4 || this.nCorrType == -6)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// This method returns the Number of Slack variables.
        /// </summary>
        public int nSlacks
        {
            get
            {
                return numSlacks;
            }

            set
            {
                numSlacks = value;
            }
        }

        /// <summary>
        /// This method returns the Number of Incoming variables for the correlation.
        /// </summary>
        public int nInProps
        {
            get
            {
                return numInProps;
            }

            set
            {
                numInProps = value;
            }
        }

        /// <summary>
        /// This method returns the Number of Outgoing variables for the correlation.
        /// </summary>
        public int nOutProps
        {
            get
            {
                return numOutProps;
            }

            set
            {
                numOutProps = value;
            }
        }

        /// <summary>
        /// This method returns the Number of Coefficients for the correlation.
        /// </summary>
        public int nCoeffs
        {
            get
            {
                return numCoeffs;
            }

            set
            {
                numCoeffs = value;
            }
        }

        /// <summary>
        /// This method returns the flag indicating that the correlation is in user (PMPROB) section.
        /// </summary>
        public int nCorrUser
        {
            get
            {
                return numCorrUser;
            }

            set
            {
                numCorrUser = value;
            }
        }

        /// <summary>
        /// This method returns the expression for user supplied correlations.
        /// </summary>
        public string PCExpression
        {
            get
            {
                return strExpression;
            }

            set
            {
                strExpression = value;
            }
        }

        /// <summary>
        /// This method returns the order of the correlation.
        /// </summary>
        public int Order
        {
            get
            {
                return numOrder;
            }

            set
            {
                numOrder = value;
            }
        }

        /// <summary>
        /// This method returns the number of terminator lines associated with the correlation.
        /// </summary>
        public int End
        {
            get
            {
                return numEnd;
            }

            set
            {
                numEnd = value;
            }
        }

        /// <summary>
        /// This method returns a string list of correlation incoming variables.
        /// </summary>
        public System.Collections.Generic.List<System.String> InProps
        {
            get
            {
                return strInProps;
            }
        }

        /// <summary>
        /// This method returns a string list of name text for correlation incoming variables.
        /// </summary>
        public System.Collections.Generic.List<System.String> InPropText
        {
            get
            {
                return strInPropText;
            }
        }

        /// <summary>
        /// This method returns a string list of correlation outgoing variables.
        /// </summary>
        public System.Collections.Generic.List<System.String> OutProps
        {
            get
            {
                return strOutProps;
            }
        }

        /// <summary>
        /// This method returns a string list of name text for correlation outgoing variables.
        /// </summary>
        public System.Collections.Generic.List<System.String> OutPropText
        {
            get
            {
                return strOutPropText;
            }
        }

        /// <summary>
        /// This method returns a string list of names of the correlation coefficients.
        /// </summary>
        public System.Collections.Generic.List<System.String> Coeffs
        {
            get
            {
                return strCoeffs;
            }
        }

        /// <summary>
        /// This method returns a string list of names of the correlation coefficient values.
        /// </summary>
        public System.Collections.Generic.List<System.Double> CoeffValues
        {
            get
            {
                return dCoeffValues;
            }
        }

        /// <summary>
        /// This method returns the scale factor for PIMS.
        /// </summary>
        public System.Collections.Generic.List<System.Double> Scale
        {
            get
            {
                return dScale;
            }
        }

        /// <summary>
        /// This method returns the offset factor for PIMS.
        /// </summary>
        public System.Collections.Generic.List<System.Double> Offset
        {
            get
            {
                return dOffset;
            }
        }

        /// <summary>
        /// This method returns the gain factor for PIMS.
        /// </summary>
        public System.Collections.Generic.List<System.Double> Gain
        {
            get
            {
                return dGain;
            }
        }

        /// <summary>
        /// This method returns the bias factor for PIMS.
        /// </summary>
        public System.Collections.Generic.List<System.Double> Bias
        {
            get
            {
                return dBias;
            }
        }

        /// <summary>
        /// These setters replace the whole dictionary, so a caller may set it to null; Clone
        /// tolerates that on the source.
        /// </summary>
        public Dictionary<System.String, System.Double[]> BlendScale
        {
            get
            {
                return dBlendScale;
            }
            set
            {
                dBlendScale = value;
            }
        }

        public Dictionary<System.String, System.Double[]> BlendOffset
        {
            get
            {
                return dBlendOffset;
            }
            set
            {
                dBlendOffset = value;
            }
        }

        public Dictionary<System.String, System.Double[]> BlendGain
        {
            get
            {
                return dBlendGain;
            }
            set
            {
                dBlendGain = value;
            }
        }

        public Dictionary<System.String, System.Double[]> BlendBias
        {
            get
            {
                return dBlendBias;
            }
            set
            {
                dBlendBias = value;
            }
        }
    }
}
