using System;
using System.Collections;
using System.Collections.Generic;
using SCDManagedWrapper;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.Delegates;
using SCDVisualization.SCDModel;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
  /// <summary>
  ///  The class that encapsulates the PIMS Specific Optimization Model.
  /// </summary>
  public class PimsSCDModel : CSCDModel
  {
    /// <summary>
    /// All lists start empty except microCutMids, which stays null until PrepareSCD builds it from
    /// the sorted FVTs; calling Configure before PrepareSCD therefore gives it no micro-cuts,
    /// crudes or qualities to send.
    /// </summary>
    public PimsSCDModel()
    {
      qualities = new List<PimsQuality>();
      crudes = new List<PimsMaterial>();
      microCutNames = new List<string>();
      microCutFVTs = new List<double>();
      lcuNames = new List<string>();
      cutNames = new List<string>();
      outputQualities = new List<string>();
    }

    #region Attributes
    /// <summary>
    /// Passed both to AddMicroCutSlateDefinition in Configure and to every AddCrudeDef call, which
    /// is how each crude is tied to the slate; Configure defines the slate before it adds any
    /// crude.
    /// </summary>
    private int microCutSlateID;              // microcut slate handle
    /// <summary>
    /// Receives the engine's handle for the output qualities set through the ref argument of
    /// CreateOutputVarSet, which is the last step of Configure.
    /// </summary>
    private int outputQualitiesSetID;         // OUTPUTQUALITIES Set handle

    /// <summary>
    /// Filled by PrepareSCD in the same order as the micro-cut property blocks it builds, the first
    /// entry being the ECP quality; PrepareSCD also widens each entry's ScdMin and ScdMax to cover
    /// the values it filled, and Configure turns each entry into a bounded property type
    /// definition.
    /// </summary>
    private List<PimsQuality> qualities;      // list of Qualities
    /// <summary>
    /// Holds each MICROCUT column material plus the alias materials created from CRDALLOC and
    /// CRDTANKS; Configure defines one engine crude per entry, sends assays only for columns whose
    /// material is listed, and uses Contains on it to tell crude feeds from cut feeds.
    /// </summary>
    private List<PimsMaterial> crudes;        // list of Crude and IP materials
    /// <summary>
    /// microCutNames, microCutFVTs and microCutMids are parallel lists with one entry per micro-cut
    /// in ascending FVT order; assay arrays sent to the engine and the micro-cut slate both use
    /// this index.
    /// </summary>
    private List<string> microCutNames;       // list of micro-cut names
    private List<double> microCutFVTs;        // list of micro-cut FBPs
    /// <summary>
    /// Entry 0 is the first FVT itself and each later entry is the midpoint of its FVT and the
    /// previous one, so FVTs 100, 200, 300 give 100, 150, 250; PrepareSCD interpolates and
    /// extrapolates quality values against these points.
    /// </summary>
    private List<double> microCutMids;        // list of micro-cut mid-percents
    /// <summary>
    /// Gets "S" plus the ATMDISTL column name for each column Configure defines in the engine; the
    /// cut step accepts only NCRDCUTS rows whose column is listed here.
    /// </summary>
    private List<string> lcuNames;            // list of LCU names
    /// <summary>
    /// Gets "S" plus the NCRDCUTS row name for each cut Configure adds; IsPoolCutName and the
    /// blended-stream step only use a cut as a source when its tag is listed here, so those steps
    /// must come after the cut step.
    /// </summary>
    private List<string> cutNames;            // list of cut names

    /// <summary>
    /// Each entry is a "Q" + quality + cut tag added as a product cut property in Configure; the
    /// whole list becomes the output variable set named by outputQualitiesSet.
    /// </summary>
    private List<string> outputQualities;     // list of output qualities
    private string outputQualitiesSet = "OutputQualitiesSet";       // OUTPUTQUALITIES Set Name
    #endregion Attributes

    #region Constants
    public const short OPEN_FORM_MODEL = 0;
    public const short CLOSED_FORM_MODEL = 1;
    public const short CLOSED_FORM_EXT_MODEL = 2;         // closed form with external variable

    private const short COLFEED_SRCTYPE_UNKNOWN = -1;
    /// <summary>
    /// These codes are passed as feed and mix source types to the engine: Configure uses CRDMIX
    /// when a column has more than one source, CRDFEED for a base crude, COLCUT for a column cut,
    /// and CRDSPLT when a source is shared and must go through a stream split.
    /// </summary>
    private const short COLFEED_SRCTYPE_CRDMIX = 0;       // bottom feed is a crude/component blend
    private const short COLFEED_SRCTYPE_COLCUT = 1;       // bottom feed is a cut from a Fractionator
    private const short COLFEED_SRCTYPE_CRDFEED = 2;      // bottom feed is a crude/component (e.g., pitch)
    private const short COLFEED_SRCTYPE_CRDSPLT = 3;      // bottom feed is a split of a crude/component (SCD 6.I)

    /// <summary>
    /// Configure defines analysis types T01 to T99, giving each the blend rule PROP_BLENDRULE_T01
    /// plus its offset, so T01 gets rule 6 and T99 gets rule 104.
    /// </summary>
    private const int PROP_TEMP_SIZE      = 99;           // temperature column name array size
    /// <summary>
    /// Blend rule codes passed to the engine with each property type; Configure uses VOL for
    /// volume-blended qualities and the volume key, WT for weight qualities and the weight key.
    /// </summary>
    private const int PROP_BLENDRULE_DONOTBLEND = 0;      // define the property blending rules 
    private const int PROP_BLENDRULE_WT   = 1;            // 
    private const int PROP_BLENDRULE_VOL  = 2;            // 
    private const int PROP_BLENDRULE_INDX = 3;            // 
    private const int PROP_BLENDRULE_SPECIAL = 4;         // 
    private const int PROP_BLENDRULE_INVERSE = 5;         // 
    private const int PROP_BLENDRULE_T01  = 6;            // T01 must coincide with the first name in the temperature column name array
    #endregion Constants

    #region Properties
    /// <summary>
    /// Returns the output qualities. 
    /// </summary>
    public List<string> OutputQualities
    {
      // Returns the list object itself rather than a copy, so callers see entries Configure adds
      // later and their own changes alter the instance list.
      get { return outputQualities; }
    }

    /// <summary>
    /// Returns the output qualities set name. 
    /// </summary>
    public string OutputQualitiesSetName
    {
      get { return outputQualitiesSet; }
    }

    #region XLP Wrapper

    /// <summary>
    /// Return the xlpManager from SCE.
    /// </summary>
    public XLPManager pXLP
    {
      // Reads the engine's XLP manager on each access; FindVariableObject checks it for null
      // before looking a name up.
      get { return _scdAccess.ScdXlpManager; }
    }

    /// <summary>
    /// Returns the SCD engine object of this model.
    /// </summary>
    public CSCDWrapper ScdWrapper
    {
      get { return _scdAccess; }
    }
    #endregion XLP Wrapper

    #endregion Properties

    #region Methods
    #region SCDM API Wrapper

    /// <summary>
    /// Set a model preference. 
    /// </summary>
    /// <param name="prefID"> IN - Preference that is being set. </param>
    /// <param name="prefVal"> IN - The new value for the preference.</param>
    /// <returns> Returns the success of adding the pair. </returns>
    public bool SetCrudeMdlPreference(string prefID, string prefVal)
    {
      // Every wrapper in this region treats engine status 0 as success and maps any other status
      // to false, dropping the code, so a caller learns only that the step failed; Configure
      // builds its own errMsg from which call failed.
      int status = _scdAccess.SetCrudeMdlPreference(prefID, prefVal);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Add a property type definition and its blending rule.             
    /// </summary>
    /// <param name="propName">IN - Property type name.</param>
    /// <param name="blendRule">IN - Property type blending rule.</param>
    /// <param name="canBeNeg">IN - Property values can be negative.</param>
    /// <returns> Returns the success of adding the property. </returns>
    public bool AddPropertyTypeDef(string propName, int blendRule, bool canBeNeg)
    {
      // Configure uses this overload for the volume and weight keys with canBeNeg false, so those
      // two properties may not take negative values.
      int status = _scdAccess.AddPropertyTypeDefinition(propName, blendRule, canBeNeg);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Add a property type definition and its blending rule.             
    /// </summary>
    /// <param name="propName">IN - Property type name.</param>
    /// <param name="blendRule">IN - Property type blending rule.</param>
    /// <param name="minVal">IN - Minimum property value.</param>
    /// <param name="maxVal">IN - Maximum property value.</param>
    /// <returns> Returns the success of adding the property. </returns>
    public bool AddPropertyTypeDef(string propName, int blendRule, double minVal, double maxVal)
    {
      // Configure passes each quality's ScdMin and ScdMax after widening them by 1 percent, so the
      // engine's property bounds enclose every value PrepareSCD filled in.
      int status = _scdAccess.AddPropertyTypeDefinition2(propName, blendRule, minVal, maxVal);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Add a analysis type definition.        
    /// </summary>
    /// <param name="propName">IN - Analysis type name.</param>
    /// <param name="blendRule">IN - Analysis type blending rule.</param>
    /// <param name="canBeNeg">IN - Analysis values can be negative.</param>
    /// <returns> Returns the success of adding the analysis. </returns>
    public bool AddAnalysisTypeDef(string propName, int blendRule, bool canBeNeg)
    {
      // Configure calls this for each of T01 to T99 with canBeNeg true and a blend rule that rises
      // with the temperature index.
      int status = _scdAccess.AddAnalysisTypeDefinition(propName, blendRule, canBeNeg);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Add a crude definition.       
    /// </summary>
    /// <param name="crudeName">IN - Name of the crude.</param>
    /// <returns> Returns the success of adding the crude. </returns>
    public bool AddCrudeDef(string crudeName)
    {
      // The crude is defined against microCutSlateID, so the slate must already exist; Configure
      // defines the slate and adds all micro-cuts before it calls this for any crude.
      int status = _scdAccess.AddCrudeDefinition(crudeName, microCutSlateID);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Set assay property values for a crude.          
    /// </summary>
    /// <param name="crudeName">IN - Name of the crude.</param>
    /// <param name="propName">IN - Property name.</param>
    /// <param name="valArray">IN - Double array of micro-cut yields/properties.</param>
    /// <returns> Returns the success of setting the crude property. </returns>
    public bool AddCrudeAssayProperty(string crudeName, string propName, double[] valArray)
    {
      // valArray is indexed by micro-cut position in microCutNames; Configure clears it between
      // properties, so a micro-cut with no value for the property is sent as 0.
      int status = _scdAccess.AddCrudeAssayProperty(crudeName, propName, valArray);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Add a crude feed definition. 
    /// </summary>
    /// <param name="crudeFeedName">IN - Name of the crude feed.</param>
    /// <param name="crudeTypeName">IN - Name of the crudeassay.</param>
    /// <returns> Returns the success of adding the crude feed. </returns>
    public bool AddCrudeFeedDef(string crudeFeedName, string crudeTypeName)
    {
      // Configure names each feed "S" + column + material and passes the material as the assay
      // name, then sets a feed rate estimate for it.
      int status = _scdAccess.AddCrudeFeedDefinition(crudeFeedName, crudeTypeName);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Add a crude mix definition.
    /// </summary>
    /// <param name="sCrudeMixName">IN - Name of the crude mix.</param>
    /// <returns> Returns the success of adding the crude mix. </returns>
    public bool AddCrudeMixDef(string sCrudeMixName)
    {
      // Configure names mixes "CHARGE" + "S" + column and creates one only when a column has more
      // than one source.
      int status = _scdAccess.AddCrudeMixDefinition(sCrudeMixName);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Attach a bottom feed source to a column.               
    /// </summary>
    /// <param name="colName">IN - Name of column.</param>
    /// <param name="feedSourceName">IN - Name of crude feed. </param>
    /// <param name="feedSourceType">IN - Type of bottom feed.</param>
    /// <returns> Returns the success of adding the feed source. </returns>
    public bool AddColumnBottomFeedSource(string colName, string feedSourceName,
      short feedSourceType)
    {
      // feedSourceType is one of the COLFEED_SRCTYPE codes; when it is CRDMIX, feedSourceName must
      // be a mix already created with AddCrudeMixDef.
      int status = _scdAccess.AddColumnBottomFeedSource(colName,
        feedSourceName, feedSourceType);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Attach a crude source to a crude/component mix.  
    /// </summary>
    /// <param name="crudeMixName">IN - Name of the crude mix.</param>
    /// <param name="mixSourceName">IN - Name of crude. </param>
    /// <param name="mixSourceType">IN - Type of the crude source.</param>
    /// <returns> Returns the success of adding the mix source. </returns>
    public bool AddCrudeMixSource(string crudeMixName, string mixSourceName,
      short mixSourceType)
    {
      // Configure adds each source of a column's mix right after creating the mix and attaching it
      // as that column's bottom feed.
      int status = _scdAccess.AddCrudeMixSource(crudeMixName,
        mixSourceName, mixSourceType);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Add the designation of a single, contiguous cut of crude oil. 
    /// </summary>
    /// <param name="colName">IN - Name of Column.</param>
    /// <param name="cutName">IN - Name of Product.</param>
    /// <param name="ecpName">IN - name of the internal ECP design spec. </param>
    /// <param name="ecpDefault">IN - Default ECP for ECPEST.</param>
    /// <param name="ecpOffset">IN - ECP offset for ECPINT.</param>
    /// <param name="siTop">IN - Summer TBP cut temperature (F) for SITOP.</param>
    /// <param name="siBot">IN - Summer TBP cut temperature (F) for SIBOT.</param>
    /// <returns> Returns the success of adding the product cut. </returns>
    public bool AddColumnProductCut(string colName, string cutName, string ecpName,
      double ecpDefault, double ecpOffset, double siTop, double siBot)
    {
      // Calls the engine's second product-cut variant; Configure passes an empty ecpName for the
      // first product cut of each column and "Q" + "ECP" + material for later ones.
      int status = _scdAccess.AddColumnProductCut2(colName, cutName, ecpName,
        ecpDefault, ecpOffset, siTop, siBot);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Set the allowable temperature (ECP) bounds for a cut. 
    /// </summary>
    /// <param name="cutName">IN - material cut name.</param>
    /// <param name="ecpMin">IN - Minimum ECP bound.</param>
    /// <param name="ecpMax">IN - Maximum ECP bound.</param>
    /// <param name="ecpStepBnd">IN - ECP step bound.</param>
    /// <returns> Returns the success of setting the temperature bounds. </returns>
    public bool SetPropertyCutECPBounds(string cutName, double ecpMin, double ecpMax,
      double ecpStepBnd)
    {
      // Configure passes the ECPMIN and ECPMAX values of the NCRDCUTS row and the model's
      // SCD_TestRun_EcpStepBound setting as the step bound.
      int status = _scdAccess.SetPropertyCutECPBounds(cutName, ecpMin, ecpMax, ecpStepBnd);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Add a StreamSplit.
    /// </summary>
    /// <param name="splitName">IN - Splitter name.</param>
    /// <param name="nProd">IN - Number of Products.</param>
    /// <param name="sourceName">IN - Source name.</param>
    /// <param name="nSourceType">IN - Integer representing source type.</param>
    /// <param name="bExternal">IN - Boolean for external variable.</param>
    /// <returns> Returns the success of adding the stream split. </returns>
    public bool AddStreamSplit(string splitName, int nProd, string sourceName, 
      int nSourceType, bool bExternal)
    {
      // nProd is the number of split products; Configure follows this with
      // SetStreamSplitFractionEstimates and SetStreamSplitProdName for each product index from 1
      // to nProd.
      int status = _scdAccess.AddStreamSplit(splitName, nProd, sourceName, nSourceType, bExternal);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Set fraction estimates for an index of a split. 
    /// </summary>
    /// <param name="splitName">IN - Splitter name.</param>
    /// <param name="nProd">IN - Index of product in splitter.</param>
    /// <param name="dFrac">IN - Fraction estimate.</param>
    /// <param name="loBnd">IN - Lower Bound.</param>
    /// <param name="upBnd">IN - Upper Bound.</param>
    /// <param name="bVary">IN - Vary fraction.</param>
    /// <returns> Returns the success of setting the split fraction. </returns>
    public bool SetStreamSplitFractionEstimates(string splitName, int nProd,
      double dFrac, double loBnd, double upBnd, bool bVary)
    {
      // Configure gives each of n products the estimate 1/n, bounds 0 to 1 and bVary true, so 3
      // products start at about 0.333 each.
      int status = _scdAccess.SetStreamSplitFractionEstimates2(splitName, nProd,
        dFrac, loBnd, upBnd, bVary);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Set stream split product name. 
    /// </summary>
    /// <param name="splitName">IN - Splitter name.</param>
    /// <param name="nProd">IN - Index of split product.</param>
    /// <param name="prodName">IN - Product name.</param>
    /// <param name="publicName">IN - Product number.</param>
    /// <returns> Returns the success of setting the stream product name. </returns>
    public bool SetStreamSplitProdName(string splitName, int nProd, string prodName, string publicName)
    {
      // Configure passes the same string as prodName and publicName, using the alias name of the
      // column that receives this share.
      int status = _scdAccess.SetStreamSplitProdName(splitName, nProd, prodName, publicName);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Add material property to a product cut for inventory reconciliation with PIMS.
    /// </summary>
    /// <param name="prodName">IN - Product name.</param>
    /// <param name="propName">IN - Material property name.</param>
    /// <param name="cutPropTag">IN - Product cut property tag.</param>
    /// <param name="loBnd">IN - Low Bound.</param>
    /// <param name="upBnd">IN - Upper Bound.</param>
    /// <returns> Returns the success of adding the product cut property. </returns>
    public bool AddProductCutProp(string prodName, string propName, string cutPropTag,
      double loBnd, double upBnd)
    {
      // cutPropTag is the tag the engine reports the value under; Configure builds it as "Q" +
      // quality + cut and, in the blended-stream step, also collects it into outputQualities.
      int status = _scdAccess.AddProductCutProperty(prodName, propName, cutPropTag,
        loBnd, upBnd);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Define a event set for output variables.               
    /// </summary>
    /// <param name="setTag">IN - Unambiguous name of set.</param>
    /// <param name="nSetSize">IN - Number of variable names in outputNames list.</param>
    /// <param name="outputNames">IN - String Array of variable names.</param>
    /// <param name="setHandle">OUT - Unique handle of resulting set.</param>
    /// <returns> Returns the success of creating the outputvariableset. </returns>
    public bool CreateOutputVarSet(string setTag, int nSetSize, List<string> outputNames,
      ref int setHandle)
    {
      // Copies the list into the string array the engine call takes; Configure passes
      // outputNames.Count as nSetSize, so the count and the array length agree.
      int i = 0;
      string[] locoutputNames = new string[outputNames.Count];
      foreach (string output in outputNames)
      {
        locoutputNames[i++] = output;
      }
      int status = _scdAccess.CreateOutputVariableSet(setTag, nSetSize,
        locoutputNames, ref setHandle);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Retrieve output variable set values.    
    /// </summary>
    /// <param name="setName">IN - OutputVariableSet Name.</param>
    /// <param name="outputVals">OUT - Double array of values associated with setHandle.</param>
    /// <returns> Returns the success of retrieving the output variable set values. </returns>
    public bool RetrieveOutputVariableSetValues(string setName, out double[] outputVals)
    {
      // Looks the set up by name rather than by the handle stored in outputQualitiesSetID.
      int status = _scdAccess.RetrieveOutputVariableSetValues(setName, out outputVals);
      if (status == 0)
        return true;
      return false;
    }
    #endregion SCDM API Wrapper
    #region User Defined


    /// <summary>
    /// Returns the dimensions of a closed form model.     
    /// </summary>
    /// <param name="nIndVar">OUT - Dimension of external input variables.</param>
    /// <param name="nDepVar">OUT - Dimension of external output variables.</param>
    /// <param name="nEqn">OUT - Number of constraints.</param>
    /// <param name="nNZ">OUT - Number of nonzero coefficients.</param>
    /// <returns> Returns the success of getting the closedformdimensions. </returns>
    public bool GetClosedFormDimensions(out int nIndVar, out int nDepVar, out int nEqn,
      out int nNZ)
    {
      // Call this first: the nIndVar and nDepVar it returns are the dimensions the name, bound and
      // value getters below take as input.
      int status = _scdAccess.GetClosedFormDimensions(out nIndVar, out nDepVar, out nEqn,
        out nNZ);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Returns input variable names defined for a closed form. 
    /// </summary>
    /// <param name="nIndVar">IN - Dimension of external input variables.</param>
    /// <param name="inputNames">OUT - Name of the input variables.</param>
    /// <returns> Returns the success of getting the closed form input variable names. </returns>
    public bool GetClosedFormInputVarNames(int nIndVar, out string[] inputNames)
    {
      int status = _scdAccess.GetClosedFormInputVarNames(nIndVar, out inputNames);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Returns the minimum input variable values for current closed form. 
    /// </summary>
    /// <param name="nIndVar">IN - Dimension of external input variables.</param>
    /// <param name="inMinValues">OUT - Minimum input variables values.</param>
    /// <returns> Returns the success of getting the minimum input variable values for a closed form. </returns>
    public bool GetClosedFormInputVarMinValues(int nIndVar, out double[] inMinValues)
    {
      int status = _scdAccess.GetClosedFormInputVarMinValues(nIndVar, out inMinValues);
      if (status == 0)
        return true;
      return false;
    }


    /// <summary>
    /// Returns the maximum input variable values for current closed form. 
    /// </summary>
    /// <param name="nIndVar">IN - Dimension of external input variables.</param>
    /// <param name="inMaxValues">OUT - Maximum input variables values.</param>
    /// <returns> Returns the success of getting the maximum input variable values for a closed form. </returns>
    public bool GetClosedFormInputVarMaxValues(int nIndVar, out double[] inMaxValues)
    {
      int status = _scdAccess.GetClosedFormInputVarMaxValues(nIndVar, out inMaxValues);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Get the current values of input variables for a closed form. 
    /// </summary>
    /// <param name="nIndVar">IN - Dimension of external input variables.</param>
    /// <param name="inValues">OUT - Double array of input variable values.</param>
    /// <returns> Returns the success of getting the closed form input variable values. </returns>
    public bool GetClosedFormInputVarValues(int nIndVar, out double[] inValues)
    {
      int status = _scdAccess.GetClosedFormInputVarValues(nIndVar, out inValues);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Returns output variable names defined for a closed form. 
    /// </summary>
    /// <param name="nDepVar">IN - Dimension of external output variables.</param>
    /// <param name="outputNames">OUT - Name of the output variables.</param>
    /// <returns> Returns the success of getting the closed form output variable names. </returns>
    public bool GetClosedFormOutputVarNames(int nDepVar, out string[] outputNames)
    {
      int status = _scdAccess.GetClosedFormOutputVarNames(nDepVar, out outputNames);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Returns minimum output variable values defined for a closed form. 
    /// </summary>
    /// <param name="nDepVar">IN - Dimension of external output variables.</param>
    /// <param name="outMinValues">OUT - Minimum output variable values.</param>
    /// <returns> Returns the success of getting the closed form output variable minimum values. </returns>
    public bool GetClosedFormOutputVarMinValues(int nDepVar, out double[] outMinValues)
    {
      int status = _scdAccess.GetClosedFormOutputVarMinValues(nDepVar, out outMinValues);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Returns maximum output variable values defined for a closed form. 
    /// </summary>
    /// <param name="nDepVar">IN - Dimension of external output variables.</param>
    /// <param name="outMaxValues">OUT - Maximum output variable values.</param>
    /// <returns> Returns the success of getting the closed form output variable maximum values. </returns>
    public bool GetClosedFormOutputVarMaxValues(int nDepVar, out double[] outMaxValues)
    {
      int status = _scdAccess.GetClosedFormOutputVarMaxValues(nDepVar, out outMaxValues);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Get the current values of output variables for a closed form. 
    /// </summary>
    /// <param name="nDepVar">IN - Dimension of external output variables.</param>
    /// <param name="outValues">OUT - Double array of output variable values.</param>
    /// <returns> Returns the success of getting the closed form output variable values. </returns>
    public bool GetClosedFormOutputVarValues(int nDepVar, out double[] outValues)
    {
      int status = _scdAccess.GetClosedFormOutputVarValues(nDepVar, out outValues);
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Process the configuration previously specified.   
    /// </summary>
    /// <returns> Returns the status of processing the configuration. </returns>
    public int ProcessConfiguration()
    {
      // Unlike the other wrappers, this returns the engine status unchanged, so 0 means success
      // and callers must test the number.
      return _scdAccess.ProcessConfiguration();
    }

    /// <summary>
    /// Generate a matrix from internal data structures.          
    /// </summary>
    /// <returns> Returns the success of the XLP generation. </returns>
    public bool GenerateXLPMatrix()
    {
      // Variable sets are synchronized with the engine only after a successful generation; on
      // failure the method returns false without touching them.
      int status = _scdAccess.GenerateXLPMatrix();
      if (status == 0)
      {
        _scdAccess.SynchronizeVariableSets();
        return true;
      }
      return false;
    }

    ///<summary>
    /// Generate a persistable .XLP file containing all of the Runtime matrix information and the required session descriptors to rehydrate an .SCD file.
    ///  When used in conjunction with the GetClosedFormXXX.. APIs, the strFile can be made available to the XSLP RuntimeServer, to perform XSLP optimization.
    /// </summary>   
    /// <param name="strFile">The full path and file name of the .XLP file to create</param>
    /// 
    /// <returns>Returns true in case of success and false in case of error</returns>
    public bool GeneratePersistAsXLPFile(string strFile)
    {
      // strFile is handed straight to the engine, which writes the file; the result only says
      // whether the engine reported status 0.
      int status = _scdAccess.GeneratePersistAsXLPFile(strFile);
      if (status == 0)
        return true;
      return false;
    }
    #endregion User Defined

    internal void ReInitialize()
    {
      // Forwards to the engine's variable reinitialization; the lists held on this instance are
      // left as they are.
      _scdAccess.ReInitializeModelVariables();
    }

    /// <summary>
    /// Append this into main model
    /// </summary>
    /// <param name="mainXLP">Main model XLPManager</param>
    /// <param name="strTag">Unique qualifier for this submodel</param>
    /// <returns>true if successfull, false on error</returns>
    public bool AugmentXLP(XLPManager mainXLP, string strTag)
    {
      // Appends this model's engine matrix into mainXLP, qualifying its names with strTag; the
      // third argument is passed as an empty string.
      int iStatusOut = mainXLP.AppendFromXLP(_scdAccess.ScdXlpManager, strTag, "");

      return (iStatusOut == 0);
    }

    internal XLPVariable FindVariableObject(string strName)
    {
      // Returns null without any lookup when the engine has no XLP manager; otherwise the result
      // is whatever that manager's FindVariableObject returns.
      XLPVariable varObj = null;
      if (_scdAccess.ScdXlpManager != null)
      {
        varObj = _scdAccess.ScdXlpManager.FindVariableObject(strName);
      }
      return varObj;
    }

    #region SCD configuration
    /// <summary>
    /// Write a SCD file of the model. 
    /// </summary>
    /// <param name="fileName"></param>
    public bool SaveSCD(string fileName)
    {
      // Writes the engine's full configuration to fileName, so the file reflects whatever
      // Configure has sent to the engine so far.
      int status = _scdAccess.PersistFullConfiguration(fileName);

      return (status == 0);
    }

    /// <summary>
    /// Convert PIMS data to form that will populate SCD model.  Returns true if serious data error exists.
    /// </summary>
    /// <param name="pimsModel"></param>
    internal bool PrepareSCD(PimsModel pimsModel, bool bTestrun, NotifyMessageDelegate NotifyMessage)
    {
      // Works through the tables in a fixed order: merge and filter inputs, derive extra MICROCUT
      // rows and columns, rebuild MICROCUT in FVT order and fill quality gaps, add alias crudes,
      // check cuts and pools, build the crude and pool submodels, estimate ECPEST and, for test
      // runs, reconstitute blends from TESTRUN. Early checks set badSCD and continue so every
      // problem in a group is reported; from the pool checks on, the method returns as soon as a
      // group has failed.
      bool badSCD = false;
      string s;
      string tableName;
      string rowOrColName;

      // These are the model's own table objects, so every change below alters pimsModel itself and
      // is what Configure later reads.
      PimsTable t_MICROCUT = pimsModel.MICROCUT;
      PimsTable t_ATMDISTL = pimsModel.ATMDISTL;
      PimsTable t_VACDISTL = pimsModel.VACDISTL;
      PimsTable t_NCRDCUTS = pimsModel.NCRDCUTS;
      PimsTable t_NCUTPOOL = pimsModel.NCUTPOOL;
      PimsTable t_NCRDROWS = pimsModel.NCRDROWS;
      PimsTable t_TESTRUN = pimsModel.TESTRUN;
      PimsTable t_CRDDISTL = pimsModel.CRDDISTL;
      PimsTable t_CRDPOOLS = pimsModel.CRDPOOLS;
      PimsTable t_PGUESS = pimsModel.PGUESS;
      PimsTable t_SCALE = pimsModel.SCALE;
      PimsTable t_CRDBLEND = pimsModel.CRDBLEND;

      // Makes sure SCALE has its min and max columns before the quality limits are read from it
      // further down.
      PimsTableColumn c_MIN = t_SCALE.AddColumn(PimsModel.SHORT_MIN);
      PimsTableColumn c_MAX = t_SCALE.AddColumn(PimsModel.SHORT_MAX);

      // volWtKey names the yield rows: Keys[42] on a volume basis, Keys[45] on a weight basis;
      // haveVol and haveWt record the same choice for the basis conversion in the CRDBLEND step.
      string volWtKey = pimsModel.Keys[42];           // key to use to compute yeilds volume or weight basis
      bool haveVol = true;
      bool haveWt = false;
      if (pimsModel.Settings.VolumeBasis == false)
      {
        volWtKey = pimsModel.Keys[45];
        haveVol = false;
        haveWt = true;
      }
      // Number of micro-cuts to extrapolate linearly beyond a quality's data on each side; 0 gives
      // flat fill only and a negative value leaves cuts outside the data unfilled.
      int extrapolate = pimsModel.Settings.Extrapolate;

      // add TBPPLOT interval data from diustillation curves      
      tableName = "VACDISTL";
      // These names appear only in the IDS_E679 messages.
      string assayTable = "ATMDISTL";
      string crdTableName = "CRDDISTL";

      try
      {
        // Each VACDISTL column is copied into ATMDISTL as a new column, value by value, adding any
        // row ATMDISTL lacks with VACDISTL's name and text; a column name already present in
        // ATMDISTL is reported and not merged.
        if (pimsModel.HaveTable(t_VACDISTL.TableName) == true)
        {
          foreach (PimsTableColumn c in t_VACDISTL.Columns)
          {
            if (t_ATMDISTL.Columns[c.Name] != null)
            {
              PimsMessage message = new PimsMessage("IDS_E679", new string[0], "", "", new string[] { c.Name, tableName, assayTable });
              PimsSession.Singleton.PimsMessages.Add(message);
              badSCD = true;
            }
            else
            {
              PimsTableColumn newcol = t_ATMDISTL.AddColumn(c.Name);
              foreach (PimsTableRow r in t_VACDISTL.Rows)
              {
                double v = r[c];
                // Missing entries are skipped so that only rows with real data are created in
                // ATMDISTL.
                if (v == PimsModel.NOVALUE) continue;
                PimsTableRow newrow = t_ATMDISTL.Rows[r.Name];
                if (newrow == null)
                {
                  string name = r.Name;
                  string desc = r.Text;
                  newrow = t_ATMDISTL.AddRow(name, desc);
                }
                newrow[newcol] = v;
              }
            }
          }
        }
        // build tagsii in ATMDISTL
        t_ATMDISTL.ParseRowColTags();

        // With ATMDISTL merged and its tags parsed just above, a crude unit name that is also an
        // ATMDISTL column is reported with the same message as a VACDISTL clash and marks the data
        // bad.
        foreach (PimsCrudeUnit uni in pimsModel.Tags.CrudeUnitTagList)
        {
          if (t_ATMDISTL.Columns[uni.Name] != null)
          {
            PimsMessage message = new PimsMessage("IDS_E679", new string[0], "", "", new string[] { uni.Name, crdTableName, assayTable });
            PimsSession.Singleton.PimsMessages.Add(message);
            badSCD = true;
          }
        }
      
        // For a test run only components named in TESTRUN are kept: the first field of every
        // TESTRUN row that has a second field is collected, and NCRDCUTS rows, NCUTPOOL rows and
        // ATMDISTL columns not in that set are removed. Rows and columns are marked first and
        // cleared after each loop, so no collection changes while it is being enumerated.
        if (bTestrun)
        {
          // get any components from testrun
          List<string> components = new List<string>();
          foreach (PimsTableRow r in t_TESTRUN.Rows)
          {
            if (r.Field[1] != null)
            {
              rowOrColName = r.Field[0];
              if (!components.Contains(rowOrColName))
              {
                components.Add(rowOrColName);
              }
            }
          }

          foreach (PimsTableRow r in t_NCRDCUTS.Rows)
          {
            if (!components.Contains(r.Field[0]))
              r.MarkRowForDelete = true;
          }
          t_NCRDCUTS.ClearDeletedRows();

          foreach (PimsTableRow r in t_NCUTPOOL.Rows)
          {
            if (!components.Contains(r.Field[0]))
              r.MarkRowForDelete = true;
          }
          t_NCUTPOOL.ClearDeletedRows();

          foreach (PimsTableColumn c in t_ATMDISTL.Columns)
          {
            if (!components.Contains(c.Name))
              c.MarkColForDelete = true;
          }
          t_ATMDISTL.ClearDeletedRowsAndColumns();
        }

        // Without extended tags, MICROCUT column names longer than three characters are cut to
        // their first three. Each such column is warned about and dropped, its values moving to
        // the shortened column; when two names shorten to the same key, or the key already exists,
        // an error is also reported and only the first column with that key is copied. ABC1 and
        // ABC2 both give ABC, and only ABC1's values are kept.
        if (pimsModel.MainModel.Settings.ExtendedTags == false)
        {
          Dictionary<String, PimsTableColumn> dict = new Dictionary<string, PimsTableColumn>();
          // Undecorate cut assay tags 
          foreach (PimsTableColumn col in t_MICROCUT.Columns)
          {
            if (col.Name.Length > 3)
            {
              PimsMessage message = new PimsMessage("IDS_W741_2", new string[0], "", "", new string[] { col.Name, t_MICROCUT.TableName });
              PimsSession.Singleton.PimsMessages.Add(message);
              string key = col.Name.Substring(0, 3);
              col.MarkColForDelete = true;
              if ((t_MICROCUT.Columns[key] != null) || (dict.ContainsKey(key) == true))
              {
                message = new PimsMessage("IDS_E688_3", new string[0], "", "", new string[] { col.Name, t_MICROCUT.TableName });
                PimsSession.Singleton.PimsMessages.Add(message);
              }
              if (dict.ContainsKey(key) == false)
                dict.Add(key, col);
            }
          }
          PimsTableColumn c = null;
          foreach (string key in dict.Keys)
          {
            PimsTableColumn newcol = t_MICROCUT.AddColumn(key);
            dict.TryGetValue(key, out c);
            // Only entries that hold a value are copied, so values already in the shortened column
            // stay where the long column had none.
            foreach (PimsTableRow r in c.SparseRowEntries)
            {
              if (r[c] != PimsModel.NOVALUE)
                r[newcol] = r[c];
            }
          }
          t_MICROCUT.ClearDeletedColumns();

        }

        // A MICROCUT column survives only if some ATMDISTL EST row whose second field names it
        // holds a value in at least one ATMDISTL column; crudes that no distillation estimate
        // refers to are dropped here.
        foreach (PimsTableColumn c in t_MICROCUT.Columns)
        {
          bool haveData = false;
          foreach (PimsTableRow r in t_ATMDISTL.Rows)
          {
            if (r.Field[0] != "EST")
              continue;
            if (r.Field[1] != c.Name) continue;
            {
              foreach (PimsTableColumn d in t_ATMDISTL.Columns)
              {
                if (r[d] != PimsModel.NOVALUE)
                  haveData = true;
              }
            }
          }
          if (haveData == false)
            c.MarkColForDelete = true;
        }
        t_MICROCUT.ClearDeletedColumns();

        // A MICROCUT value is flagged when its magnitude is below either this model's ADSMALL or
        // the main model's; with ADSMALL 1e-6 a value of 5e-7 is warned about, and it is set to 0
        // only when either model has REPLACEADSMALL on.
        double ADsmall = pimsModel.Settings.ADSMALL;
        double ADsmall_new;
        ADsmall_new = pimsModel.MainModel.Settings.ADSMALL;

        // remove small values from input tables
        foreach (PimsTableRow r in t_MICROCUT.Rows)
        {
          foreach (PimsTableColumn c in r.SparseColumnEntries)
          {
            if (System.Math.Abs(r[c]) < ADsmall || System.Math.Abs(r[c]) < ADsmall_new)
            {
              PimsMessage message = new PimsMessage("IDS_W914", new string[] { t_MICROCUT.TableName }, r.Name,
                c.Name, new string[] { r.Name, c.Name, (r[c]).ToString("G4"), t_MICROCUT.TableName });
              PimsSession.Singleton.PimsMessages.Add(message);
              if (pimsModel.Settings.REPLACEADSMALL == true || pimsModel.MainModel.Settings.REPLACEADSMALL == true)
                r[c] = 0.0;
            }
          }
        }

        // On a weight basis each cut needs an SPV row: one is added for every I SPG row that lacks
        // it, and tags are parsed again so the new rows have Field parts before they are filled.
        if (pimsModel.Settings.VolumeBasis == false)
        {
          // WEIGHTS ARE BASIS
          // need to add SPV rows to MICROCUT
          ArrayList names = new ArrayList();
          foreach (PimsTableRow r in t_MICROCUT.Rows)
          {
            if (r.Field[0] != "I") continue;
            if (r.Field[1] != "SPG") continue;
            {
              tableName = pimsModel.nameConcat("I", "SPV", r.Field[2]);
              if (t_MICROCUT.Rows[tableName] == null)
                names.Add(tableName);
            }
          }
          foreach (string name in names)
            t_MICROCUT.AddRow(name);
          t_MICROCUT.ParseRowColTags();
          foreach (PimsTableRow r in t_MICROCUT.Rows)
          {
            if (r.Field[0] != "I") continue;
            if (r.Field[1] != "SPV") continue;
            {
              {
                // Only empty SPV entries are filled, with 1 divided by the same cut's SPG; an SPG
                // of 0.85 gives about 1.176, while a missing or zero SPG leaves the entry empty.
                if (r.Text == "")
                  r.Text = "SPV of cut " + r.Field[2];
                tableName = pimsModel.nameConcat("I", "SPG", r.Field[2]);
                PimsTableRow oldRow = t_MICROCUT.Rows[tableName];
                foreach (PimsTableColumn c in t_MICROCUT.Columns)
                {
                  if (r[c] == PimsModel.NOVALUE)
                  {
                    double oldVal = t_MICROCUT[oldRow, c];
                    if (oldVal != PimsModel.NOVALUE && oldVal != 0)
                      r[c] = 1.0 / oldVal;
                  }
                }
              }
            }
          }
        }
        //
        // populate FVT and SPG if testrun
        // bTestrun    
        if (bTestrun == true)
        {
          foreach (PimsTableRow r in t_MICROCUT.Rows)
          {
            if (r.Field[0] != "I") continue;
            if (r.Field[1] == "FVT" || r.Field[1] == "SPG" || r.Field[1] == "SPV") continue;
            {
              rowOrColName = r.Field[1];
              if ((t_TESTRUN.Columns[rowOrColName] == null))
                r.MarkRowForDelete = true;
            }
          }
          t_MICROCUT.ClearDeletedRows();

          foreach (PimsTableColumn c in t_PGUESS.Columns)
          {
            if (c.Name == "SPG" || c.Name == "SPV" || c.Name == "TEXT") continue;
            if (t_TESTRUN.Columns[c.Name] == null)
            {
              c.MarkColForDelete = true;
            }
          }
          t_PGUESS.ClearDeletedColumns();
        }

        // create indexes   
        PimsTable tt_INDEX = pimsModel.INDEX;

        // cut-based property indices
        if (pimsModel.Tags.QualityIndexList.Count > 0 || pimsModel.Tags.PropCalcTagList.Count > 0)
        {
          // Derived index rows are built only when the model has quality indices or property
          // calculators; values are computed per crude column and per cut.
          double vv = 0;
          double ff, f;
          string prop;
          string arg2;
          string newName;
          PimsTableRow row;
          PimsTableRow row2;

          // property calculator indices
          // if a property is not a product property and there are index/range correlations, calculate quality index
          ArrayList values = new ArrayList();
          foreach (PimsPropertyCalculator pc in pimsModel.Tags.PropCalcTagList)
          {
            arg2 = pc.Name;

            // find out whether there is any index correlation that has this property

            bool isIndexProduct = false;
            foreach (PimsABMLCorrelation corr in pimsModel.Tags.ABMLCorrTagList)
            {
              if (corr.IsIndexCorrelation == false)
              {
                for (int j = 0; j < corr.nOutProps; j++)
                {
                  if (corr.OutProps[j] == arg2)
                  {
                    isIndexProduct = true;
                    break;
                  }
                }
                if (isIndexProduct == true)
                  break;
              }
            }
            if (isIndexProduct == false)
            {
              // if it is not a product property, calculated it here to be consumed by other indexes.
              // Otherwise leave the calculation to index correlations.
              System.Collections.ArrayList CutNames = new System.Collections.ArrayList();
              for (int i = 0; i < pc.NArgs; i++)
              {
                arg2 = pc.StrArgs[i];
                foreach (PimsTableRow r in t_MICROCUT.Rows)
                {
                  if ((string)r.Quality == arg2)
                    CutNames.Add(r.Name);
                }
              }
              row = null;
              foreach (string name in CutNames)
              {
                row = t_MICROCUT.Rows[name];
                bool actualValue = false;
                prop = pimsModel.nameConcat("I", arg2, row.Field[2]);
                row2 = t_MICROCUT.AddRow(prop);
                if (row2.Text == "")
                  row2.Text = "Index for Quality " + arg2;

                PimsMessage msg = null;
                foreach (PimsTableColumn c in t_MICROCUT.Columns)
                {
                  ff = row[c];
                  f = row2[c];
                  values.Clear();
                  // For each crude column where the source cut row has a value, the argument
                  // values for the same cut are gathered; out-of-range arguments give IDS_W195, a
                  // missing argument row gives IDS_W196, and a message whose text equals the one
                  // just added is not added again.
                  if (ff != PimsModel.NOVALUE)
                  {
                    for (int k = 0; k < pc.NArgs; k++)
                    {
                      prop = pimsModel.nameConcat("I", pc.StrArgs[k], row.Field[2]);
                      PimsTableRow tempR = t_MICROCUT.Rows[prop];
                      if (tempR != null)
                      {
                        double val = tempR[c];
                        if (val != PimsModel.NOVALUE)
                        {
                          values.Add(tempR[c]);
                          if ((pc.StartRanges[k] != PimsModel.NOVALUE && val < pc.StartRanges[k]) ||
                            (pc.EndRanges[k] != PimsModel.NOVALUE && val > pc.EndRanges[k]))
                          {

                            PimsMessage msg1 = new PimsMessage("IDS_W195", new string[0], tempR.Name, c.Name,
                              new string[] { pc.StrArgs[k], val.ToString("F4"), "MICROCUT" });
                            if (msg == null || msg1.ToString() != msg.ToString())
                            {
                              PimsSession.Singleton.PimsMessages.Add(msg1);
                              msg = msg1;
                            }
                          }
                        }
                      }
                      else
                      {
                        PimsMessage msg2 = new PimsMessage("IDS_W196", new string[] { "ASSAYS", "" }, "", "", new string[] { row2.Name, prop });
                        if (msg == null || msg2.ToString() != msg.ToString())
                        {
                          PimsSession.Singleton.PimsMessages.Add(msg2);
                          msg = msg2;
                        }
                      }
                    }
                    // The calculator runs only when every argument had a value; a value already in
                    // the target is kept and only compared with the result.
                    if (values.Count == pc.NArgs)
                    {
                      vv = pimsModel.GetPropCalcResult(pc.Name, pc.PropertyExpression, values);
                      if (f != PimsModel.NOVALUE)
                      {
                        // The check is relative: |f − vv| / (1 + max(|vv|, |f|)) above 0.001 is
                        // reported. f 10 against vv 10.02 gives about 0.0018 and a warning, while
                        // 10 against 10.005 gives about 0.00045 and none.
                        if ((System.Math.Abs(f - vv) / (1.0 + System.Math.Max(System.Math.Abs(vv), System.Math.Abs(f)))) > .001)
                        {
                          PimsMessage subMsg = new PimsMessage("IDS_W617", new string[] { "ASSAY" }, "", "",
                            new string[] { pc.Name, row2.Name, c.Name, "MICROCUT" });

                          PimsSession.Singleton.PimsMessages.Add(subMsg);
                        }
                      }
                      else
                        t_MICROCUT[row2, c] = vv;
                    }
                  }
                  // actualValue becomes true if any column of the target holds a value, including
                  // values that were there before this pass.
                  if (t_MICROCUT[row2, c] != PimsModel.NOVALUE)
                    actualValue = true;
                }
                // A target row that ends up with no value in any column is removed rather than
                // left empty.
                if (actualValue == false)
                  t_MICROCUT.RemoveRow(row2);
              }
            }
          }
          // qualityIndexList
          // if there is no prop calc with the same name, do property calculation
          foreach (PimsQualityIndex acPtr in pimsModel.Tags.QualityIndexList)
          {
            prop = acPtr.QualityName;
            arg2 = acPtr.Name;

            if (pimsModel.Tags.PropCalcTagHash.ContainsKey(acPtr.Name) == false)
            {
              {
                row = null;
                ArrayList CutNames = new ArrayList();
                foreach (PimsTableRow r in t_MICROCUT.Rows)
                {
                  if ((string)r.Quality == prop)
                    CutNames.Add(r.Name);
                }
                foreach (string name in CutNames)
                {
                  bool actualValue = false;
                  row = t_MICROCUT.Rows[name];
                  newName = pimsModel.nameConcat("I", arg2, row.Field[2]);
                  // Index rows use the index name and the cut's third name field, so each cut of
                  // the quality gets its own row.
                  row2 = t_MICROCUT.AddRow(newName);
                  if (row2.Text == "")
                    row2.Text = "Index for Quality " + prop;
                  foreach (PimsTableColumn c in t_MICROCUT.Columns)
                  {
                    ff = row[c];
                    f = row2[c];
                    if (ff != PimsModel.NOVALUE)
                    {
                      InterpolationResult doubleEnum = acPtr.InterpolateIndex(ff, out vv, out ff);
                      if (doubleEnum == InterpolationResult.Exact)
                      {
                        if (f != PimsModel.NOVALUE)
                        {
                          if ((System.Math.Abs(f - vv) / (1.0 + System.Math.Max(System.Math.Abs(vv), System.Math.Abs(f)))) > .001)
                          {
                            PimsMessage subMsg = new PimsMessage("IDS_W617", new string[] { "ASSAY" }, "", "",
                              new string[] { arg2, row2.Name, c.Name, "MICROCUT" });

                            PimsSession.Singleton.PimsMessages.Add(subMsg);
                          }
                        }
                        else
                          row2[c] = vv;
                      }
                    }
                    if (row2[c] != PimsModel.NOVALUE)
                      actualValue = true;
                  }
                  if (actualValue == false)
                    t_MICROCUT.RemoveRow(row2);
                }
              }
            }
          }
        }
        //
        //
        if (pimsModel.HaveTable(t_CRDBLEND.TableName) == true)
        {
          // handle PCC for each qualityIndex in CRDBLEND


          foreach (PimsTableColumn c in t_CRDBLEND.Columns)
          {
            // Each CRDBLEND column defines a blend whose rows are components and whose entries are
            // fractions. h maps component column names to fractions; a nonzero fraction for a name
            // that is not a MICROCUT column stops collection and the whole blend column is
            // skipped.
            Hashtable h = new Hashtable();
            bool good = true;
            foreach (PimsTableRow r in t_CRDBLEND.Rows)       // mix components
            {
              double v = r[c];
              if (v != PimsModel.NOVALUE && v != 0)
              {
                PimsTableColumn rowOrColumn = t_MICROCUT.Columns[r.Name];
                if (rowOrColumn == null)
                {
                  good = false;
                  break;
                }
                else
                  h.Add(rowOrColumn.Name, v);
              }
            }
            if (good == true)
            {
              PimsTableColumn rowOrColumn = t_MICROCUT.Columns[c.Name];
              if (rowOrColumn == null)
                rowOrColumn = t_MICROCUT.AddColumn(c.Name);

              // Non-I rows, such as yields, are blended linearly: 0.6 of a component with 0.2 and
              // 0.4 of one with 0.3 give 0.24. A component with no value in the row leaves the
              // blend's existing entry unchanged.
              foreach (PimsTableRow r in t_MICROCUT.Rows)     // micro-cuts
              {
                if ((string)r.SystemKey == "I") continue;
                {
                  double oldval = r[rowOrColumn];
                  if (oldval != -PimsModel.NOVALUE)
                  {
                    if (oldval == PimsModel.NOVALUE)
                      oldval = 0.0;
                    double WTPCC = PimsModel.NOVALUE;
                    foreach (string key in h.Keys)       // mix components
                    {
                      PimsTableColumn c_blend_arg = t_MICROCUT.Columns[key];
                      if (c_blend_arg != null)
                      {
                        double CRDARG = (double)h[key];
                        double WTARG = r[c_blend_arg];
                        if (WTARG == PimsModel.NOVALUE)
                        {
                          WTPCC = PimsModel.NOVALUE;
                          break;
                        }
                        if (WTPCC == PimsModel.NOVALUE)
                          WTPCC = 0.0;
                        WTPCC += CRDARG * WTARG;
                      }
                    }
                    if (WTPCC != PimsModel.NOVALUE)
                      r[rowOrColumn] = WTPCC;
                  }
                }
              }
              // blend the cut qualities by the cut yields of the mix components
              foreach (PimsTableRow r in t_MICROCUT.Rows)     // micro-cuts
              {
                // Qualities are blended by fraction × yield × basis factor. On a volume basis a
                // weight quality uses SPG as the factor, on a weight basis a volume quality uses
                // 1/SPG, otherwise 1, with missing or zero SPG taken as 1. Volume basis, weight
                // quality: fractions 0.6 and 0.4, yields 0.2 and 0.3, SPG 0.8 and 0.9, values 1.5
                // and 2.0 give 0.36 / 0.204 ≈ 1.765. Any missing yield or value leaves the entry
                // as it was.
                if ((string)r.SystemKey != "I") continue;
                rowOrColName = r.Field[1];
                if (rowOrColName == "FVT") continue;
                double propSum = PimsModel.NOVALUE;
                double factor = 1.0;
                double basisSum = 0.0;
                PimsQuality qu = pimsModel.Tags.Qualities(rowOrColName);
                bool isWeightQuality = false;
                if (qu != null)
                  isWeightQuality = qu.WeightQuality;
                string yieldName = pimsModel.nameConcat(volWtKey, r.Field[2]);
                PimsTableRow yieldRow = t_MICROCUT.Rows[yieldName];
                if (yieldRow == null)
                {
                  // When the basis yield row is missing, the row named with Keys[8] and the cut is
                  // used instead; with neither, the quality is not blended for that cut.
                  yieldName = pimsModel.nameConcat(pimsModel.Keys[8], r.Field[2]);
                  yieldRow = t_MICROCUT.Rows[yieldName];
                }
                if (yieldRow != null)
                {
                  string spgName = pimsModel.nameConcat("I", "SPG", r.Field[2]);
                  PimsTableRow spgRow = t_MICROCUT.Rows[spgName];
                  foreach (string key in h.Keys)       // mix components
                  {
                    PimsTableColumn c_blend_arg = t_MICROCUT.Columns[key];
                    if (c_blend_arg != null)
                    {
                      double CRDARG = (double)h[key];
                      double propArg = r[c_blend_arg];
                      double yieldArg = yieldRow[c_blend_arg];
                      double spgArg = PimsModel.NOVALUE;
                      if (spgRow != null)
                        spgArg = spgRow[c_blend_arg];
                      if (spgArg == PimsModel.NOVALUE || spgArg == 0.0)
                        spgArg = 1.0;
                      if (yieldArg == PimsModel.NOVALUE || propArg == PimsModel.NOVALUE)
                      {
                        propSum = PimsModel.NOVALUE;
                        break;
                      }
                      if (haveVol && isWeightQuality)
                        factor = spgArg;
                      else if (haveWt && !isWeightQuality)
                        factor = 1.0 / spgArg;
                      else
                        factor = 1.0;
                      if (propSum == PimsModel.NOVALUE)
                        propSum = 0.0;
                      propSum += CRDARG * propArg * yieldArg * factor;
                      basisSum += CRDARG * yieldArg * factor;
                    }
                  }
                  if (propSum != PimsModel.NOVALUE && basisSum != 0.0)
                  {
                    propSum /= basisSum;
                    r[rowOrColumn] = propSum;
                  }
                }
              }
              foreach (PimsTableRow r in t_MICROCUT.Rows)     // micro-cuts
              {
                if ((string)r.SystemKey != "I") continue;
                {
                  rowOrColName = r.Field[1];
                  // FVT is not averaged: the blend takes the components' common FVT, and -500.0
                  // when any two components disagree.
                  if (rowOrColName == "FVT")
                  {
                    double WTPCC = PimsModel.NOVALUE;
                    foreach (string key in h.Keys)
                    {
                      PimsTableColumn c_blend_arg = t_MICROCUT.Columns[key];
                      if (c_blend_arg != null)
                      {
                        double WTARG = r[c_blend_arg];
                        if (WTPCC == PimsModel.NOVALUE)
                          WTPCC = WTARG;
                        else if (WTPCC != WTARG)
                          WTPCC = -500.0;
                        r[rowOrColumn] = WTPCC;
                      }
                    }
                  }
                }
              }
            }
          }
        }

        // keep the crude quality rows of MICROCUT for pure component values
        PimsTable t_QROWS = t_MICROCUT.ReplicateTable("QROWS");
        // QROWS keeps a copy of MICROCUT's crude quality rows, those tagged Q, something, crd, or
        // named with Q first and crd at characters 4 to 6, before MICROCUT is rebuilt; nbr counts
        // survivors and the table becomes null when none remain. The NCRDROWS step later reads its
        // values for ±999 entries.
        int nbr = t_QROWS.Rows.RowList.Count;
        foreach (PimsTableRow r in t_QROWS.Rows)
        {
          if (r.Field[0] == "Q" && r.Field[2] == "crd")
            continue;
          if (r.Name.Length >= 7)
          {
            if (r.Name.Substring(0, 1) == "Q" && r.Name.Substring(4, 3) == "crd")
              continue;
          }
          r.MarkRowForDelete = true;
          --nbr;
        }
        if (nbr == 0)
          t_QROWS = null;
        else
          t_QROWS.ClearDeletedRows();

        // Every yield row must have an I FVT row for its cut (IDS_E654), and that row must hold
        // the same value in every MICROCUT column (IDS_E655); spgRow here holds the FVT row. FVTs
        // that do not rise strictly from one yield row to the next give warning IDS_W672, and
        // fvtLast starts at -1e30 so the first cut always passes.
        bool fvtgood = true;
        int its = 0;
        double fvtLast = -1e30;

        foreach (PimsTableRow r in t_MICROCUT.Rows)     // micro-cuts
        {
          if (r.Field[0] != volWtKey) continue;
          {
            ++its;
            tableName = pimsModel.nameConcat("I", "FVT", r.Field[1]);
            PimsTableRow spgRow = t_MICROCUT.Rows[tableName];
            if (spgRow == null)
            {
              PimsMessage message = new PimsMessage("IDS_E654", new string[0], "", "", new string[] { r.Field[1] });
              PimsSession.Singleton.PimsMessages.Add(message);
              badSCD = true;
            }
            else
            {
              double fvtNew = 0.0;
              double fvtOrg = -1e30;
              foreach (PimsTableColumn c in t_MICROCUT.Columns)
              {
                fvtNew = spgRow[c];
                if (fvtOrg == -1e30)
                  fvtOrg = fvtNew;
                else if (fvtNew != fvtOrg)
                {
                  PimsMessage message = new PimsMessage("IDS_E655", new string[0], "", "", new string[] { r.Field[1] });
                  PimsSession.Singleton.PimsMessages.Add(message);
                  badSCD = true;
                }
              }
              if (fvtNew <= fvtLast)
                fvtgood = false;
              fvtLast = fvtNew;
            }
          }
        }

        if (fvtgood == false)
        {
          PimsMessage message = new PimsMessage("IDS_W672", new string[0], "", "", new string[0]);
          PimsSession.Singleton.PimsMessages.Add(message);
        }


        #region build master arrays of names
        //
        // build master arrays of names
        //

        PimsTable t_MICROCUTORG = t_MICROCUT.ReplicateTable("MICROCUTORG");
        // MICROCUT is rebuilt from the copy in a fixed order: the yield row of each cut in
        // ascending FVT order, then, for each property in microcutprtCols, one row per cut in the
        // same order. The gap filling below relies on this: with n cuts, property number ct
        // occupies RowList positions ct*n to ct*n + n − 1.
        t_MICROCUT.Clear();

        double val1;
        string microCutFVT;
        string[] prtColNms = { "FVT", "SPG" };

        // Columns keep their order, and each column naming a known material joins crudes.
        foreach (PimsTableColumn c in t_MICROCUTORG.Columns)
        {
          t_MICROCUT.AddColumn(c.Name);
          PimsMaterial mat = pimsModel.Tags.Materials(c.Name);
          if (mat != null)
            crudes.Add(mat);
        }

        // get ordered list of FVTs
        ArrayList microfvts = new ArrayList();
        ArrayList resfvts = new ArrayList();
        ArrayList uniquefvts = new ArrayList();
        ArrayList microcutprtCols = new ArrayList();
        foreach (string col in prtColNms)
        {
          microcutprtCols.Add(col);
        }

        foreach (PimsTableRow r in t_MICROCUTORG.Rows)
        {
          if (r.Field[0] == volWtKey)
          {
            microfvts.Add(r.Field[1]);
            string microFvt = pimsModel.nameConcat("I", "FVT", r.Field[1]);
            // The cut's FVT is the last value found across the columns of its I FVT row, or 1e30
            // when none is found; uniquefvts keeps cut order so IndexOf can map each sorted FVT
            // back to its cut name, while resfvts gets sorted.
            PimsTableRow row_r = t_MICROCUTORG.AddRow(microFvt);
            double fvt = 1.0e30;
            foreach (PimsTableColumn c in t_MICROCUTORG.Columns)
            {
              if (row_r[c] != PimsModel.NOVALUE)
                fvt = row_r[c];
            }
            uniquefvts.Add(fvt);
            resfvts.Add(fvt);
          }
          else if(r.Field[0] == "I")
          {
            string qualName = r.Field[1];
            PimsTableColumn pgrCol = pimsModel.PGUESS.Columns[qualName];
            if(microcutprtCols.Contains(qualName)==false && pgrCol!=null)
            {
              microcutprtCols.Add(qualName);
            }
          }
        }

        resfvts.Sort();

        // Example: sorted FVTs 100, 200, 300 give mid points 100, 150, 250.
        microCutMids = new List<double>(resfvts.Count);
        for (int j = 0; j < resfvts.Count; ++j)
        {
          if (j == 0)
            microCutMids.Add((double)resfvts[j]);
          else
            microCutMids.Add((double)(((double)resfvts[j] + (double)resfvts[j - 1]) / 2.0));
        }

        // Names follow ascending FVT: cuts X at 300 and Y at 100 give microCutNames Y, X and
        // microCutFVTs 100, 300.
        foreach (double fvt in resfvts)
        {
          int index = uniquefvts.IndexOf(fvt);
          microCutNames.Add(microfvts[index].ToString());
          microCutFVTs.Add(fvt);
        }

        foreach (string cut in microCutNames)
        {
          microCutFVT = pimsModel.nameConcat(volWtKey, cut);
          PimsTableRow rt_PURECOMP = t_MICROCUTORG.Rows[microCutFVT];
          if (rt_PURECOMP != null)
          {
            PimsTableRow newrow = t_MICROCUT.AddRow(microCutFVT, rt_PURECOMP.Text);
            foreach (PimsTableColumn c in t_MICROCUTORG.Columns)
            {
              newrow[c.Name] = rt_PURECOMP[c];
            }
          }
        }

        // Every property gets a row for every cut, even without a source row, so each block has
        // exactly one row per cut; such rows get the text Quality, property, in cut, cut name and
        // hold no values.
        foreach(string property in microcutprtCols)
        {
          foreach(string cutTag in microCutNames)
          {
            microCutFVT = pimsModel.nameConcat("I", property, cutTag);
            PimsTableRow rt_PURECOMP = t_MICROCUTORG.Rows[microCutFVT];
            string rowText;
            if (rt_PURECOMP != null)
            {
              rowText = rt_PURECOMP.Text;
            }
            else
            {
              rowText = "Quality " + property + " in cut " + cutTag;
            }
            PimsTableRow newrow = t_MICROCUT.AddRow(microCutFVT, rowText);
            foreach (PimsTableColumn c in t_MICROCUTORG.Columns)
            {
              double propVal = PimsModel.NOVALUE;
              if (rt_PURECOMP != null)
              {
                propVal = rt_PURECOMP[c];
              }
              // FVT values above 1800 are capped at 1800, so 1950 becomes 1800.
              if((property == "FVT")
                 && (propVal > 1800.0))
              {
                propVal = 1800.0;
              }
              newrow[c.Name] = propVal;
            }
          }
        }
        t_MICROCUT.ParseRowColTags();    // gets rid of ROWTYPECODE=20 WHERE USERKEY="_"

        // save qualities list
        its = microCutNames.Count;
        int ct = 0;
        foreach (string property in microcutprtCols)
        {
          // The first property, FVT, is registered as the ECP quality and gets no range
          // processing; the others need a known quality and take their limits from SCALE.
          ++ct;
          // do ECP separately
          if (ct == 1)
          {
            qualities.Add(pimsModel.Tags.AddQuality("ECP", t_MICROCUT));
          }
          else
          {
            PimsQuality qu = pimsModel.Tags.Qualities(property);
            if (qu != null)
            {
              qualities.Add(qu);
              // realmin and realmax start at −NOVALUE and NOVALUE, which the code treats as no
              // limit, and take SCALE's MIN and MAX where those are set.
              double realmin = -PimsModel.NOVALUE;
              double realmax = PimsModel.NOVALUE;
              PimsTableRow limitsRow = t_SCALE.Rows[property];
              if (limitsRow != null)
              {
                if (limitsRow.MIN != PimsModel.NOVALUE)
                  realmin = limitsRow.MIN;
                if (limitsRow.MAX != PimsModel.NOVALUE)
                  realmax = limitsRow.MAX;
              }

              // get property values for a input property in the cut tags
              int indexCol0 = ct * its; // start index for PRODUCT
              // With 3 cuts, SPG at ct 2 occupies rows 6 to 8; the yield block is rows 0 to 2 and
              // the FVT block rows 3 to 5.
              int indexColEnd = indexCol0 + its - 1; // end index for PRODUCT
              foreach (PimsTableColumn c in t_MICROCUT.Columns)
              {
                bool good2put = true;
                // good2put starts true and is false only when SCALE sets a negative minimum; while
                // it is true, extrapolated values below 0 become 0.
                if ((realmin != (double)(-PimsModel.NOVALUE)) && (realmin < 0.0))
                  good2put = false;

                int itbeg = 0;
                int itend = 0;
                double prev = PimsModel.NOVALUE;
                // itbeg and itend become the first and last rows of the block with a value; 0
                // means none was found, which cannot clash with a real row because every block
                // starts at row n or later.
                for (int i = indexCol0; i <= indexColEnd; ++i)
                {
                  PimsTableRow r = (PimsTableRow)t_MICROCUT.Rows.RowList[i];
                  if (t_MICROCUT[r, c] != PimsModel.NOVALUE)
                  {
                    if (itbeg == 0)
                      itbeg = i;   // Mark Start of actual data
                    itend = i;     // Mark End of actual data
                  }
                }
                // make sure records are good, if not create them

                if (itbeg == 0)
                {
                  // No data at all gives IDS_E677 and marks the data bad; since itbeg and itend
                  // are then both 0, the next check also fires and sets the whole block to 0.
                  PimsMessage message = new PimsMessage("IDS_E677", new string[0], "", "", new string[] { c.Name, property });
                  PimsSession.Singleton.PimsMessages.Add(message);
                  badSCD = true;
                }
                // A single value: every other row of the block is set to 0 with warning IDS_W686,
                // and the whole block then counts as data, so nothing is extrapolated.
                if (itbeg == itend)
                {
                  PimsMessage message = new PimsMessage("IDS_W686", new string[0], "", "", new string[] { c.Name, property });
                  PimsSession.Singleton.PimsMessages.Add(message);
                  for (int i = indexCol0; i <= indexColEnd; ++i)
                  {
                    if (i != itbeg)
                    {
                      PimsTableRow r = (PimsTableRow)t_MICROCUT.Rows.RowList[i];
                      t_MICROCUT[r, c] = 0.0;
                    }
                  }
                  itbeg = indexCol0;
                  itend = indexColEnd;
                }

                // blend in each missing value
                for (int i = itbeg; i <= itend; ++i)
                {
                  // Interior gaps are interpolated linearly against the micro-cut mid points,
                  // between the previous filled value and the next present one. Mid points 100,
                  // 150, 250 with values 1.0, missing, 3.0 give rate 2 / 150 ≈ 0.0133 and a filled
                  // value of 1 + 0.0133 × 50 ≈ 1.667.
                  PimsTableRow r = (PimsTableRow)t_MICROCUT.Rows.RowList[i];
                  double v1 = t_MICROCUT[r, c];
                  double v2 = PimsModel.NOVALUE;
                  if (v1 == PimsModel.NOVALUE)
                  {
                    int end = 0;
                    for (int j = i + 1; j <= itend; ++j)
                    {
                      PimsTableRow r1 = (PimsTableRow)t_MICROCUT.Rows.RowList[j];
                      v2 = t_MICROCUT[r1, c];
                      end = j;
                      if (v2 != PimsModel.NOVALUE)
                        break;
                    }
                    double rate = (v2 - prev) / (microCutMids[end - indexCol0] - microCutMids[i - indexCol0 - 1]);
                    v1 = prev + rate * (microCutMids[i - indexCol0] - microCutMids[i - indexCol0 - 1]);
                    r[c] = v1;
                    prev = v1;
                  }
                  if (i == itbeg)
                    prev = v1;
                  else
                  {
                    prev = v1;
                  }
                }

                // extrapolate and fill the values outside the actual data
                bool fixinf = false;
                // With extrapolate at 1 or more and at least two points, the slope of the first
                // two points extends up to extrapolate cuts below the data and the slope of the
                // last two up to extrapolate cuts above, clamped to 0 when good2put and to realmin
                // and realmax. Mid points 100, 150, 250 with 2.0 and 3.0 at the second and third
                // cut give slope 0.01 and 1.5 for the first cut.
                if (extrapolate >= 0)
                {
                  if (extrapolate >= 1)
                  {
                    if (itbeg > indexCol0 && itbeg < itend && itbeg < indexColEnd)
                    {
                      PimsTableRow rowBeg = (PimsTableRow)t_MICROCUT.Rows.RowList[itbeg];
                      double valBeg = rowBeg[c];
                      PimsTableRow rowNext = (PimsTableRow)t_MICROCUT.Rows.RowList[itbeg + 1];
                      double valNext = rowNext[c];
                      double slope = (valNext - valBeg) / (microCutMids[itbeg - indexCol0 + 1] - microCutMids[itbeg - indexCol0]);
                      for (int k = 1; k <= extrapolate; ++k)
                      {
                        int idx = itbeg - k;
                        if (idx >= indexCol0)
                        {
                          double extVal = valBeg + slope * (microCutMids[idx - indexCol0] - microCutMids[itbeg - indexCol0]);
                          if (good2put && extVal < 0.0)
                            extVal = 0.0;
                          if (extVal < realmin)
                            extVal = realmin;
                          if (extVal > realmax)
                            extVal = realmax;
                          PimsTableRow rowSet = (PimsTableRow)t_MICROCUT.Rows.RowList[idx];
                          rowSet[c] = extVal;
                          fixinf = true;
                        }
                      }
                      itbeg -= extrapolate;
                      if (itbeg < indexCol0)
                        itbeg = indexCol0;
                    }
                    if (itend < indexColEnd && itend > itbeg && itend > indexCol0)
                    {
                      PimsTableRow rowEnd = (PimsTableRow)t_MICROCUT.Rows.RowList[itend];
                      double valEnd = rowEnd[c];
                      PimsTableRow rowPrev = (PimsTableRow)t_MICROCUT.Rows.RowList[itend - 1];
                      double valPrev = rowPrev[c];
                      double slope = (valEnd - valPrev) / (microCutMids[itend - indexCol0] - microCutMids[itend - indexCol0 - 1]);
                      for (int k = 1; k <= extrapolate; ++k)
                      {
                        int idx = itend + k;
                        if (idx <= indexColEnd)
                        {
                          double extVal = valEnd + slope * (microCutMids[idx - indexCol0] - microCutMids[itend - indexCol0]);
                          if (good2put && extVal < 0.0)
                            extVal = 0.0;
                          if (extVal < realmin)
                            extVal = realmin;
                          if (extVal > realmax)
                            extVal = realmax;
                          PimsTableRow rowSet = (PimsTableRow)t_MICROCUT.Rows.RowList[idx];
                          rowSet[c] = extVal;
                          fixinf = true;
                        }
                      }
                      itend += extrapolate;
                      if (itend > indexColEnd)
                        itend = indexColEnd;
                    }
                  }
                  // Cuts still outside the data take the nearest boundary value, and any fill
                  // outside the data gives warning IDS_W687.
                  if (itbeg > indexCol0)
                  {
                    fixinf = true;
                    PimsTableRow rowBeg = (PimsTableRow)t_MICROCUT.Rows.RowList[itbeg];
                    double valBeg = t_MICROCUT[rowBeg, c];
                    for (int i = indexCol0; i < itbeg; ++i)
                    {
                      PimsTableRow rowSet = (PimsTableRow)t_MICROCUT.Rows.RowList[i];
                      t_MICROCUT[rowSet, c] = valBeg;
                    }
                  }
                  if (itend < indexColEnd)
                  {
                    fixinf = true;
                    PimsTableRow rowEnd = (PimsTableRow)t_MICROCUT.Rows.RowList[itend];
                    double valEnd = t_MICROCUT[rowEnd, c];
                    for (int i = itend + 1; i <= indexColEnd; ++i)
                    {
                      PimsTableRow rowSet = (PimsTableRow)t_MICROCUT.Rows.RowList[i];
                      t_MICROCUT[rowSet, c] = valEnd;
                    }
                  }
                  if (fixinf == true)
                  {
                    PimsMessage message = new PimsMessage("IDS_W687", new string[0], "", "", new string[] { c.Name, property });
                    PimsSession.Singleton.PimsMessages.Add(message);
                  }
                }

                // look for infeasible region
                fixinf = false;
                {
                  // A value outside realmin or realmax gives IDS_W673, and the quality's ScdMin
                  // and ScdMax grow to cover all values and then the SCALE limits; ±NOVALUE in
                  // those fields marks them unset. Configure later turns them into property
                  // bounds.
                  for (int i = indexCol0; i <= indexColEnd; ++i)
                  {
                    PimsTableRow r = (PimsTableRow)t_MICROCUT.Rows.RowList[i];
                    double v1 = t_MICROCUT[r, c];
                    if ((v1 >= PimsModel.NOVALUE) || (v1 <= -PimsModel.NOVALUE))
                      continue;
                    if (v1 < realmin || v1 > realmax)
                      fixinf = true;
                    if (v1 < qu.ScdMin || qu.ScdMin == -PimsModel.NOVALUE)
                      qu.ScdMin = v1;
                    if (v1 > qu.ScdMax || qu.ScdMax == PimsModel.NOVALUE)
                      qu.ScdMax = v1;
                  }
                  if (fixinf == true)
                  {
                    PimsMessage message = new PimsMessage("IDS_W673", new string[0], "", "", new string[] { property, c.Name });
                    PimsSession.Singleton.PimsMessages.Add(message);
                  }
                  if (realmin != (double)-PimsModel.NOVALUE)
                  {
                    if (realmin < qu.ScdMin || qu.ScdMin == -PimsModel.NOVALUE)
                      qu.ScdMin = realmin;
                  }
                  if (realmax != PimsModel.NOVALUE)
                  {
                    if (realmax > qu.ScdMax || qu.ScdMax == PimsModel.NOVALUE)
                      qu.ScdMax = realmax;
                  }
                }
              }
            }
          }
        }
        #endregion build master arrays of names
        #region handle crude generation

        // create handles to crude models 
        bool fixinf2 = false;

        // Alias crudes: for each CRDALLOC column that is also an ATMDISTL column, each allocated
        // tank row in CRDTANKS lists crudes, and each listed crude that is a MICROCUT column gets
        // an alias column, a material and an entry in crudes. The alias is crude + column with
        // extended tags, else built by bldCrudeAliases from the crude and the column name's third
        // character.
        PimsTable allocTable = pimsModel.GetTable("CRDALLOC");
        PimsTable tanksTable = pimsModel.GetTable("CRDTANKS");

        // samFrac is the yield key of the other basis; the alias copy skips rows with that key and
        // rows with an empty first field.
        string samFrac = pimsModel.Keys[45];
        if (pimsModel.Settings.VolumeBasis == false)
          samFrac = pimsModel.Keys[42];

        foreach (PimsTableColumn c in allocTable.Columns)
        {
          if (t_ATMDISTL.Columns[c.Name] != null)
          {
            foreach (PimsTableRow r in allocTable.Rows)
            {
              if (r[c] == PimsModel.NOVALUE) continue;
              PimsTableRow tankRow = tanksTable.Rows[r.Name];
              if (tankRow != null)
              {
                foreach (PimsTableColumn d in tanksTable.Columns)
                {
                  if (tankRow[d] != PimsModel.NOVALUE)
                  {
                    string crudeName = d.Name;
                    string aliasName;
                    if (pimsModel.Settings.ExtendedTags == true)
                    {
                      aliasName = crudeName + c.Name;
                    }
                    else
                    {
                      aliasName = pimsModel.bldCrudeAliases(crudeName, c.Name.Substring(2, 1));
                    }
                    PimsTableColumn crudeCol = t_MICROCUT.Columns[crudeName];
                    if (crudeCol != null)
                    {
                      PimsTableColumn c_crd = t_MICROCUT.AddColumn(aliasName);
                      PimsMaterial mt = pimsModel.Tags.Materials(aliasName);
                      if (mt == null)
                        mt = pimsModel.Tags.AddMaterial(aliasName, t_MICROCUT, pimsModel.Settings.FIXBAL || pimsModel.MainModel.Settings.FIXBAL);
                      crudes.Add(mt);
                      foreach (PimsTableRow r2 in crudeCol.SparseRowEntries)
                      {
                        if (r2.Field[0] != samFrac && r2.Field[0] != "")
                        {
                          double mclOld = r2[crudeCol];
                          double mclNew = r2[c_crd];
                          // A value the alias already held that differs from the crude's is
                          // overwritten with the crude's value and causes warning IDS_W002 once
                          // after the loop.
                          if (mclOld != PimsModel.NOVALUE)
                          {
                            if (mclOld != mclNew)
                            {
                              if (mclNew != PimsModel.NOVALUE)
                                fixinf2 = true;
                              r2[c_crd] = mclOld;
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }

        if (fixinf2 == true)
        {
          PimsMessage message = new PimsMessage("IDS_W002", new string[0], "", "", new string[] { "MICROCUT" });
          PimsSession.Singleton.PimsMessages.Add(message);
        }
        #endregion handle crude generation
        #region pool initialization

        // initialization for pools
        foreach (PimsTableRow r in t_NCUTPOOL.Rows)
        {
          // Every NCUTPOOL row must have an NCRDCUTS row of the same name (IDS_E652).
          if (t_NCRDCUTS.Rows[r.Name] == null)
          {
            badSCD = true;
            PimsMessage message = new PimsMessage("IDS_E652", new string[] { t_NCUTPOOL.TableName }, "", "", new string[] { r.Name });
            PimsSession.Singleton.PimsMessages.Add(message);
          }
        }

        // initialization for FCCs
        foreach (PimsTableColumn c in t_ATMDISTL.Columns)
        {

          // Per ATMDISTL column: it must be the first field of some NCRDCUTS row (IDS_E653), and
          // its EST entries are counted, nprod for those with values and nzero for those above 0.
          // With a tower entry in ATMTWR, an EST row whose cut is not a MICROCUT column is warned
          // about and emptied.
          bool haveCol = false;
          bool haveTower = false;

          if (t_ATMDISTL["ATMTWR", c.Name] != PimsModel.NOVALUE)
            haveTower = true;

          foreach (PimsTableRow r in t_NCRDCUTS.Rows)
          {
            if (r.Field[0] == c.Name)
            {
              haveCol = true;
              break;
            }
          }
          if (!haveCol)
          {
            {
              badSCD = true;
              c.MarkColForDelete = true;
              PimsMessage message = new PimsMessage("IDS_E653", new string[] { t_ATMDISTL.TableName }, "", "", new string[] { c.Name });
              PimsSession.Singleton.PimsMessages.Add(message);
            }
          }
          int nprod = 0;
          int nzero = 0;
          foreach (PimsTableRow r in t_ATMDISTL.Rows)
          {
            if (r.Field[0] != "EST") continue;
            if (r[c] == PimsModel.NOVALUE) continue;
            {
              if (haveTower)
              {
                if (t_MICROCUT.Columns[r.Field[1]] == null)
                {
                  PimsMessage message = new PimsMessage("IDS_W691", new string[0], "", "", new string[] { r.Name, t_ATMDISTL.TableName });
                  PimsSession.Singleton.PimsMessages.Add(message);
                  r[c] = PimsModel.NOVALUE;
                }
              }
              double xd = r[c];
              if (xd != PimsModel.NOVALUE)
              {
                ++nprod;
                if (xd > 0)
                  ++nzero;
              }
            }
          }

          // No EST entries is an error; entries that are all 0 are all set to 1.0, so three zeros
          // become 1, 1, 1.
          if (nprod == 0)
          {
            PimsMessage message = new PimsMessage("IDS_E662", new string[0], "", "", new string[] { c.Name, t_ATMDISTL.TableName });
            PimsSession.Singleton.PimsMessages.Add(message);
            badSCD = true;
          }
          else if (nzero == 0)
          {
            foreach (PimsTableRow r in t_ATMDISTL.Rows)
            {
              if (r.Field[0] != "EST") continue;
              if (r[c] == 0.0)
              {
                r[c] = 1.0;
              }
            }
          }
        }

        // make sure SITOP and SIBTM exist
        PimsTableColumn c_sitop = t_NCRDCUTS.Columns[PimsModel.SYSVARS.SITOP];
        // SITOP and SIBTM columns are required in NCRDCUTS, since every product cut needs both
        // values further down.
        if (c_sitop == null)
        {
          PimsMessage message = new PimsMessage("IDS_E656", new string[0], "", "", new string[0]);
          PimsSession.Singleton.PimsMessages.Add(message);
          badSCD = true;
        }
        PimsTableColumn c_sibottom = t_NCRDCUTS.Columns[PimsModel.SYSVARS.SIBTM];
        if (c_sibottom == null)
        {
          PimsMessage message = new PimsMessage("IDS_E657", new string[0], "", "", new string[0]);
          PimsSession.Singleton.PimsMessages.Add(message);
          badSCD = true;
        }

        //  create optional columns
        PimsTableColumn c_ecpint = t_NCRDCUTS.AddColumn("ECPINT");
        // These columns are added so later code can read ECPINT, ECPMIN, ECPMAX, ECPEST and
        // PURECOMP on any row without null checks.
        PimsTableColumn c_ecpmin = t_NCRDCUTS.AddColumn("ECPMIN");
        PimsTableColumn c_ecpmax = t_NCRDCUTS.AddColumn("ECPMAX");
        PimsTableColumn c_ecpest = t_NCRDCUTS.AddColumn("ECPEST");
        PimsTableColumn c_purecomp = t_NCRDCUTS.AddColumn("PURECOMP");

        // "..." matches no column name, so the first row starts a new group. cutIdx counts rows
        // within each run sharing a first field, and a row is a pure component cut when its cut
        // name equals the micro-cut at that position: in a run of three rows, if the second names
        // microCutNames[1], it gets PURECOMP 1.
        s = "...";
        int cutIdx = -1;

        foreach (PimsTableRow r in t_NCRDCUTS.Rows)
        {
          bool isPure = false;
          if (r.Field[0] != s)
          {
            s = r.Field[0];
            cutIdx = -1;
          }
          ++cutIdx;
          if (r.Field[1] == microCutNames[cutIdx])
          {
            isPure = true;
            r[c_purecomp] = 1.0;
          }

          // Product cuts default ECPINT to 0 and must have SITOP and SIBTM values (IDS_E658,
          // IDS_E659).
          if (isPure == false)
          {
            if (r[c_ecpint] == PimsModel.NOVALUE)
              r[c_ecpint] = 0.0;
            if (c_sitop != null)
            {
              if (r[c_sitop] == PimsModel.NOVALUE)
              {
                badSCD = true;
                PimsMessage message = new PimsMessage("IDS_E658", new string[0], "", "", new string[] { r.Field[1], r.Field[0] });
                PimsSession.Singleton.PimsMessages.Add(message);
              }
            }
            if (c_sibottom != null)
            {
              if (r[c_sibottom] == PimsModel.NOVALUE)
              {
                badSCD = true;
                PimsMessage message = new PimsMessage("IDS_E659", new string[0], "", "", new string[] { r.Field[1], r.Field[0] });
                PimsSession.Singleton.PimsMessages.Add(message);
              }
            }
            // load values from CUTPOOL or CUTQUALS
            double v1 = PimsModel.NOVALUE;
            // v1 and v2 look for an upper and a lower cut limit. Columns with type codes 118 and
            // 119, and T, E or D columns with a two-digit number and type 22 or 23, set them
            // directly and each names a partner column; the first partner holding a value fills v2
            // if v1 is already set, else v1, and ends the scan. A missing limit gives IDS_E661.
            double v2 = PimsModel.NOVALUE;
            foreach (PimsTableColumn c in t_NCRDCUTS.Columns)
            {
              string quality = "";

              if (c.ColumnTypeCode == 118 || c.ColumnTypeCode == 119)
              {
                if (c.ColumnTypeCode == 118)
                {
                  if (r[c] != PimsModel.NOVALUE)
                    v1 = r[c];
                  quality = PimsModel.SYSVARS.ECPMAX;
                }
                else
                {
                  if (r[c] != PimsModel.NOVALUE)
                    v2 = r[c];
                  quality = PimsModel.SYSVARS.ECPMIN;
                }
              }
              else if ((c.ColumnTypeCode == 23 || c.ColumnTypeCode == 22)
                 && (c.Field[0].Length > 0))
              {
                if ((c.Field[0].StartsWith("T", false, pimsModel.englishCulture)) || (c.Field[0].StartsWith("E", false, pimsModel.englishCulture))
                  || (c.Field[0].StartsWith("D", false, pimsModel.englishCulture)))
                {
                  if (pimsModel.isNumber(c.Field[0].Substring(1, 2)) == true)
                  {
                    {
                      if (c.ColumnTypeCode == 23)   // D column
                      {
                        if (r[c] != PimsModel.NOVALUE)
                          v1 = r[c];
                        quality = pimsModel.nameConcat(c.Field[0], PimsModel.SYSVARS.MAX);
                      }
                      else
                      {
                        if (r[c] != PimsModel.NOVALUE)
                          v2 = r[c];
                        quality = pimsModel.nameConcat(c.Field[0], PimsModel.SYSVARS.MIN);
                      }
                    }
                  }
                }
              }
              else
                continue;
              PimsTableColumn t_cols = t_NCRDCUTS.Columns[quality];
              if (t_cols != null)
              {
                double v = r[t_cols];
                if (v != PimsModel.NOVALUE)
                {
                  if (v1 != PimsModel.NOVALUE)
                  {
                    v2 = v;
                    break;
                  }
                  v1 = v;
                  break;
                }
              }

            }
            if (v1 == PimsModel.NOVALUE || v2 == PimsModel.NOVALUE) // ecpmax or ecpmin not specified
            {
              PimsMessage message = new PimsMessage("IDS_E661", new string[0], "", "", new string[] { r.Field[1], r.Field[0] });
              PimsSession.Singleton.PimsMessages.Add(message);
              badSCD = true;
            }
          }

        }
        #endregion pool initialization
        // From here each group of checks returns at once if it found an error, so later groups
        // work only on pools that passed the earlier ones.
        if (badSCD == true) return badSCD;

        // Two NCUTPOOL rows with the same second field are an error; only the first such pair is
        // reported.
        if (pimsModel.HaveTable(t_NCUTPOOL.TableName) == true)
        {
          foreach (PimsTableRow r2 in t_NCUTPOOL.Rows)
          {
            bool found = false;
            foreach (PimsTableRow r in t_NCUTPOOL.Rows)
            {
              if (r2.Name != r.Name && r2.Field[1] == r.Field[1])
              {
                badSCD = true;
                PimsMessage message = new PimsMessage("IDS_E751", new string[0], "", "", new string[] { r2.Name, r.Name });
                PimsSession.Singleton.PimsMessages.Add(message);
                found = true;
                break;
              }
            }
            if (found)
              break;
          }
        }
        if (badSCD == true) return badSCD;


        // An NCUTPOOL row with more than one entry is an error (IDS_E752).
        if (pimsModel.HaveTable(t_NCUTPOOL.TableName) == true)
        {
          foreach (PimsTableRow r in t_NCUTPOOL.Rows)
          {
            int it = 0;
            foreach (PimsTableColumn c in r.SparseColumnEntries)
            {
              if (r[c] != PimsModel.NOVALUE)
                ++it;
            }
            if (it > 1)
            {
              PimsMessage message = new PimsMessage("IDS_E752", new string[0], "", "", new string[] { r.Name });
              PimsSession.Singleton.PimsMessages.Add(message);
              badSCD = true;
            }
          }
        }
        if (badSCD == true) return badSCD;

        // Classifies each product cut whose material is known and referenced by more than SELL
        // alone. With no NCUTPOOL row, a material that is a pool column is an error, otherwise the
        // cut is added to NCUTPOOL as its own pool and recorded in m_1crude_1pool and _Aa. With a
        // row and a pool column named after the material, the pool needs exactly one member with a
        // value, whose second field is the pool (IDS_E754, IDS_E755), and goes in _Pp; with no
        // such column it goes in _Pa.
        if (pimsModel.HaveTable(t_NCRDCUTS.TableName) == true)
        {
          foreach (PimsTableRow r in t_NCRDCUTS.Rows)
          {
            if (r[c_purecomp] == PimsModel.NOVALUE)
            {
              PimsMaterial mt = pimsModel.Tags.Materials(r.Field[1]);
              if (mt != null)
              {
                if ((mt.TableReferenceList.Count != 1) || (mt.TableReferenceList.Contains("SELL") == false))
                {
                  if (t_NCUTPOOL.Rows[r.Name] == null)
                  {
                    foreach (PimsTableColumn c in t_NCUTPOOL.Columns)
                    {
                      {
                        if (r.Field[1] == c.Name)
                        {
                          badSCD = true;
                          PimsMessage message = new PimsMessage("IDS_E753", new string[0], "", "", new string[] { c.Name, r.Name });
                          PimsSession.Singleton.PimsMessages.Add(message);
                          break;
                        }
                      }
                    }
                    if (badSCD)
                    {
                      return badSCD;
                    }

                    // no pools specified, just enter it (handle individually below)
                    if (t_NCUTPOOL.Rows[r.Name] == null)
                    {
                      t_NCUTPOOL.AddRow(r.Name);
                      s = r.Field[1];
                      pimsModel.m_1crude_1pool.Add(s);
                      pimsModel.m_1crude_1pool_Aa.Add(s);
                      tableName = pimsModel.nameConcat("S", r.Name);
                      pimsModel.m_1crude_1pool_Cut.Add(tableName);
                    }

                  }
                  else
                  {
                    bool found = false;
                    foreach (PimsTableColumn c in t_NCUTPOOL.Columns)
                    {
                      if (r.Field[1] == c.Name)
                      {
                        found = true;
                        // make sure pool is specified properly, if so create it
                        int it = 0;
                        bool ck = false;
                        foreach (PimsTableRow r2 in t_NCUTPOOL.Rows)
                        {
                          if (r2[c] != PimsModel.NOVALUE)
                          {
                            ++it;
                            if (r2.Field[1] == c.Name)
                              ck = true;
                          }
                        }
                        if (ck == false)
                        {
                          badSCD = true;
                          PimsMessage message = new PimsMessage("IDS_E754", new string[0], "", "", new string[] { r.Name, c.Name });
                          PimsSession.Singleton.PimsMessages.Add(message);
                          if (badSCD) return badSCD;
                        }
                        if (it > 1)
                        {
                          badSCD = true;
                          PimsMessage message = new PimsMessage("IDS_E755", new string[0], "", "", new string[] { r.Name, c.Name });
                          PimsSession.Singleton.PimsMessages.Add(message);
                          if (badSCD) return badSCD;
                        }
                        pimsModel.m_1crude_1pool.Add(c.Name);
                        pimsModel.m_1crude_1pool_Pp.Add(c.Name);
                        tableName = pimsModel.nameConcat("S", r.Name);
                        pimsModel.m_1crude_1pool_Cut.Add(tableName);
                      }
                    }

                    if (found == false)
                    {
                      s = r.Field[1];
                      pimsModel.m_1crude_1pool.Add(s);
                      pimsModel.m_1crude_1pool_Pa.Add(s);
                      tableName = pimsModel.nameConcat("S", r.Name);
                      pimsModel.m_1crude_1pool_Cut.Add(tableName);
                    }
                  }
                }
              }
            }
          }
        }

        // A pool column may not share its name with any crude cut of any crude unit (IDS_E680).
        if (pimsModel.HaveTable(t_NCUTPOOL.TableName) == true)
        {
          ArrayList allCutNames = new ArrayList();
          foreach (PimsCrudeUnit cu in pimsModel.Tags.CrudeUnitTagList)
          {
            foreach (PimsCrudeCut ccut in cu.CrudeCuts)
            {
              string cC = ccut.Name;
              if (!allCutNames.Contains(cC))
                allCutNames.Add(cC);
            }
          }
          foreach (PimsTableColumn c in t_NCUTPOOL.Columns)
          {
            if (allCutNames.Contains(c.Name))
            {
              PimsMessage message = new PimsMessage("IDS_E680", new string[0], "", "", new string[] { c.Name });
              PimsSession.Singleton.PimsMessages.Add(message);
              badSCD = true;
            }
          }
          if (badSCD) return badSCD;
        }

        //
        //
        // 8/15/2013 - create submodels for pools and mass balances
        //

        PimsTableSubmodel g1 = pimsModel.CreateSubmodelTable("Spol");
        // Spol collects one pool balance row per pool; each ATMDISTL column then gets its own
        // crude submodel S + column, with index subMdlIdx − 1.
        g1.SetAttributes();

        int subMdlIdx = 0;
        // for each column of ATMDISTL define a subModel
        foreach (PimsTableColumn colAtm in t_ATMDISTL.Columns)
        {
          ++subMdlIdx;

          string s2 = colAtm.Name;
          PimsTableSubmodel g = pimsModel.CreateSubmodelTable("S" + s2, subMdlIdx - 1);
          g.SetAttributes();

          g.IsCrudeSubmodel = true;
          int rowInd = 0;
          // create all the nonEMPTY micro-cuts
          foreach (PimsTableRow r in t_ATMDISTL.Rows)
          {
            // One yield row and one column per micro-cut with an EST value, coefficient 1; rowInd
            // counts them. These are the first columns of g, and the UBAL, CCAP and crd loops
            // below rely on that by stopping after rowInd columns.
            if (r.Field[0] != "EST") continue;
            if (r[colAtm] == PimsModel.NOVALUE) continue;
            {
              tableName = pimsModel.nameConcat(volWtKey, r.Field[1]);
              s = r.Text;
              PimsTableRow newRow = g.AddRow(tableName, s);
              PimsTableColumn newCol = g.AddColumn(r.Field[1]);
              newRow[newCol] = 1;
              ++rowInd;
            }

          }

          // add blender FEED ROW
          tableName = pimsModel.nameConcat("EBAL", s2);
          // EBAL and LBAL get −1 on every micro-cut column; chg then gets +1 in EBAL, and each
          // product column of this crude unit +1 in LBAL.
          s = "Feed Balance";
          PimsTableRow eBalRow = g.AddRow(tableName, s);

          // add product limit row
          tableName = pimsModel.nameConcat("LBAL", s2);
          s = "Product Limit Row";
          PimsTableRow lBalRow = g.AddRow(tableName, s);

          foreach (PimsTableColumn c1 in g.Columns)
          {
            eBalRow[c1] = -1.0;
            lBalRow[c1] = -1.0;
          }

          // chg is added after the −1 loop, so only micro-cut columns carry −1 in EBAL and LBAL.
          PimsTableColumn chgCol = g.AddColumn("chg");
          eBalRow[chgCol] = 1.0;

          // add the products for the crudes
          foreach (PimsTableRow r in t_NCRDCUTS.Rows)
          {
            if (r.Field[0] != s2) continue;
            string colName = r.Field[1];
            PimsTableColumn makeCol = g.AddColumn(colName);
            g[lBalRow.Name, colName] = 1;
          }

          // Each product gets a yield row with −1 in its column; the row is named after the
          // product's pool when NCUTPOOL lists it in one, so cut X in pool P writes to the yield
          // row of P.
          foreach (PimsTableRow r in t_NCRDCUTS.Rows)
          {
            if (r.Field[0] != s2)
              continue;
            string rowName0 = r.Field[1];
            string rowName = rowName0;
            PimsTableRow readyToAdd = null;
            if (t_NCUTPOOL != null)
            {
              PimsTableRow matchingRow = t_NCUTPOOL.Rows[r.Name];
              if (matchingRow != null)
              {
                foreach (PimsTableColumn poolCol in matchingRow.SparseColumnEntries)
                {
                  if (matchingRow[poolCol] != PimsModel.NOVALUE)
                  {
                    rowName = poolCol.Name;
                    break;
                  }
                }
              }
            }

            tableName = pimsModel.nameConcat(volWtKey, rowName);
            s = r.Text;
            readyToAdd = g.AddRow(tableName, s);
            
            // The coefficient goes in the product's own column even when the row is named after
            // its pool.
            g[tableName, rowName0] = -1.0;
          }
          // ATM, VAC and UBAL rows of ATMDISTL become UBAL rows with their value on every
          // micro-cut column.
          foreach (PimsTableRow r in t_ATMDISTL.Rows)
          {
            if (r.Field[0] == "ATM" || r.Field[0] == "VAC" || r.Field[0] == "UBAL")
            {
              double raw = r[colAtm];
              if (raw != PimsModel.NOVALUE)
              {
                tableName = pimsModel.nameConcat("UBAL", r.Field[1]);
                s = r.Text;
                PimsTableRow newRow = g.AddRow(tableName, s);
                int colCt = 0;
                foreach (PimsTableColumn cc in g.Columns)
                {
                  if (colCt == rowInd)
                    break;                      // only select from subList
                  newRow[cc] = raw;
                  ++colCt;
                }
              }
            }
          }
          // Tower rows become capacity rows named with the row's first letter, T and the tower
          // value, so an ATMTWR entry of 2 gives AT2, with 1 on every micro-cut column.
          foreach (PimsTableRow r in t_ATMDISTL.Rows)
          {
            if (r.Field[0] == "ATMTWR" || r.Field[0] == "VACTWR" || r.Field[0] == "OTHTWR")
            {
              double raw = (double)r[colAtm];
              if (raw != PimsModel.NOVALUE)
              {
                string name = r.Field[0].Substring(0, 1) + "T" + raw.ToString();
                tableName = pimsModel.nameConcat("CCAP", name);
                s = "Tower Capacity";
                PimsTableRow newRow = g.AddRow(tableName, s);
                int colCt = 0;
                foreach (PimsTableColumn cc in g.Columns)
                {
                  if (colCt == rowInd)
                    break;                      // only select from subList
                  newRow[cc] = 1;
                  ++colCt;
                }
              }
            }
          }

          // add the mass balance for each pool (pools without member cuts have the cuts added,
          // pools with member cuts will have the member cuts added in FCCDLTL setup
          foreach (PimsTableRow r in t_NCRDCUTS.Rows)
          {
            // Pool balances: a product cut without an NCUTPOOL row is skipped; otherwise prodName
            // becomes the pool it lists, and onlyMember stays true when that pool is the cut
            // itself. The pool needs a PGUESS row; without one a message chosen by the
            // m_1crude_1pool lists is added and the data is marked bad.
            if (r.Field[0] != s2) continue;
            if (r["PURECOMP"] != PimsModel.NOVALUE)
              continue;
            string prodName0 = r.Field[1];
            string prodName = prodName0;
            bool onlyMember = true;
            if (t_NCUTPOOL != null)
            {
              PimsTableRow matchingRow = t_NCUTPOOL.Rows[r.Name];
              if (matchingRow == null)
                continue;
              foreach (PimsTableColumn poolCol in matchingRow.SparseColumnEntries)
              {
                if (matchingRow[poolCol] != PimsModel.NOVALUE)
                {
                  prodName = poolCol.Name;
                  if (prodName0 == prodName)
                  {
                    onlyMember = true;
                    break;
                  }
                  onlyMember = false;
                  break;
                }
              }
            }
            PimsTableRow msm_QSUPL = t_PGUESS.Rows[prodName];
            if (msm_QSUPL == null)
            {
              if (!onlyMember)
              {
                PimsMessage message = new PimsMessage("IDS_E660", new string[0], "", "", new string[] { prodName });
                PimsSession.Singleton.PimsMessages.Add(message);
              }
              else if (pimsModel.m_1crude_1pool_Aa.Contains(prodName) == true)
              {
                PimsMessage message = new PimsMessage("IDS_E660_1", new string[0], "", "", new string[] { prodName, r.Name });
                PimsSession.Singleton.PimsMessages.Add(message);
              }
              else if (pimsModel.m_1crude_1pool_Pp.Contains(prodName) == true)
              {
                PimsMessage message = new PimsMessage("IDS_E660", new string[0], "", "", new string[] { prodName });
                PimsSession.Singleton.PimsMessages.Add(message);
              }
              else if (pimsModel.m_1crude_1pool_Pa.Contains(prodName) == true)
              {
                PimsMessage message = new PimsMessage("IDS_E660_3", new string[0], "", "", new string[] { prodName });
                PimsSession.Singleton.PimsMessages.Add(message);
              }
              badSCD = true;
              continue;
            }
            // The RBAL row gets −1 on the cut here and +1 on the pool in Spol, and each PGUESS
            // quality set for the pool adds an R, quality, pool row with −999 on the cut here and
            // 999 on the pool in Spol.
            tableName = pimsModel.nameConcat("RBAL", prodName);
            s = "Pool Balance " + prodName;
            PimsTableRow crudRBAL = g.AddRow(tableName, s);
            g[tableName, prodName0] = -1;

            // blend pool
            PimsTableRow rbalRow = g1.AddRow(tableName, s);
            PimsTableColumn rbalCol = g1.AddColumn(prodName);
            rbalRow[rbalCol] = 1;

            foreach (PimsTableColumn c_qsupl in t_PGUESS.Columns)
            {
              if (msm_QSUPL[c_qsupl] != PimsModel.NOVALUE)
              {
                tableName = pimsModel.nameConcat("R", c_qsupl.Name, prodName);
                s = c_qsupl.Name + " Balance";
                PimsTableRow crudQBLN = g.AddRow(tableName, s);
                g[tableName, prodName0] = -999;
                PimsTableRow blnQSUPL = g1.AddRow(tableName, s);
                blnQSUPL[rbalCol] = 999;
              }
            }
          }

          // add sub-model product rows for FCC column rows
          foreach (PimsTableColumn c in t_NCRDROWS.Columns)
          {
            // NCRDROWS columns whose first field is this crude unit add rows to its submodel: a
            // named product column gets the value, while crd applies it to every micro-cut column.
            // A product missing from the submodel gives IDS_W034_2.
            string smdl = c.Field[0];
            if (smdl != s2) continue;

            string prodname = c.Field[1];
            PimsTableColumn msm_PROD = g.Columns[prodname];

            if (msm_PROD == null && prodname != "crd")
            {
              PimsMessage message = new PimsMessage("IDS_W034_2", new string[] { "NCRDROWS" }, c.Name, "", new string[] { c.Name, "NCRDROWS" });
              PimsSession.Singleton.PimsMessages.Add(message);
            }
            else
            {
              foreach (PimsTableRow r in t_NCRDROWS.Rows)
              {
                double d3 = r[c];
                double qualMult = d3;
                if (d3 == PimsModel.NOVALUE)
                  continue;

                string fld1 = r.Field[1];
                int colIdx = 0;
                foreach (PimsTableColumn c2 in g.Columns)
                {
                  ++colIdx;
                  if (msm_PROD != null && msm_PROD != c2 || msm_PROD == null && colIdx > rowInd)
                    continue;
                  // good2put set to true here means the row is not written: for rows keyed by
                  // Keys[10], [19], [14] or [5] when the third field is set and differs from the
                  // crude unit's last character, for Keys[27] the same with the fourth field, and
                  // for Keys[49] when the second field, with . matching any character, differs
                  // from the crude unit name; mask A.C matches ABC.
                  bool good2put = false;
                  string rowName = r.Name;
                  if (r.SystemKey.Value == pimsModel.Keys[10] || r.SystemKey.Value == pimsModel.Keys[19] || r.SystemKey.Value == pimsModel.Keys[14] || r.SystemKey.Value == pimsModel.Keys[5])
                  {
                    rowName = pimsModel.nameConcat(r.Field[0], r.Field[1]);
                    if (r.Field[2] != null && r.Field[2] != s2.Substring(s2.Length - 1, 1))
                      good2put = true;
                  }
                  else if (r.SystemKey.Value == pimsModel.Keys[27])
                  {
                    rowName = pimsModel.nameConcat(r.Field[0], r.Field[1], r.Field[2]);
                    if (r.Field[3] != null && r.Field[3] != s2.Substring(s2.Length - 1, 1))
                      good2put = true;
                  }
                  else if (r.SystemKey.Value == pimsModel.Keys[49])
                  {
                    rowName = pimsModel.nameConcat(r.Field[0], r.Field[1]);
                    string rowFld = r.Field[1];
                    int len1 = rowFld.Length;
                    if (s2.Length < len1)
                      len1 = s2.Length;
                    for (int itc = 0; itc < len1; ++itc)
                    {
                      if ((rowFld.Substring(itc, 1) != ".") && (rowFld.Substring(itc, 1) != s2.Substring(itc, 1)))
                      {
                        good2put = true;
                        break;
                      }
                    }
                  }
                  if (good2put == false)
                  {
                    // A ±999 entry is replaced by the crude's pure component value from QROWS row
                    // Q + field + crd, keeping the sign; without such a value nothing is written.
                    if (d3 == 999 || d3 == -999) // make sure pure component values make sense
                    {
                      PimsTableColumn pgCol = null;
                      if (t_QROWS != null)
                        pgCol = t_QROWS.Columns[c2.Name];
                      if (pgCol == null)
                        continue;
                      microCutFVT = pimsModel.nameConcat("Q", fld1, "crd");
                      PimsTableRow pgRow = null;
                      if (t_QROWS != null)
                        pgRow = t_QROWS.Rows[microCutFVT];
                      if (pgRow == null)
                        continue;
                      double pgval = pgRow[pgCol];
                      if (pgval == PimsModel.NOVALUE)
                        continue;
                      if (d3 < 0)
                        qualMult = -pgval;
                      else
                        qualMult = pgval;
                    }
                    PimsTableRow crudRow = g.AddRow(rowName, r.Text);
                    crudRow[c2] = qualMult;
                  }
                }
              }
            }
          }
          // remove unconstrained cut qualities
          bool removed = false;
          // Cut control rows for qualities with MIN or MAX columns: each product cut of this unit
          // with a value gets a row with 1 on its column, preceded once by PBLKREM and once per
          // quality by a REM header. A cut with both bounds gets one row, from the MIN column,
          // because a MAX column only counts when no MIN value is present.
          int tt = 100;  // arbitrary start of cutrem row suffixNumber

          foreach (PimsTableColumn c in t_NCRDCUTS.Columns) // cut quality
          {
            bool removed2 = false;
            string prefix = c.Field[0];
            string suffix = c.Field[1];
            if (suffix == PimsModel.SHORT_MIN || suffix == PimsModel.SHORT_MAX)
            {
              foreach (PimsTableRow r in t_NCRDCUTS.Rows)
              {
                if (r.Field[0] != s2) continue;
                PimsTableColumn g1col = g.Columns[r.Field[1]];
                if (g1col != null && r["PURECOMP"] == PimsModel.NOVALUE && r[c] != PimsModel.NOVALUE)
                {
                  tableName = "";
                  if (suffix == PimsModel.SHORT_MIN)
                    tableName = pimsModel.nameConcat(prefix, PimsModel.SHORT_MAX);
                  else
                    tableName = pimsModel.nameConcat(prefix, PimsModel.SHORT_MIN);
                  PimsTableColumn cqel = t_NCRDCUTS.Columns[tableName];
                  if (cqel == null || r[cqel] == PimsModel.NOVALUE || suffix != PimsModel.SHORT_MAX)
                  {
                    if (removed == false)
                    {
                      tableName = "PBLKREM";
                      g.AddRow(tableName);
                      removed = true;
                    }
                    if (removed2 == false)
                    {
                      tableName = pimsModel.nameConcat("P", prefix, "REM");
                      s = prefix + " Cut Controls";
                      g.AddRow(tableName, s);
                      removed2 = true;
                    }
                    // Row suffixes come from tt: 100 gives "1002", characters 1 to 3 "002", so
                    // A002; 101 gives A012 and 110 gives A102.
                    microCutFVT = tt.ToString() + "2";
                    microCutFVT = "A" + microCutFVT.Substring(1, 3);
                    tableName = pimsModel.nameConcat("P", prefix, microCutFVT);
                    s = "  " + prefix + " Cut " + g1col.Name;
                    PimsTableRow newRow = g.AddRow(tableName, s);
                    newRow[g1col] = 1;

                    ++tt;
                  }
                }
              }
            }
          }
          // Applied once every row and column of the submodel exists.
          g.SetGlobalTags();
        }

        // estimate missing ECPEST values from the ECP bounds or the T90/T95 limits
        PimsTableColumn c_t95min = t_NCRDCUTS.Columns["T95MIN"];
        PimsTableColumn c_t95max = t_NCRDCUTS.Columns["T95MAX"];
        PimsTableColumn c_t90min = t_NCRDCUTS.Columns["T90MIN"];
        PimsTableColumn c_t90max = t_NCRDCUTS.Columns["T90MAX"];
        // ECPEST for product cuts without one: the midpoint of ECPMIN and ECPMAX, or whichever is
        // set; failing that the T90 or T95 limits, T90 preferred, as a midpoint or 0.9 of a single
        // limit. ECPMIN 300 and ECPMAX 400 give 350; only T95MAX 500 gives 450. With nothing,
        // ECPEST is 0 and the data is bad (IDS_E675).
        foreach (PimsTableRow r in t_NCRDCUTS.Rows)
        {
          if (r["PURECOMP"] != PimsModel.NOVALUE || r["ECPEST"] != PimsModel.NOVALUE) continue;
          double ecpEst = PimsModel.NOVALUE;
          double ecpLo = r["ECPMIN"];
          double ecpHi = r["ECPMAX"];
          if (ecpLo != PimsModel.NOVALUE && ecpHi != PimsModel.NOVALUE)
            ecpEst = (ecpLo + ecpHi) / 2.0;
          else if (ecpLo != PimsModel.NOVALUE)
            ecpEst = ecpLo;
          else if (ecpHi != PimsModel.NOVALUE)
            ecpEst = ecpHi;
          if (ecpEst != PimsModel.NOVALUE)
          {
            r["ECPEST"] = ecpEst;
          }
          else
          {
            ecpLo = PimsModel.NOVALUE;
            ecpHi = PimsModel.NOVALUE;
            if (c_t95min != null)
              ecpLo = r[c_t95min];
            if (c_t95max != null)
              ecpHi = r[c_t95max];
            if (c_t90min != null && r[c_t90min] != PimsModel.NOVALUE)
              ecpLo = r[c_t90min];
            if (c_t90max != null && r[c_t90max] != PimsModel.NOVALUE)
              ecpHi = r[c_t90max];
            if (ecpLo != PimsModel.NOVALUE && ecpHi != PimsModel.NOVALUE)
              ecpEst = (ecpLo + ecpHi) / 2.0;
            else if (ecpHi != PimsModel.NOVALUE)
              ecpEst = 0.9 * ecpHi;
            else if (ecpLo != PimsModel.NOVALUE)
              ecpEst = 0.9 * ecpLo;
            if (ecpEst != PimsModel.NOVALUE)
            {
              r["ECPEST"] = ecpEst;
            }
            else
            {
              r["ECPEST"] = 0.0;
              PimsMessage message = new PimsMessage("IDS_E675", new string[] { t_NCRDCUTS.TableName }, "", "", new string[] { r.Name });
              PimsSession.Singleton.PimsMessages.Add(message);
              badSCD = true;
            }
          }
        }

        // Test run only: WEIGHT and ASTMTEST rows are added to TESTRUN; a quality column without a
        // weight gets 1, or 1000 for MIX and YIELD, with warning IDS_W683, and missing
        // repeatability becomes 0. Bound and control columns are left out.
        if (bTestrun == true)
        {
          // include ASTM test weights
          tableName = "WEIGHT";
          s = "Weight Factor";
          PimsTableRow weightRow = t_TESTRUN.AddRow(tableName, s);
          tableName = "ASTMTEST";
          s = "ASTM Repeatability";
          PimsTableRow repeatRow = t_TESTRUN.AddRow(tableName, s);
          foreach (PimsTableColumn c in t_TESTRUN.Columns)
          {
            string s1 = c.Name;
            if (s1 == "TOPMIN"
              || s1 == "TOPMAX"
                || s1 == "BTMMIN"
                  || s1 == "BTMMAX"
                    || s1 == "INTMIN"
                      || s1 == "INTMAX"
                        || s1 == "ECPMIN"
                          || s1 == "ECPMAX")
              continue;
            if (s1 == "SITOP" || s1 == "SIBTM" || s1 == "ECPINT" || s1 == "ECPEST" || s1 == "WEIGHT") continue;

            if (weightRow[c] == PimsModel.NOVALUE)
            {
              val1 = 1.0;
              if (s1 == "MIX" || s1 == "YIELD")
                val1 = 1000.0;
              weightRow[c] = val1;
              string value1 = val1.ToString("F1");
              PimsMessage message = new PimsMessage("IDS_W683", new string[0], "", "", new string[] { value1, c.Name });
              PimsSession.Singleton.PimsMessages.Add(message);
            }
            if (repeatRow[c] == PimsModel.NOVALUE)
            {
              repeatRow[c] = 0;
            }
          }
          // allSign lists the distinct first fields of TESTRUN component rows, one per test-run
          // blend.
          ArrayList allSign = new ArrayList();
          foreach (PimsTableRow r in t_TESTRUN.Rows)
          {
            if (r.Name == "WEIGHT" || r.Name == "ASTMTEST") continue;
            if (r.Field[1] != null)
            {
              string rowField = r.Field[0];
              if (!allSign.Contains(rowField))
                allSign.Add(rowField);
            }
          }
          // MIX is required. Each blend needs at least one positive entry, and MIX entries summing
          // outside 0.99 to 1.01 are divided by their sum: 0.5 and 0.3 become 0.625 and 0.375.
          PimsTableColumn c_mix = t_TESTRUN.Columns["MIX"];
          if (c_mix == null)
          {
            PimsMessage message = new PimsMessage("IDS_E667", new string[0], "", "", new string[0]);
            PimsSession.Singleton.PimsMessages.Add(message);
            badSCD = true;
          }
          else
          {
            foreach (string sign in allSign)
            {
              int nbrRows = 0;
              int nbrRnz = 0;
              double tot = 0.0;
              foreach (PimsTableRow r in t_TESTRUN.Rows)
              {
                if (r.Field[0] != sign) continue;
                ++nbrRows;
                double mixEntry = r[c_mix];
                if (mixEntry != PimsModel.NOVALUE && mixEntry > 0.0)
                {
                  ++nbrRnz;
                  tot = tot + mixEntry;
                }
              }
              if (nbrRows > 0 && nbrRnz == 0)
              {
                PimsMessage message = new PimsMessage("IDS_E668", new string[0], "", "", new string[] { sign });
                PimsSession.Singleton.PimsMessages.Add(message);
                badSCD = true;
              }
              if (nbrRnz > 0)
              {
                if (tot < .99 || tot > 1.01)
                {
                  foreach (PimsTableRow r in t_TESTRUN.Rows)
                  {
                    if (r.Field[0] != sign) continue;
                    double mixEntry = r[c_mix];
                    if (mixEntry != PimsModel.NOVALUE)
                      r[c_mix] = mixEntry / tot;
                  }
                  PimsMessage message = new PimsMessage("IDS_W682", new string[0], "", "", new string[] { sign });
                  PimsSession.Singleton.PimsMessages.Add(message);
                }
              }
            }
          }

          // populate weights if missing
          PimsTableColumn c_weight = t_TESTRUN.AddColumn("WEIGHT");

          // YIELD is required. Positive yields per blend may not sum above 1.000001, and a sum
          // below 0.9 is warned about. A missing WEIGHT takes the row's yield, and weights are
          // then divided by their sum: yields 0.6 and 0.3 give 0.667 and 0.333; a sum of 0 or less
          // sets each to 1.
          PimsTableColumn c_yield = t_TESTRUN.Columns["YIELD"];
          if (c_yield == null)
          {
            PimsMessage message = new PimsMessage("IDS_E669", new string[0], "", "", new string[0]);
            PimsSession.Singleton.PimsMessages.Add(message);
            badSCD = true;
          }
          else
          {
            foreach (string sign in allSign)
            {
              double textMax = 0.0;
              double textMixMax = 0.0;
              int nbrRnz = 0;
              foreach (PimsTableRow r in t_TESTRUN.Rows)
              {
                if (r.Field[0] != sign)
                  continue;
                ++nbrRnz;
                val1 = r[c_yield];
                if (val1 != PimsModel.NOVALUE && val1 > 0.0)
                  textMax = textMax + val1;
                double valWeight = r[c_weight];
                if (valWeight == PimsModel.NOVALUE && val1 != PimsModel.NOVALUE)
                {
                  valWeight = val1;
                  r[c_weight] = valWeight;
                }
                if (valWeight != PimsModel.NOVALUE)
                  textMixMax = textMixMax + valWeight;
              }
              if (textMax > 1.000001)
              {
                PimsMessage message = new PimsMessage("IDS_E673", new string[0], "", "", new string[] { sign });
                PimsSession.Singleton.PimsMessages.Add(message);
                badSCD = true;
              }
              else if (nbrRnz > 0 && textMax < .9)
              {
                PimsMessage message = new PimsMessage("IDS_W681", new string[0], "", "", new string[] { sign });
                PimsSession.Singleton.PimsMessages.Add(message);
              }
              foreach (PimsTableRow r in t_TESTRUN.Rows)
              {
                if (r.Field[0] != sign) continue;
                if (r[c_yield] != PimsModel.NOVALUE)
                {
                  if (textMixMax <= 0.0)
                    r[c_weight] = 1.0;
                  else if (textMixMax != 1.0)
                    r[c_weight] = r[c_weight] / textMixMax;
                }
              }
            }
          }
          // estimate ECPEST from the distillation temperatures if not present
          PimsTableColumn c_t00 = t_TESTRUN.Columns["T10"];
          // ECPEST is filled from the lowest-numbered of T10, T20, T30, T40 and T50 present, since
          // each later assignment overrides the earlier one.
          PimsTableColumn c_tnd1 = t_TESTRUN.Columns["T20"];
          PimsTableColumn c_tnd2 = t_TESTRUN.Columns["T30"];
          PimsTableColumn c_tnd4 = t_TESTRUN.Columns["T40"];
          PimsTableColumn c_tnd5 = t_TESTRUN.Columns["T50"];
          foreach (PimsTableRow r in t_TESTRUN.Rows)
          {
            if (r[c_ecpest] != PimsModel.NOVALUE) continue;
            double val2 = PimsModel.NOVALUE;
            if (c_tnd5 != null && r[c_tnd5] != PimsModel.NOVALUE)
              val2 = r[c_tnd5];
            if (c_tnd4 != null && r[c_tnd4] != PimsModel.NOVALUE)
              val2 = r[c_tnd4];
            if (c_tnd2 != null && r[c_tnd2] != PimsModel.NOVALUE)
              val2 = r[c_tnd2];
            if (c_tnd1 != null && r[c_tnd1] != PimsModel.NOVALUE)
              val2 = r[c_tnd1];
            if (c_t00 != null && r[c_t00] != PimsModel.NOVALUE)
              val2 = r[c_t00];
            r[c_ecpest] = val2;
          }
          // check to see if TND and T00 columns exist... if not, add them
          ArrayList tndColsNames = new ArrayList();
          // Distillation points: T00 at 0 percent, TND at 100, plus each Tnn column at nn percent.
          // The two lists are sorted separately yet stay aligned, because two-digit names sort
          // like their numbers and TND sorts after them: columns T10 and T50 give T00, T10, T50,
          // TND at 0, 10, 50, 100.
          ArrayList tndVals = new ArrayList();
          tndColsNames.Add("T00");
          tndColsNames.Add("TND");
          tndVals.Add(0.0);
          tndVals.Add(100.0);
          foreach (PimsTableColumn c in t_TESTRUN.Columns)
          {
            string v = c.Name;
            if (v.Substring(0, 1) == "T" && v.Length == 3 && (pimsModel.isNumber(v.Substring(1, 2))))
            {
              tndColsNames.Add(v);
              double valWeight = Convert.ToDouble(v.Substring(1, 2));
              tndVals.Add(valWeight);
            }
          }
          tndColsNames.Sort();
          tndVals.Sort();
          int tndct = tndVals.Count;
          double[] xtnd = new double[tndct];
          double[] ytnd = new double[tndct];
          int tndct2 = 0;
          foreach (double d in tndVals)
          {
            xtnd[tndct2] = d;
            ++tndct2;
          }
          // inps collects each micro-cut's percent of the reconstituted blend.
          double[] inps = new double[microCutNames.Count];
          foreach (string sign in allSign)
          {
            bool good = false;
            bool err = false;
            // Only blends with a RECN row are reconstituted. Each component with a positive yield
            // needs a value in every distillation column present; otherwise the RECN row is marked
            // for deletion with warning IDS_W685.
            tableName = pimsModel.nameConcat(sign, "RECN");
            PimsTableRow discntRow = t_TESTRUN.Rows[tableName];
            if (discntRow != null)
            {
              good = true;
              foreach (PimsTableRow r in t_TESTRUN.Rows)
              {
                if (r.Field[0] != sign) continue;
                {
                  if (r[c_yield] != PimsModel.NOVALUE && r[c_yield] > 0.0)
                  {
                    foreach (string name in tndColsNames)
                    {
                      PimsTableColumn tndCol = t_TESTRUN.Columns[name];
                      if (tndCol != null)
                      {
                        if (r[tndCol] == PimsModel.NOVALUE)
                        {
                          good = false;
                          err = true;
                          discntRow.MarkRowForDelete = true;
                          PimsMessage message = new PimsMessage("IDS_W685", new string[0], "", "", new string[] { discntRow.Name });
                          PimsSession.Singleton.PimsMessages.Add(message);
                          break;
                        }
                      }
                    }
                    if (err)
                      break;
                  }
                }
              }
              if (good)
              {
                // The reconstituted blend becomes a MICROCUT column named after the RECN row; fin
                // gets each component's MIX share at its MICROCUT column position, Index being
                // one-based, divided by the total.
                t_MICROCUT.AddColumn(discntRow.Name);
                int sizeArray = t_MICROCUT.Columns.ColumnList.Count;
                double[] fin = new double[sizeArray];
                int jj = 0;
                while (jj < sizeArray)
                {
                  fin[jj] = 0.0;
                  ++jj;
                }
                double tot = 0.0;
                foreach (PimsTableRow r in t_TESTRUN.Rows)
                {
                  if (r.Field[0] != sign)
                    continue;
                  if (r != discntRow)
                  {
                    double wt = r[c_mix];
                    if (wt != PimsModel.NOVALUE && wt > 0.0)
                    {
                      PimsTableColumn colAcc = t_MICROCUT.Columns[r.Field[1]];
                      fin[colAcc.Index - 1] = wt;
                      tot = tot + wt;
                    }
                  }
                }
                if (tot > 0.0)
                {
                  int ix = 0;
                  while (ix < sizeArray)
                  {
                    fin[ix] = fin[ix] / tot;
                    ++ix;
                  }
                }
                int ix3 = 0;
                while (ix3 < its)
                {
                  inps[ix3] = 0.0;
                  ++ix3;
                }
                foreach (PimsTableRow c in t_TESTRUN.Rows)
                {
                  if (c.Field[0] != sign)
                    continue;
                  double wt = c[c_yield];
                  if (wt == PimsModel.NOVALUE || wt <= 0.0)
                    continue;
                  // Each component's curve maps temperature to cumulative percent; a missing T00
                  // is extrapolated from the next two points and a missing TND from the last two.
                  // Each micro-cut gets the rise in cumulative percent since the previous FVT,
                  // clamped to 0–100, times the component's yield: cumulative 20, 55, 100 with
                  // yield 0.5 gives 10, 17.5, 22.5.
                  int ij = -1;
                  PimsSpline spline1 = null;
                  foreach (string name in tndColsNames)
                  {
                    ++ij;
                    ytnd[ij] = PimsModel.NOVALUE;
                    PimsTableColumn tndColumn = t_TESTRUN.Columns[name];
                    if (tndColumn != null)
                      ytnd[ij] = c[tndColumn];
                  }
                  if (ytnd[0] == PimsModel.NOVALUE)
                  {
                    double extrap1 = 0.0;
                    if (xtnd[2] > xtnd[1])
                      extrap1 = (ytnd[2] - ytnd[1]) / (xtnd[2] - xtnd[1]);
                    ytnd[0] = ytnd[1] - extrap1 * (xtnd[1] - xtnd[0]);
                  }
                  if (ytnd[tndct - 1] == PimsModel.NOVALUE)
                  {
                    double extrap2 = 0.0;
                    if (xtnd[tndct - 2] > xtnd[tndct - 3])
                      extrap2 = (ytnd[tndct - 2] - ytnd[tndct - 3]) / (xtnd[tndct - 2] - xtnd[tndct - 3]);
                    ytnd[tndct - 1] = ytnd[tndct - 2] + extrap2 * (xtnd[tndct - 1] - xtnd[tndct - 2]);
                  }
                  spline1 = new PimsSpline(ytnd, xtnd, tndColsNames.Count);
                  double deltPercent = 0.0;
                  double cumuPercent = 0.0;
                  int j1 = 0;
                  foreach (double d in resfvts)
                  {
                    spline1.SplineEvaluate(d, out cumuPercent);
                    if (cumuPercent < 0)
                      cumuPercent = 0;
                    if (cumuPercent > 100.0)
                      cumuPercent = 100.0;
                    double v4 = cumuPercent - deltPercent;
                    deltPercent = cumuPercent;
                    inps[j1] = inps[j1] + v4 * wt;
                    ++j1;
                  }
                }
                // A total below 100 is made up at the light end: added to the first cut when it
                // already has yield, put into it when only it is empty, otherwise split 25 and 75
                // percent over the last two empty leading cuts; 90 percent with three empty
                // leading cuts gives 2.5 and 7.5.
                double totalPercent = 0.0;
                int leadingEmptyCuts = 0;
                bool first2 = false;
                int ic = 0;
                while (ic < its)
                {
                  totalPercent = totalPercent + inps[ic];
                  if (inps[ic] <= 0.0)
                  {
                    if (!first2)
                      ++leadingEmptyCuts;
                  }
                  else
                    first2 = true;
                  ++ic;
                }
                if (totalPercent < 100.0)
                {
                  if (leadingEmptyCuts == 0) {inps[0] = inps[0] + (100.0 - totalPercent);}
                  else if (leadingEmptyCuts == 1) {inps[0] = 100.0 - totalPercent; }
                  else
                  {
                    inps[leadingEmptyCuts - 2] = (100.0 - totalPercent) * .25;
                    inps[leadingEmptyCuts - 1] = (100.0 - totalPercent) * .75;
                  }
                }
                // The new column gets each sorted FVT in the cut's FVT row and each percent
                // divided by 100 in its yield row.
                for (ic = 0; ic < its; ++ic)
                {
                  tableName = pimsModel.nameConcat("I", "FVT", microCutNames[ic]);
                  PimsTableRow fvtRow = t_MICROCUT.Rows[tableName];
                  fvtRow[discntRow.Name] = (double)resfvts[ic];
                  tableName = pimsModel.nameConcat(volWtKey, microCutNames[ic]);
                  PimsTableRow yieldRow = t_MICROCUT.Rows[tableName];
                  yieldRow[discntRow.Name] = inps[ic] / 100.0;
                }
                // error fill in remaining qualities for this TESTRUN cut with zero
                foreach (PimsTableColumn t in t_TESTRUN.Columns)
                {
                  string tName = t.Name;
                  if (tName == "MIX" || tName == "YIELD" || tName == "SITOP" || tName == "SIBTM"
                    || tName == "ECPINT" || tName == "ECPEST" || tName == "WEIGHT")
                    continue;
                  if (t.Field[1] != null)
                    continue;
                  if (tName.Substring(0, 1) == "T" && pimsModel.isNumber(tName.Substring(1, 2)))
                    continue;
                  foreach (PimsTableRow r1 in t_MICROCUT.Rows)
                  {
                    if (r1.Field[0] != "I" || r1.Field[1] != t.Name)
                      continue;
                    {
                      tableName = pimsModel.nameConcat(volWtKey, r1.Field[2]);
                      PimsTableRow fvtRow = t_MICROCUT.Rows[tableName];
                      if (fvtRow == null)
                        continue;
                      double weightSum = 0.0;
                      double propValSum = 0.0;
                      foreach (PimsTableColumn colAcc in t_MICROCUT.Columns)
                      {
                        if (colAcc.Name == discntRow.Name)
                          continue;
                        {
                          tableName = pimsModel.nameConcat(sign, colAcc.Name);
                          double massfraction = t_TESTRUN[tableName, "MIX"];
                          if (massfraction == 0.0 || massfraction == PimsModel.NOVALUE) continue;
                          double yield = t_MICROCUT[fvtRow, colAcc];
                          double propVal = t_MICROCUT[r1, colAcc];
                          if (yield == PimsModel.NOVALUE || propVal == PimsModel.NOVALUE)
                          {
                            weightSum = 0.0;
                            propValSum = 0.0;
                            break;
                          }
                          weightSum = weightSum + yield * massfraction;
                          propValSum = propValSum + yield * massfraction * propVal;
                        }
                      }
                      if (weightSum > 0.0)
                        t_MICROCUT[r1.Name, discntRow.Name] = propValSum / weightSum;
                    }
                  }
                }
              }
            }
          }
          // Removes RECN rows marked invalid above and parses the tags again.
          t_TESTRUN.ClearDeletedRows();
          t_TESTRUN.ParseRowColTags();
        }
      }
      catch (Exception e)
      {
        // Any exception is reported through NotifyMessage as an error and counted as a serious
        // data error, so the caller sees true.
        string msg = "Unhandled exception in PrepareSCE: " + e.Message;
        NotifyMessage(MessageType.Error, msg);
        badSCD = true;
      }
      return badSCD;
    }

    /// <summary>
    /// Create the handle for XLPCrudeModel object.
    /// </summary>
    /// <returns>True if exit status is good, otherwise false.</returns>
    private bool CreateSCD()
    {
      // Creates the engine model as a closed-form model; Configure calls this first and stops if
      // it fails.
      int status = _scdAccess.XSCDcreate((int)SynesisOptimizationModel.XTYPE_CLOSED_FORM, "", "", "");
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Destroy the handle and free the memory of XLPCrudeModel object.
    /// </summary>
    /// <returns>True if exit status is good, otherwise false.</returns>
    public bool DestroySCD()
    {
      // Releases the engine model; Configure does not call this on its failure paths, so the
      // caller decides when to destroy it.
      int status = _scdAccess.XSCDdestroy();
      if (status == 0)
        return true;
      return false;
    }

    /// <summary>
    /// Configure the SCE.
    /// </summary>
    /// <param name="pimsModel">IN - The PIMS Model with processed data.</param>
    /// <param name="bTestrun">IN - Whether TestRun is selected or not.</param>
    /// <param name="errMsg">OUT -  Error Message if an error occurs while generate the SCD</param>    
    /// <returns>True if exit status is good, otherwise false.</returns>   
    public bool Configure(PimsModel pimsModel, bool bTestrun, out string errMsg, NotifyMessageDelegate NotifyMessage)
    {
      // Creates a new engine model and sends it, in order, preferences, property and temperature
      // types, the micro-cut slate, crudes and assays, columns and feeds, cuts, stream splits,
      // output properties and the output variable set, reading the lists PrepareSCD filled. The
      // order carries dependencies: crudes need the slate, cuts need their column, and the split
      // and output property steps search cutNames, which the cut step fills. The first failing
      // call ends the method with false and an errMsg naming the step, leaving the engine model as
      // it stands.
      errMsg = "";
      string name, name2, tableName;
      if (!CreateSCD())
      {
        errMsg = "Cannot create SCD Model";
        return false;
      }
      // The flow basis follows the model setting; on a weight basis SPV is also passed as
      // SPVOLPROPID.
      string flowBasisParam = "VOLUME";
      if (pimsModel.Settings.VolumeBasis == false)
      {
        flowBasisParam = "WEIGHT";
        if (!SetCrudeMdlPreference("SPVOLPROPID", "SPV"))
        {
          errMsg = "Cannot set SPVOLPROPID to SPV";
          return false;
        }
      }
      if (!SetCrudeMdlPreference("FLOWBASIS", flowBasisParam))
      {
        errMsg = "Cannot set FLOWBASIS to " + flowBasisParam;
        return false;
      }
      // Keys[45] and Keys[42] go in as the weight and volume composition properties, the same keys
      // PrepareSCD uses for yield rows.
      if (!SetCrudeMdlPreference("WTCOMPPROPID", pimsModel.Keys[45]))
      {
        errMsg = "Cannot set WTCOMPPROPID to " + pimsModel.Keys[45];
        return false;
      }
      if (!SetCrudeMdlPreference("VOLCOMPPROPID", pimsModel.Keys[42]))
      {
        errMsg = "Cannot set VOLCOMPPROPID to " + pimsModel.Keys[42];
        return false;
      }
      

      // bounding density reduction 
      if (pimsModel.Settings.SCD_MinCutYieldFraction <= 0.0)
      {
        // A non-positive SCD_MinCutYieldFraction turns product flow bounding off; a positive one
        // is passed as its parameter, formatted by double.ToString with the current culture.
        if (!SetCrudeMdlPreference("BNDPRODFLOWS", "NO"))
        {
          errMsg = "Cannot set BNDPRODFLOWS to NO";
          return false;
        }
      }
      else
      {
        if (!SetCrudeMdlPreference("BNDPRODFLOWPARAM", pimsModel.Settings.SCD_MinCutYieldFraction.ToString()))
        {
          errMsg = "Cannot set BNDPRODFLOWPARAM to " + pimsModel.Settings.SCD_MinCutYieldFraction.ToString();
          return false;
        }
      }

      // The transition range is sent only when positive; otherwise no value is sent for it.
      if (pimsModel.Settings.SCD_TransitionSITOPtoSIBTM > 0.0)
      {
        if (!SetCrudeMdlPreference("DIBIFUNCRANGE", pimsModel.Settings.SCD_TransitionSITOPtoSIBTM.ToString()))
        {
          errMsg = "Cannot set DIBIFUNCRANGE to " + pimsModel.Settings.SCD_TransitionSITOPtoSIBTM.ToString();
          return false;
        }
      }
      // other globals
      if (!SetCrudeMdlPreference("SPGRPROPID", pimsModel.Keys[3]))
      {
        errMsg = "Cannot set SPGRPROPID to " + pimsModel.Keys[3];
        return false;
      }
      if (!SetCrudeMdlPreference("ASSAYCOMPBASIS", "FRACTION"))
      {
        errMsg = "Cannot set ASSAYCOMPBASIS to FRACTION";
        return false;
      }
      if (!SetCrudeMdlPreference("MODELCOMPBASIS", "FRACTION"))
      {
        errMsg = "Cannot set MODELCOMPBASIS to FRACTION";
        return false;
      }
      if (!SetCrudeMdlPreference("DEFLTFLOWLOBND", "0"))
      {
        errMsg = "Cannot set DEFLTFLOWLOBND to 0";
        return false;
      }
      if (!SetCrudeMdlPreference("DEFLTFLOWUPBND", "10000"))
      {
        errMsg = "Cannot set DEFLTFLOWUPBND to 10000";
        return false;
      }
      if (!SetCrudeMdlPreference("VARYSEPINDXPARAMS", "YES"))
      {
        errMsg = "Cannot set VARYSEPINDXPARAMS to YES";
        return false;
      }
      if (!SetCrudeMdlPreference("EXPOSESEPINDXPARAMS", "NO"))
      {
        errMsg = "Cannot set EXPOSESEPINDXPARAMS to NO";
        return false;
      }
      if (!SetCrudeMdlPreference("TIGHTBOUNDING", "YES"))
      {
        errMsg = "Cannot set TIGHTBOUNDING to YES";
        return false;
      }

      string jacMethod = "REGULAR";
      if (!SetCrudeMdlPreference("JAC_METHOD", jacMethod))
      {
        errMsg = "Cannot set JAC_METHOD to " + jacMethod;
        return false;
      }
      if (!SetCrudeMdlPreference("GENPIMSCONSTRAINTS", "YES"))
      {
        errMsg = "Cannot set GENPIMSCONSTRAINTS to YES";
        return false;
      }
      //
      // set generation scope here 
      //
      if (!SetCrudeMdlPreference("GENOBJFUNC", "NO"))
      {
        errMsg = "Cannot set GENOBJFUNC to NO";
        return false;
      }
      // Trace levels 0 to 3 map to NONE, LOW, MEDIUM and HIGH; other values send nothing, and
      // failures here are ignored unlike the other preferences.
      var ix = pimsModel.Settings.XSLP_TraceLevel;
      if (ix == 0)
      {
        SetCrudeMdlPreference("TRACELEVEL", "NONE");
      }
      else if (ix == 1)
      {
        SetCrudeMdlPreference("TRACELEVEL", "LOW");
      }
      else if (ix == 2)
      {
        SetCrudeMdlPreference("TRACELEVEL", "MEDIUM");
      }
      else if (ix == 3)
      {
        SetCrudeMdlPreference("TRACELEVEL", "HIGH");
      }

      // PIMS Critical Property
      // "VOL" property is critical and CANNOT have negative values.
      if (!AddPropertyTypeDef(pimsModel.Keys[42], PROP_BLENDRULE_VOL, false))
      {
        errMsg = " Cannot set PROP_BLENDRULE_VOL for " + pimsModel.Keys[42];
        return false;
      }

      // "WT" property is critical and CANNOT have negative values.
      if (!AddPropertyTypeDef(pimsModel.Keys[45], PROP_BLENDRULE_WT, false))
      {
        errMsg = " Cannot set PROP_BLENDRULE_WT for " + pimsModel.Keys[45];
        return false;
      }
      // Temperatures
      for (ix = 0; ix < PROP_TEMP_SIZE; ++ix)
      {
        // ix is reused as the temperature index: 0 gives T01 with rule 6, 98 gives T99 with rule
        // 104.
        string s1 = "T";
        string passName = s1 + (ix + 1).ToString().PadLeft(2, '0');
        if (!AddAnalysisTypeDef(passName, PROP_BLENDRULE_T01 + ix, true))
        {
          errMsg = " Cannot set PROP_BLENDRULE for " + passName;
          return false;
        }
      }
      // Quality properties (qualities are MICROCUTS additional properties, and can have negative values).
      foreach (PimsQuality qu in qualities)
      {
        int blendIndx = PROP_BLENDRULE_VOL;
        if (qu.WeightQuality == true)
        {
          blendIndx = PROP_BLENDRULE_WT;
        }
        // Bounds widen by 1 percent away from zero, Sign keeping negatives right: ScdMin 5 gives
        // 4.95, ScdMin −2 gives −2.02, ScdMax 10 gives 10.1. SPG's lower bound is raised to at
        // least 0.0495.
        double mult = .01;       // need at least % range for PIMS vagaries
        // add 1% margin around realized values as property constraints for property value bounds  
        double cutpropmin = qu.ScdMin * (1.0 - System.Math.Sign(qu.ScdMin) * mult);
        double cutpropmax = qu.ScdMax * (1.0 + System.Math.Sign(qu.ScdMax) * mult);
        if (qu.Name == "SPG")
          cutpropmin = System.Math.Max(cutpropmin, 0.0495);
        if (!AddPropertyTypeDef(qu.Name, blendIndx,
          cutpropmin, cutpropmax))
        {
          errMsg = " Cannot AddPropertyTypeDefinition for " + qu.Name;
          return false;
        }
      }

      // The slate is defined before any crude, and micro-cuts are added in ascending FVT order,
      // each with its mid point and FVT.
      if (_scdAccess.AddMicroCutSlateDefinition("BaseMicroCutSlate", microCutSlateID) != 0)
      {
        errMsg = " Cannot AddMicroCutSlateDefinition " + microCutSlateID;
        return false;
      }

      int index = 0;
      foreach (string cut in microCutNames)
      {
        if (_scdAccess.AddMicroCutDefToSlate("BaseMicroCutSlate", cut, microCutMids[index],
          microCutFVTs[index], false) != 0)
        {
          errMsg = " Cannot set AddMicroCutDefToSlate to " + cut + " for FVT " + microCutFVTs[index];
          return false;
        }
        ++index;
      }

      // One engine crude per entry in crudes, base and alias alike.
      foreach (PimsMaterial mt in crudes)
      {
        if (!AddCrudeDef(mt.Name))
        {
          errMsg = " Cannot AddCrudeDef for " + mt.Name;
          return false;
        }
      }

      // Assays: for each MICROCUT column whose material is in crudes, rows are read in order and
      // grouped by property; each group's values go into crude_props at their micro-cut index and
      // are sent when the property changes and after the last row. This relies on the rebuilt
      // MICROCUT keeping each property's rows together. For row types 42 and 45 the property is
      // Field[0] and the cut Field[1]; for 16, Field[1] and Field[2]; other rows and FVT are
      // skipped.
      PimsTable InData = pimsModel.MICROCUT;
      double[] crude_props = new double[microCutNames.Count];

      //
      // assay property information
      foreach (PimsTableColumn c in InData.Columns)     // Crude
      {
        PimsMaterial mt = pimsModel.Tags.Materials(c.Name);
        if (mt != null && crudes.Contains(mt))          // in base-crudes
        {
          string priorName = "";
          foreach (PimsTableRow r in InData.Rows)   // MicroCut property
          {
            if (r[c] != PimsModel.NOVALUE)
            {
              int i = 0;
              int j = 0;
              name2 = "";
              if (r.RowTypeCode == 42 || r.RowTypeCode == 45)
              {
                i = 0;
                name2 = r.Field[1];
              }
              else if (r.RowTypeCode == 16)
              {
                i = 1;
                name2 = r.Field[2];
              }
              else
                continue;
              if (r.Field[i] == "FVT")
                continue;                       // skip FVTS, special handling
              if (r.Field[i] != priorName)
              {
                if (priorName != "")
                {
                  if (!AddCrudeAssayProperty(c.Name, priorName, crude_props))
                  {
                    errMsg = "Cannot AddCrudeAssayProperty to " + c.Name + " for " + priorName;
                    return false;
                  }
                }
                priorName = r.Field[i];
                // zero out all crude assay values
                Array.Clear(crude_props, 0, crude_props.GetLength(0));
                // Next, iterate over each micro-cut, set the crude-property value
                j = microCutNames.IndexOf(name2);

                if (j >= 0)
                  crude_props[j] = r[c];         // set value for micro-cut
              }
              else
              {
                j = microCutNames.IndexOf(name2);
                if (j >= 0)
                  crude_props[j] = r[c];
              }
            }
          }
          if (priorName != "")
          {
            if (!AddCrudeAssayProperty(c.Name, priorName, crude_props))
            {
              errMsg = "Cannot AddCrudeAssayProperty to " + c.Name + " for " + priorName;
              return false;
            }
          }
          Array.Clear(crude_props, 0, crude_props.GetLength(0));
        }
      }
      #region handle FCC balances
      // 
      // handle FCCs balances
      List<PimsTableColumn> strmList = new List<PimsTableColumn>();
      // Per ATMDISTL column S + column: when the Keys[58] row has a value, the column is defined
      // with that value + 100 and kept in strmList for the blended-stream step. Otherwise crude
      // source rows, type 59, become crude feeds with a rate estimate raised to at least
      // SMALLESTNZPCC, a fractionator row, type 57, defines the column, and one feed is attached
      // directly while several go through a CHARGE mix.
      PimsTableRow r_DATA = pimsModel.ATMDISTL.Rows[pimsModel.Keys[58]];
      foreach (PimsTableColumn c in pimsModel.ATMDISTL.Columns)
      {
        name2 = pimsModel.nameConcat("S", c.Name);
        if (r_DATA != null)
        {
          if (c[r_DATA] != PimsModel.NOVALUE)
          {
            if (_scdAccess.AddColumnDefinition(name2, name2, (int)c[r_DATA] + 100) != 0)
            {
              errMsg = "Cannot AddColumnDefinition for " + name2;
              return false;
            }
            lcuNames.Add(name2);
            strmList.Add(c);
            continue;
          }
        }
        List<string> strmNames = new List<string>();
        string pCCtag = "CHARGE" + name2;            // mix name if multiple stream sources
        foreach (PimsTableRow r in c.SparseRowEntries)
        {
          if (r.RowTypeCode == 59)        // crude source
          {
            string crdFd = pimsModel.nameConcat(name2, (string)r.Material);
            if (!AddCrudeFeedDef(crdFd, (string)r.Material))
            {
              errMsg = "Cannot AddCrudeFeedDefinition " + crdFd + " for " + (string)r.Material;
              return false;
            }
            double x = r[c];
            if (x < pimsModel.Settings.SMALLESTNZPCC)
              x = pimsModel.Settings.SMALLESTNZPCC;
            _scdAccess.SetCrudeFeedRateEstimate2(crdFd, x); // don't bail if this fails
            strmNames.Add(crdFd);
          }
          else if (r.RowTypeCode == 57)    // Fractionator
          {
            if (_scdAccess.AddColumnDefinition(name2, name2, (int)r[c]) != 0)
            {
              errMsg = "Cannot AddColumnDefinition for " + name2;
              return false;
            }
            lcuNames.Add(name2);
          }
        }
        if (strmNames.Count != 0)
        {
          if (strmNames.Count > 1)      // must have a pCC
          {
            if (!AddCrudeMixDef(pCCtag))
            {
              errMsg = "Cannot AddCrudeMixDefinition for " + pCCtag;
              return false;
            }
            if (!AddColumnBottomFeedSource(name2, pCCtag, COLFEED_SRCTYPE_CRDMIX))
            {
              errMsg = "Cannot AddColumnBottomFeedSource " + pCCtag + " for " + name2;
              return false;
            }
            //
            // add each feed source to column            
            foreach (string s in strmNames)
            {
              if (!AddCrudeMixSource(pCCtag, s, COLFEED_SRCTYPE_CRDFEED))
              {
                errMsg = "Cannot AddCrudeMixSource " + s + " for " + pCCtag;
                return false;
              }
            }
          }
          else
          {
            if (!AddColumnBottomFeedSource(name2, strmNames[0], COLFEED_SRCTYPE_CRDFEED))
            {
              errMsg = "Cannot AddColumnBottomFeedSource " + pCCtag + " for " + name2;
              return false;
            }
          }
        }
      }
      #endregion handle FCC balances

      #region Add FCC Pool Info
      // Product and pure cuts: quality columns with type codes 23 and 22 are collected first. Rows
      // for columns in lcuNames get tag S + row name in cutNames; a material that is a micro-cut
      // name becomes a pure component cut, others product cuts. The first product cut of a column
      // gets an empty ECP spec name unless a pure cut came before it, later ones Q ECP material;
      // lastSys resets this when the column changes, so rows are expected grouped by column.
      string lastSys = "";
      bool firstIt = false;
      PimsTableColumnCollection numCols = new PimsTableColumnCollection();
      foreach (PimsTableColumn c in pimsModel.NCRDCUTS.Columns) // looking for quality columns
      {
        if (c.ColumnTypeCode == 23 || c.ColumnTypeCode == 22) 
        {
          numCols.Add(c);
        }
      }
      foreach (PimsTableRow r in pimsModel.NCRDCUTS.Rows)
      {
        if (r.User != null && r.Material != null)
        {
          name2 = pimsModel.nameConcat("S", (string)r.User);
          if (lcuNames.Contains(name2))
          {
            if (name2 != lastSys)
            {
              lastSys = name2;
              firstIt = false;
            }
            tableName = pimsModel.nameConcat("S", r.Name);
            cutNames.Add(tableName);
            if (microCutNames.Contains((string)r.Material))
            {
              if (_scdAccess.AddColumnPureCompCut(name2, (string)r.Material, tableName) != 0)
              {
                errMsg = "Cannot AddColumnPureCompCut " + (string)r.Material + " for " + name2;
                return false;
              }
              if (_scdAccess.SetPureComponent((string)r.Material, true) != 0)
              {
                errMsg = "Cannot SetPureComponent " + (string)r.Material + " for " + name2;
                return false;
              }
              firstIt = true;
            }
            else
            {
              name = "";
              double loUp = r["SITOP"];
              double dwDwb = r["SIBTM"];
              double ecpInt = r["ECPINT"];
              double ecpMin = r["ECPMIN"];
              double ecpEst = r["ECPEST"];
              double ecpMax = r["ECPMAX"];
              double ecp = ecpEst;                     // save this in case there are any conflicts below
              if (firstIt)
              {
                // add quality specification for ECP behavior
                name = pimsModel.nameConcat("Q", "ECP", (string)r.Material);
              }
              else
              {
                firstIt = true;
              }
              if (!AddColumnProductCut(name2, tableName, name, ecp, ecpInt, loUp, dwDwb))
              {
                errMsg = "Cannot AddColumnProductCut " + tableName + " for " + name2;
                return false;
              }
              // specify quality min/max
              if (!SetPropertyCutECPBounds(tableName, ecpMin, ecpMax, pimsModel.Settings.SCD_TestRun_EcpStepBound))
              {
                errMsg = "Cannot SetPropertyCutECPBounds for " + tableName;
                return false;
              }
              // add quality specs
              ArrayList ac = new ArrayList();
              // For type 23 the column gives the minimum and the matching MAX column the maximum;
              // for type 22 the column gives the maximum and the matching MIN column the minimum.
              // ac records partners already used so a pair is sent once, a missing side stays
              // NOVALUE, and an unknown quality is created from NCRDCUTS.
              foreach (PimsTableColumn d_COLUMN in numCols)            // Quality Column
              {
                if (r[d_COLUMN] != PimsModel.NOVALUE && !ac.Contains(d_COLUMN.Name)
                  && r.Material.Value != null && d_COLUMN.Quality.Value != null)
                {
                  PimsQuality qu = pimsModel.Tags.Qualities((string)d_COLUMN.Quality);
                  if (qu == null)
                  {
                    qu = pimsModel.Tags.AddQuality((string)d_COLUMN.Quality, pimsModel.NCRDCUTS);
                  }

                  double qmin = PimsModel.NOVALUE;
                  double qmax = PimsModel.NOVALUE;
                  if (d_COLUMN.ColumnTypeCode == 23)   // "D"
                  {
                    qmin = r[d_COLUMN];
                    string s1 = pimsModel.nameConcat(qu.Name, PimsModel.SHORT_MAX);
                    PimsTableColumn c2 = numCols[s1];
                    if (c2 != null)
                    {
                      if (r[c2] != PimsModel.NOVALUE)
                      {
                        qmax = r[c2];
                        ac.Add(c2.Name);
                      }
                    }
                  }
                  else
                  {
                    qmax = r[d_COLUMN];                  // NOVALUE = big number
                    string s1 = pimsModel.nameConcat(qu.Name, PimsModel.SHORT_MIN);
                    PimsTableColumn c2 = numCols[s1];
                    if (c2 != null)
                    {
                      if (r[c2] != PimsModel.NOVALUE)
                      {
                        qmin = r[c2];
                        ac.Add(c2.Name);
                      }
                    }
                  }
                  string quality = pimsModel.nameConcat("Q", qu.Name, (string)r.Material);
                  if (!AddProductCutProp(tableName, qu.Name, quality, qmin, qmax))
                  {
                    errMsg = "Cannot AddProductCutProp " + qu.Name + " for " + tableName;
                    return false;
                  }
                }
              }
            }
          }
        }
      }
      #endregion Add FCC Pool Info
      #region Crude, Column or Pool Sourced Blended Stream Info
      // add FCC output streams
      // create split tags
      Dictionary<string, List<string>> splitBlends = new Dictionary<string, List<string>>();
      // Blended streams: for each column kept in strmList, each crude source row with a known
      // material names S + column + material. The source is a column cut unless the row has
      // entries in other columns, the material is referenced by SELL, has BLNMIX entries, or
      // appears in a SUBMODS row whose name without its first character is not an ATMDISTL column;
      // then it is a split, and the last three cases set needsParsing for the column.
      Dictionary<string, bool> autoSolvableSplits = new Dictionary<string, bool>();
      List<string> allMems = new List<string>();
      PimsTable t_BLNMIX = pimsModel.BLNMIX;
      PimsTable t_SUBMDL = pimsModel.SUBMODS;
      foreach (PimsTableColumn ac in strmList)
      {
        List<string> List1 = new List<string>();
        List<string> List2 = new List<string>();
        List<string> srcList = new List<string>();
        List<short> typList = new List<short>();
        name2 = pimsModel.nameConcat("S", ac.Name);
        string pCCtag = "CHARGE" + name2;            // mix name if multiple stream sources
        string s = "";
        bool needsParsing = false;
        foreach (PimsTableRow r in ac.SparseRowEntries)                 // blender sources
        {
          if (r.RowTypeCode == 59 && r.Material != null)    // pipeline desitnations
          {
            PimsMaterial mt = pimsModel.Tags.Materials((string)r.Material);
            if (mt != null)
            {
              s = pimsModel.nameConcat(name2, mt.Name);
              short matTyp = COLFEED_SRCTYPE_COLCUT;
              foreach (PimsTableColumn sellCol in r.SparseColumnEntries)
              {
                if (ac != sellCol)
                {
                  matTyp = COLFEED_SRCTYPE_CRDSPLT;
                  break;
                }
              }
              if (mt.TableReferenceList.Contains(PimsModel.SYSVARS.SELL))
              {
                matTyp = COLFEED_SRCTYPE_CRDSPLT;
                needsParsing = true;
              }

              if (t_BLNMIX != null)
              {
                PimsTableRow blnMixRow = t_BLNMIX.Rows[mt.Name];
                if (blnMixRow != null)
                {
                  foreach (PimsTableColumn matCol in blnMixRow.SparseColumnEntries)
                  {
                    if (blnMixRow[matCol] != PimsModel.NOVALUE)
                    {
                      matTyp = COLFEED_SRCTYPE_CRDSPLT;
                      needsParsing = true;
                      break;
                    }
                  }
                }

                if (t_SUBMDL != null)
                {
                  foreach (string blender in mt.TableReferenceList)
                  {
                    if (t_SUBMDL.Rows[blender] != null)
                    {
                      if(pimsModel.ATMDISTL.Columns[blender.Substring(1)]==null)
                      {
                        matTyp = COLFEED_SRCTYPE_CRDSPLT;
                        needsParsing = true;
                        break;
                      }
                    }
                  }
                }
              }

              // List1 holds real source names, List2 the alias per source and typList the type,
              // kept parallel: a base crude adds itself as a crude feed, a pool adds each member
              // cut, and any other material adds each defined cut of that material from any
              // column.
              if (crudes.Contains(mt))
              {
                List1.Add(s);             // still add for alias substitution (below)
                List2.Add(s);
                typList.Add(COLFEED_SRCTYPE_CRDFEED);
              }
              else
              {
                // continue skips the per-column cut lookup once a pool has supplied its member
                // cuts.
                if (IsPoolCutName(pimsModel, mt, out srcList) == true)
                {
                  foreach(string ssName in srcList)
                  {
                    List1.Add(ssName);
                    List2.Add(s);
                    typList.Add(matTyp);
                  }
                  continue;
                }
                foreach (string name1 in lcuNames)
                {
                  tableName = pimsModel.nameConcat(name1, mt.Name);
                  if (cutNames.Contains(tableName))
                  {
                    List1.Add(tableName);
                    List2.Add(s);         // only needed to determine whether or not to split
                    typList.Add(matTyp);
                  }
                }
              }
            }
          }
        }
        // More than one source goes through a CHARGE mix, a split source entering under its alias;
        // one source is attached directly. Split sources are grouped under SPLIT + source name
        // with their aliases. Only the one-source branch records needsParsing in
        // autoSolvableSplits, so a split first created in the mix branch gets false as its
        // external flag.
        if (List1.Count != 0)
        {
          if (List1.Count > 1)             // must have a pCC
          {
            if (!AddCrudeMixDef(pCCtag))
            {
              errMsg = "Cannot AddCrudeMixDef for " + pCCtag;
              return false;
            }
            if (!AddColumnBottomFeedSource(name2, pCCtag, COLFEED_SRCTYPE_CRDMIX))
            {
              errMsg = "Cannot AddColumnBottomFeedSource for " + pCCtag + " to " + name2;
              return false;
            }
            int srcIdx = 0;
            foreach (string src in List1)
            {
              string s1 = src;
              if (typList[srcIdx] == COLFEED_SRCTYPE_CRDSPLT)
              {
                // if this needs to be split then the added name is the nonAlias crude name
                // (this will allow this to be changed for each overall run)
                s1 = List2[srcIdx];
              }
              if (!AddCrudeMixSource(pCCtag, s1, typList[srcIdx]))
              {
                errMsg = "Cannot AddCrudeMixSource " + s1 + " for " + pCCtag;
                return false;
              }
              if (typList[srcIdx] == COLFEED_SRCTYPE_CRDSPLT)
              {
                string s2 = "SPLIT" + src;
                // Dictionary.TryGetValue sets allMems to null when the key is absent, which is
                // what starts a new member list.
                splitBlends.TryGetValue(s2, out allMems);
                if (allMems == null)
                {
                  allMems = new List<string>();
                  allMems.Add(s1);
                  splitBlends.Add(s2, allMems);
                }
                else
                {
                  if (!allMems.Contains(s1))
                  {
                    allMems.Add(s1);
                  }
                }
              }
              ++srcIdx;
            }
          }
          else
          {
            s = List1[0];
            // With a single split source, the column's feed is its alias name and the split group
            // is SPLIT + source name.
            if (typList[0] == COLFEED_SRCTYPE_CRDSPLT)
            {
              pCCtag = "SPLIT" + List1[0];
              s = List2[0];
              splitBlends.TryGetValue(pCCtag, out allMems);
              if (allMems == null)
              {
                allMems = new List<string>();
                allMems.Add(s);
                splitBlends.Add(pCCtag, allMems);
                autoSolvableSplits.Add(pCCtag, needsParsing);
              }
              else
              {
                if (!allMems.Contains(s))
                {
                  allMems.Add(s);
                }
              }
            }
            if (!AddColumnBottomFeedSource(name2, s, typList[0]))
            {
              errMsg = "Cannot AddColumnBottomFeedSource " + s + " for " + name2;
              return false;
            }
          }
        }
      }
      // add all the stream splitters
      if (splitBlends.Count > 0)
      {
        // One splitter per source: the name loses its SPLIT prefix, the source type is crude feed
        // when the material named by that string from its fifth character on is a crude, and each
        // member gets an equal share, so three members start at 1/3 each with bounds 0 to 1.
        foreach (string pCCtag in splitBlends.Keys)
        {
          string s = pCCtag.Substring(5);        // remove SPLIT prefix
          splitBlends.TryGetValue(pCCtag, out allMems);
          int ct = allMems.Count;
          bool  parseSplit = false;
          autoSolvableSplits.TryGetValue(pCCtag, out parseSplit);
          double cutFrac = 1.0 / ct;
          short smplus = COLFEED_SRCTYPE_COLCUT;
          PimsMaterial mtl = pimsModel.Tags.Materials(s.Substring(4));
          if (mtl != null)
          {
            if (crudes.Contains(mtl))
            {
              smplus = COLFEED_SRCTYPE_CRDFEED;
            }
          }
          if (!AddStreamSplit(pCCtag, ct, s, smplus, parseSplit))
          {
            errMsg = "Cannot AddStreamSplit " + s + " for " + pCCtag;
            return false;
          }
          ct = 1;
          foreach (string s2 in allMems)
          {
            if (!SetStreamSplitFractionEstimates(pCCtag, ct, cutFrac, 0.0, 1.0, true))
            {
              errMsg = "Cannot SetStreamSplitFractionEstimates for " + pCCtag;
              return false;
            }
            if (!SetStreamSplitProdName(pCCtag, ct, s2, s2))
            {
              errMsg = "Cannot SetStreamSplitProdName " + s2 + " for " + pCCtag;
              return false;
            }
            ++ct;
          }
        }
      }

      // Output properties: each Spol row with a quality and material, other than type 33, whose
      // quality is in qualities adds product cut properties bounded by ScdMin and ScdMax. A pool
      // adds one per member cut, tagged Q + quality + last three characters of the cut; other
      // materials use the first tag in cutNames that contains the material name, empty if none.
      // Every tag joins outputQualities.
      PimsTable t_SBOL = pimsModel.GetTable("Spol");

      // add properties for splitters
      foreach (PimsTableRow r in t_SBOL.Rows)            // blends by submodel
      {
        if (r.RowTypeCode != 33)                        // skip tank rows
        {
          if (r.Quality != null && r.Material != null)
          {
            PimsQuality qu = pimsModel.Tags.Qualities((string)r.Quality);
            PimsMaterial mt = pimsModel.Tags.Materials((string)r.Material);
            if (qu != null && mt != null)
            {
              List<string> poolCuts = new List<string>();
              if (qualities.Contains(qu))
              {
                if (IsPoolCutName(pimsModel, mt, out poolCuts) == true)
                {
                  foreach (string cutName in poolCuts)
                  {
                    string poolPrefix = cutName.Substring(cutName.Length - 3);
                    string newName = pimsModel.nameConcat("Q", qu.Name, poolPrefix);
                    if (!mt.CutNames.Contains(poolPrefix))
                    {
                      mt.CutNames.Add(poolPrefix);
                    }
                    if (!AddProductCutProp(cutName, qu.Name, newName, qu.ScdMin, qu.ScdMax))
                    {
                      errMsg = "Cannot AddProductCutProp " + qu.Name + " for " + cutName;
                      return false;
                    }
                    outputQualities.Add(newName);
                  }
                }
                else
                {
                  name2 = pimsModel.nameConcat("Q", qu.Name, mt.Name);
                  string cutName = "";
                  foreach (string cc in cutNames)
                  {
                    if (cc.Contains(mt.Name))
                    {
                      cutName = cc;
                      break;
                    }
                  }

                  if (!mt.CutNames.Contains(mt.Name))
                  {
                    mt.CutNames.Add(mt.Name);
                  }
                  if (!AddProductCutProp(cutName, qu.Name, name2, qu.ScdMin, qu.ScdMax))
                  {
                    errMsg = "Cannot AddProductCutProp " + qu.Name + " for " + mt.Name;
                    return false;
                  }
                  outputQualities.Add(name2);
                }
              }
            }
          }
        }
      }
      #endregion Crude, Column or Pool Sourced Blended Stream Info

      // The set is created from the full list, and its engine handle is stored in
      // outputQualitiesSetID.
      if (!CreateOutputVarSet(OutputQualitiesSetName, outputQualities.Count, outputQualities, ref outputQualitiesSetID))
      {
        errMsg = "Cannot CreateOutputVarSet " + OutputQualitiesSetName;
        return false;
      }


      return true;
    }

    /// <summary>
    /// Checks whether the name of the material is a poolcut name.  If it is,
    /// poolMembers will contain the names of the poolmembers.
    /// </summary>
    /// <param name="pimsModel"></param>
    /// <param name="pMat"></param>
    /// <param name="poolMembers"></param>
    /// <returns></returns>
    private bool IsPoolCutName(PimsModel pimsModel, PimsMaterial pMat, out List<string> poolMembers)
    {
      // Members are the rows listed under the NCUTPOOL column named after the material, as S + row
      // name, kept only when that tag is in cutNames, so the result depends on Configure's cut
      // step having run. poolMembers is never null, and the method returns true only when it holds
      // at least one member.
      poolMembers = new List<string>();
      if (pimsModel.NCUTPOOL == null) return false;
      PimsTableColumn poolColumn = pimsModel.NCUTPOOL.Columns[pMat.Name];
      if (poolColumn != null)
      {
        foreach (PimsTableRow memberRow in poolColumn.SparseRowEntries)
        {
          string fullCutName = pimsModel.nameConcat("S", memberRow.Name);
          if (cutNames.Contains(fullCutName))
          {
            poolMembers.Add(fullCutName);
          }
        }
      }
      if (poolMembers.Count > 0)
        return true;
      return false;
    }

    /// <summary>
    /// After SCE has been poplated, setup the initial min/max for each cut. The codes that need bounds: CLOSED_FORM_MODEL and OPEN_FORM_MODEL
    /// </summary>
    internal void SetPropertyBounds()
    {
    }
    #endregion SCD configuration
    #endregion Methods
  }
}
