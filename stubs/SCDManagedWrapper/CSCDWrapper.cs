// Stand-in for the crude-distillation (SCD) engine behind CSCDModel._scdAccess (SCDManagedWrapper
// assembly), called by PimsSCDModel.cs and, as PimsSCDModel.ScdWrapper, by PimsModel.ScdClosedForm.cs.
// The engine itself (assay blending, cut-point and property calculation) is not part of this
// build. This stand-in keeps the parts of the configuration it answers from, and generates the
// closed-form variables it describes in its own XLPManager; it evaluates nothing:
//  - closed-form inputs are the crude feed rates (bounds DEFLTFLOWLOBND/DEFLTFLOWUPBND, value the
//    rate estimate), the named cut points (ECP bounds, value the default ECP) and the varied
//    stream-split fractions; outputs are the product-cut properties (their bounds, value 0);
//  - calls that need an evaluation (EvaluateClosedFormModel, output values, persisting in the
//    engine's own file formats) return a non-zero status.
// Every call returns 0 for success, as PimsSCDModel expects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace SCDManagedWrapper
{
    public class CSCDWrapper
    {
        #region Fields

        private const int OK = 0;
        private const int NotEvaluated = 1;

        private GCHandle m_handle;
        private XLPManager m_xlp;

        private readonly Dictionary<string, string> m_preferences = new Dictionary<string, string>();
        private readonly HashSet<string> m_propertyTypes = new HashSet<string>();
        private readonly Dictionary<string, string> m_crudeFeeds = new Dictionary<string, string>();
        private readonly Dictionary<string, double> m_feedRates = new Dictionary<string, double>();
        private readonly HashSet<string> m_crudeMixes = new HashSet<string>();
        private readonly HashSet<string> m_columns = new HashSet<string>();
        private readonly Dictionary<string, string> m_columnFeeds = new Dictionary<string, string>();
        private readonly HashSet<string> m_cuts = new HashSet<string>();
        private readonly Dictionary<string, ScdVariable> m_cutPoints = new Dictionary<string, ScdVariable>();
        private readonly Dictionary<string, ScdVariable[]> m_splits = new Dictionary<string, ScdVariable[]>();
        private readonly List<ScdVariable> m_cutProperties = new List<ScdVariable>();
        private readonly Dictionary<string, string[]> m_outputSets = new Dictionary<string, string[]>();

        private readonly List<ScdVariable> m_inputs = new List<ScdVariable>();
        private readonly List<ScdVariable> m_outputs = new List<ScdVariable>();

        #endregion

        #region Properties

        /// <summary>The matrix generated from the configuration (null before XSCDcreate).</summary>
        public XLPManager ScdXlpManager
        {
            get { return m_xlp; }
        }

        /// <summary>Handle of this engine object, handed to XLPManager.SetSCDControl.</summary>
        public IntPtr ScdCtrlPtr
        {
            get { return m_handle.IsAllocated ? GCHandle.ToIntPtr(m_handle) : IntPtr.Zero; }
        }

        #endregion

        #region Creation

        public int XSCDcreate(int modelType, string arg1, string arg2, string arg3)
        {
            XSCDdestroy();
            m_xlp = new XLPManager("SCD");
            m_handle = GCHandle.Alloc(this);
            return OK;
        }

        public int XSCDdestroy()
        {
            if (m_xlp != null)
            {
                m_xlp.DestroyXLP();
                m_xlp = null;
            }
            if (m_handle.IsAllocated)
            {
                m_handle.Free();
            }
            m_preferences.Clear();
            m_propertyTypes.Clear();
            m_crudeFeeds.Clear();
            m_feedRates.Clear();
            m_crudeMixes.Clear();
            m_columns.Clear();
            m_columnFeeds.Clear();
            m_cuts.Clear();
            m_cutPoints.Clear();
            m_splits.Clear();
            m_cutProperties.Clear();
            m_outputSets.Clear();
            m_inputs.Clear();
            m_outputs.Clear();
            return OK;
        }

        #endregion

        #region Configuration

        public int SetCrudeMdlPreference(string prefID, string prefVal)
        {
            m_preferences[prefID] = prefVal;
            return OK;
        }

        public int AddPropertyTypeDefinition(string propName, int blendRule, bool canBeNeg)
        {
            m_propertyTypes.Add(propName);
            return OK;
        }

        public int AddPropertyTypeDefinition2(string propName, int blendRule, double minVal, double maxVal)
        {
            m_propertyTypes.Add(propName);
            return OK;
        }

        public int AddAnalysisTypeDefinition(string propName, int blendRule, bool canBeNeg)
        {
            m_propertyTypes.Add(propName);
            return OK;
        }

        public int AddMicroCutSlateDefinition(string slateName, int slateID)
        {
            return OK;
        }

        public int AddMicroCutDefToSlate(string slateName, string cutName, double midPercent, double fvt, bool pureComponent)
        {
            return OK;
        }

        public int AddCrudeDefinition(string crudeName, int microCutSlateID)
        {
            return OK;
        }

        public int AddCrudeAssayProperty(string crudeName, string propName, double[] valArray)
        {
            return OK;
        }

        public int AddCrudeFeedDefinition(string crudeFeedName, string crudeTypeName)
        {
            m_crudeFeeds[crudeFeedName] = crudeTypeName;
            return OK;
        }

        public int SetCrudeFeedRateEstimate2(string crudeFeedName, double rate)
        {
            m_feedRates[crudeFeedName] = rate;
            return OK;
        }

        public int AddCrudeMixDefinition(string crudeMixName)
        {
            m_crudeMixes.Add(crudeMixName);
            return OK;
        }

        public int AddCrudeMixSource(string crudeMixName, string mixSourceName, int mixSourceType)
        {
            return OK;
        }

        public int AddColumnDefinition(string colName, string description, int columnType)
        {
            m_columns.Add(colName);
            return OK;
        }

        public int AddColumnBottomFeedSource(string colName, string feedSourceName, int feedSourceType)
        {
            m_columnFeeds[colName] = feedSourceName;
            return OK;
        }

        public int AddColumnProductCut2(string colName, string cutName, string ecpName, double ecpDefault,
                                        double ecpOffset, double siTop, double siBot)
        {
            m_cuts.Add(cutName);
            if (!string.IsNullOrEmpty(ecpName))
            {
                m_cutPoints[cutName] = new ScdVariable(ecpName, -1e20, 1e20, ecpDefault);
            }
            return OK;
        }

        public int AddColumnPureCompCut(string colName, string componentName, string cutName)
        {
            m_cuts.Add(cutName);
            return OK;
        }

        public int SetPureComponent(string componentName, bool isPure)
        {
            return OK;
        }

        public int SetPropertyCutECPBounds(string cutName, double ecpMin, double ecpMax, double ecpStepBnd)
        {
            ScdVariable cutPoint;
            if (m_cutPoints.TryGetValue(cutName, out cutPoint))
            {
                cutPoint.Min = ecpMin;
                cutPoint.Max = ecpMax;
            }
            return OK;
        }

        public int AddStreamSplit(string splitName, int nProd, string sourceName, int nSourceType, bool bExternal)
        {
            m_splits[splitName] = new ScdVariable[nProd];
            return OK;
        }

        /// <summary>Product nProd counts from 1.</summary>
        public int SetStreamSplitFractionEstimates2(string splitName, int nProd, double dFrac, double loBnd,
                                                   double upBnd, bool bVary)
        {
            m_splits[splitName][nProd - 1] = new ScdVariable(splitName + nProd.ToString(CultureInfo.InvariantCulture),
                                                             loBnd, upBnd, dFrac) { Varies = bVary };
            return OK;
        }

        public int SetStreamSplitProdName(string splitName, int nProd, string prodName, string publicName)
        {
            ScdVariable fraction = m_splits[splitName][nProd - 1];
            if (fraction != null)
            {
                fraction.Name = splitName + publicName;
            }
            return OK;
        }

        public int AddProductCutProperty(string prodName, string propName, string cutPropTag, double loBnd, double upBnd)
        {
            m_cutProperties.Add(new ScdVariable(cutPropTag, loBnd, upBnd, 0.0));
            return OK;
        }

        /// <summary>Defines a named set of output variables; the handle is its position among the sets.</summary>
        public int CreateOutputVariableSet(string setTag, int nSetSize, string[] outputNames, ref int setHandle)
        {
            string[] names = new string[nSetSize];
            Array.Copy(outputNames, names, nSetSize);
            m_outputSets[setTag] = names;
            setHandle = m_outputSets.Count;
            return OK;
        }

        /// <summary>
        /// Checks the configuration and lays out the closed form. -1: the specific-gravity property
        /// (preference SPGRPROPID) is not defined; 1: a column's feed names no crude feed, mix,
        /// split or cut.
        /// </summary>
        public int ProcessConfiguration()
        {
            string spgProperty;
            if (!m_preferences.TryGetValue("SPGRPROPID", out spgProperty) || !m_propertyTypes.Contains(spgProperty))
                return -1;
            foreach (string column in m_columns)
            {
                string feed;
                if (!m_columnFeeds.TryGetValue(column, out feed)
                    || !(m_crudeFeeds.ContainsKey(feed) || m_crudeMixes.Contains(feed)
                         || m_splits.ContainsKey(feed) || m_cuts.Contains(feed)))
                    return 1;
            }

            m_inputs.Clear();
            m_outputs.Clear();
            double flowLo = Preference("DEFLTFLOWLOBND", 0.0);
            double flowUp = Preference("DEFLTFLOWUPBND", 1e20);
            foreach (string feed in m_crudeFeeds.Keys)
            {
                double rate;
                m_feedRates.TryGetValue(feed, out rate);
                m_inputs.Add(new ScdVariable(feed, flowLo, flowUp, rate));
            }
            m_inputs.AddRange(m_cutPoints.Values);
            foreach (ScdVariable[] split in m_splits.Values)
            {
                foreach (ScdVariable fraction in split)
                {
                    if (fraction != null && fraction.Varies)
                        m_inputs.Add(fraction);
                }
            }
            m_outputs.AddRange(m_cutProperties);
            return OK;
        }

        #endregion

        #region Matrix

        /// <summary>Creates a matrix variable for every closed-form input and output.</summary>
        public int GenerateXLPMatrix()
        {
            foreach (ScdVariable v in m_inputs)
                SetVariable(v);
            foreach (ScdVariable v in m_outputs)
                SetVariable(v);
            return OK;
        }

        /// <summary>Points each output set at the generated matrix; sets keep their names, so nothing changes.</summary>
        public int SynchronizeVariableSets()
        {
            return OK;
        }

        /// <summary>Puts the configured bounds and start values back on the generated variables.</summary>
        public int ReInitializeModelVariables()
        {
            return GenerateXLPMatrix();
        }

        /// <summary>The values of a set's members: their start values, which are not evaluated here.</summary>
        public int RetrieveOutputVariableSetValues(string setName, out double[] outputVals)
        {
            string[] names;
            if (!m_outputSets.TryGetValue(setName, out names))
            {
                outputVals = new double[0];
                return NotEvaluated;
            }
            outputVals = new double[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                XLPVariable variable = m_xlp == null ? null : m_xlp.FindVariableObject(names[i]);
                if (variable != null)
                    outputVals[i] = variable.Value;
            }
            return NotEvaluated;
        }

        /// <summary>There is no evaluator: the closed form keeps its start values.</summary>
        public int EvaluateClosedFormModel()
        {
            return NotEvaluated;
        }

        /// <summary>The engine's own .XLP file format is not written here.</summary>
        public int GeneratePersistAsXLPFile(string strFile)
        {
            return NotEvaluated;
        }

        /// <summary>The engine's own .SCD file format is not written here.</summary>
        public int PersistFullConfiguration(string fileName)
        {
            return NotEvaluated;
        }

        #endregion

        #region Closed form

        /// <summary>Inputs, outputs, one equation per output, and a dense input-output Jacobian.</summary>
        public int GetClosedFormDimensions(out int nIndVar, out int nDepVar, out int nEqn, out int nNZ)
        {
            nIndVar = m_inputs.Count;
            nDepVar = m_outputs.Count;
            nEqn = nDepVar;
            nNZ = nIndVar * nDepVar;
            return OK;
        }

        public int GetClosedFormInputVarNames(int nIndVar, out string[] inputNames)
        {
            inputNames = Take(m_inputs, nIndVar, v => v.Name);
            return OK;
        }

        public int GetClosedFormInputVarMinValues(int nIndVar, out double[] inMinValues)
        {
            inMinValues = Take(m_inputs, nIndVar, v => v.Min);
            return OK;
        }

        public int GetClosedFormInputVarMaxValues(int nIndVar, out double[] inMaxValues)
        {
            inMaxValues = Take(m_inputs, nIndVar, v => v.Max);
            return OK;
        }

        public int GetClosedFormInputVarValues(int nIndVar, out double[] inValues)
        {
            inValues = Take(m_inputs, nIndVar, v => v.Value);
            return OK;
        }

        public int GetClosedFormOutputVarNames(int nDepVar, out string[] outputNames)
        {
            outputNames = Take(m_outputs, nDepVar, v => v.Name);
            return OK;
        }

        public int GetClosedFormOutputVarMinValues(int nDepVar, out double[] outMinValues)
        {
            outMinValues = Take(m_outputs, nDepVar, v => v.Min);
            return OK;
        }

        public int GetClosedFormOutputVarMaxValues(int nDepVar, out double[] outMaxValues)
        {
            outMaxValues = Take(m_outputs, nDepVar, v => v.Max);
            return OK;
        }

        /// <summary>Output start values; they are not evaluated here.</summary>
        public int GetClosedFormOutputVarValues(int nDepVar, out double[] outValues)
        {
            outValues = Take(m_outputs, nDepVar, v => v.Value);
            return NotEvaluated;
        }

        #endregion

        #region Helpers

        private double Preference(string prefID, double defaultValue)
        {
            string text;
            double value;
            if (m_preferences.TryGetValue(prefID, out text)
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return defaultValue;
        }

        private void SetVariable(ScdVariable v)
        {
            XLPVariable variable = m_xlp.MakeAddReturnVariable(v.Name);
            variable.LowerBnd = v.Min;
            variable.UpperBnd = v.Max;
            variable.Value = v.Value;
        }

        private static T[] Take<T>(List<ScdVariable> list, int count, Func<ScdVariable, T> field)
        {
            T[] result = new T[Math.Min(count, list.Count)];
            for (int i = 0; i < result.Length; i++)
                result[i] = field(list[i]);
            return result;
        }

        /// <summary>One closed-form variable: name, bounds and start value.</summary>
        private sealed class ScdVariable
        {
            public ScdVariable(string name, double min, double max, double value)
            {
                Name = name;
                Min = min;
                Max = max;
                Value = value;
            }

            public string Name;
            public double Min;
            public double Max;
            public double Value;
            public bool Varies;
        }

        #endregion
    }
}
