/*
 * Holds one RFG row: identifying names, season, fuel type and property id, plus the property names
 * and numeric arrays that belong to it. The constructor sizes its arrays from the three counts and
 * copies the caller's arrays element by element, so at construction the object shares no array
 * instance with its caller. Clone reuses that constructor, which gives the copy its own arrays,
 * then duplicates the base PlantTag and table references. After construction every field is open
 * to setters, which store arrays as given and leave the counts unchecked against array lengths.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    [Serializable]
    public class PimsRFG: PimsGlobalObject
    {
        #region Properties
        String propName;
        String blendName;
        String period;
        int season;
        int nFuelType;
        int nPropId;
        int nInProps;
        int nOutProps;
        string[] properties;
        string[] origProperties;
        int nCoeffs;
        double[] coeffs;
        double[] lowerBounds;
        double[] upperBounds;
        double[] dScale;
        double[] dOffset;
        double[] dPropCalc;
        double[] dIndex;
        #endregion
        #region Methods
        /// <summary>
        /// Preconditions: props and origProps need at least nInProps + nOutProps entries, the six
        /// per-input arrays need at least nInProps, and Coeffs needs nCoeffs, else indexing throws.
        /// For example, nInProps = 3 and nOutProps = 1 give properties and origProperties length 4,
        /// while lowerBounds through dIndex get length 3, since those are sized by nInProps alone.
        /// </summary>
        public PimsRFG(String rowName, String propName, String blendName, int season, String period, int nFuelType, int nPropId, 
            int nInProps, int nOutProps, string[] props, string[] origProps, int nCoeffs, double[] Coeffs, double[] LowerBounds, 
            double[] UpperBounds, double[] Scale, double[] Offset, double[] PropCalc, double[] Index) : base(rowName)
        {
            this.propName = propName;
            this.period = period;
            this.blendName = blendName;
            this.season = season;
            this.nPropId = nPropId;
            this.nFuelType = nFuelType;
            this.nInProps = nInProps;
            this.nOutProps = nOutProps;
            this.nCoeffs = nCoeffs;
            // When the in and out counts sum to zero or less, every property and per-input array
            // stays null, so readers must test for null rather than for an empty array.
            if (nInProps+nOutProps > 0)
            {
                properties = new String[nInProps+nOutProps];
                origProperties = new String[nInProps+nOutProps];
                lowerBounds = new double[nInProps];
                upperBounds = new double[nInProps];
                dScale = new double[nInProps];
                dOffset = new double[nInProps];
                dPropCalc = new double[nInProps];
                dIndex = new double[nInProps];
                for(int i=0;i<nInProps+nOutProps;++i)
                {
                    properties[i] = props[i];
                    origProperties[i] = origProps[i];
                }
                for(int i=0;i<nInProps;++i)
                {
                    lowerBounds[i] = LowerBounds[i];
                    upperBounds[i] = UpperBounds[i];
                    dScale[i] = Scale[i];
                    dOffset[i] = Offset[i];
                    dPropCalc[i] = PropCalc[i];
                    dIndex[i] = Index[i];
                }
            }
            // Coefficients are copied separately from the property counts. With nCoeffs of zero or
            // less, coeffs stays null and the Coeffs argument is never read, so it may be null.
            if (nCoeffs > 0)
            {
                coeffs = new double[nCoeffs];         
                for (int i = 0; i < nCoeffs; ++i)
                {
                    coeffs[i] = Coeffs[i];
                }
            }

        }
        #endregion
         /// <summary>
        /// Clone this RFG object to a new object - 
        /// </summary>
        public PimsRFG Clone()
        {
            // The constructor copies these arrays, so the clone gets its own. This relies on the
            // stored counts not exceeding the current array lengths, since the count and array
            // setters are independent of each other.
            PimsRFG clonedItem = new PimsRFG(this.Name, propName, blendName, season, period, nFuelType, nPropId, 
            nInProps, nOutProps, properties, origProperties, nCoeffs, coeffs, lowerBounds, 
            upperBounds, dScale, dOffset, dPropCalc, dIndex);
            // String.Copy makes a distinct string instance. Table references are appended to the
            // clone's own TableReferenceList, which must therefore be non-null right after
            // construction.
            if (this.PlantTag != null)
            {
                clonedItem.PlantTag = String.Copy(this.PlantTag);
            }
            if (this.TableReferenceList != null)
            {
                foreach (String tableRef in this.TableReferenceList)
                {
                    clonedItem.TableReferenceList.Add(String.Copy(tableRef));
                }
            }
            return clonedItem;
        }

        #region Interfaces
        public String PropName
        {
            get { return propName; }
            set { propName = value; }
        }
        public String Period
        {
            get { return period; }
            set { period = value; }
        }
        public String BlendName
        {
            get { return blendName; }
            set { blendName = value; }
        }
        public int Season
        {
            get { return season; }
            set { season = value; }
        }
        public int FuelType
        {
            get { return nFuelType; }
            set { nFuelType = value; }
        }
        public int PropId
        {
            get { return nPropId; }
            set { nPropId = value; }
        }
        public int NumInProps
        {
            get { return nInProps; }
            set { nInProps = value; }
        }
        public int NumOutProps
        {
            get { return nOutProps; }
            set { nOutProps = value; }
        }
        public int NumCoeffs
        {
            get { return nCoeffs; }
            set { nCoeffs = value; }
        }
        /// <summary>
        /// This and the other array properties hand out and accept the live arrays, so a caller's
        /// edits change this object directly; only the constructor makes copies.
        /// </summary>
        public string[] Properties
        {
            get { return properties; }
            set { properties = value; }
        }
        public string[] OrigProperties
        {
            get { return origProperties; }
            set { origProperties = value; }
        }
        public double[] Coeffs
        {
            get { return coeffs; }
            set { coeffs = value; }
        }
        public double[] LowerBounds
        {
            get { return lowerBounds; }
            set { lowerBounds = value; }
        }
        public double[] UpperBounds
        {
            get { return upperBounds; }
            set { upperBounds = value; }
        }
        public double[] Scale
        {
            get { return dScale; }
            set { dScale = value; }
        }
        public double[] Offset
        {
            get { return dOffset; }
            set { dOffset = value; }
        }
        public double[] PropCalc
        {
            get { return dPropCalc; }
            set { dPropCalc = value; }
        }
        public double[] Index
        {
            get { return dIndex; }
            set { dIndex = value; }
        }
        #endregion
    }
}
