using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Data.OleDb;
using Belnelia.SupplyChain.PIMS.ManagedXLP;
using System.Data.Common;
using System.Data.Odbc;
using System.Diagnostics;
using System.Windows.Forms;
using PimsReporting;
using Belnelia.SupplyChain.PIMS.PimsModelData;
using ManagedLIB;
using BelneLia.Psc.PimsModelContainer;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    #region PimsModel

    public partial class PimsModel : PimsGlobalObject
    {
        #region AddSCDClosedFormEquations
        // This function will add equations for the closed form representation
        // The extended and closed form of the model
        public void AddSCDClosedFormEquations()
        {
            string name = "";
            XLPEquation inputEq = null;
            XLPVariable varPtr = null;
            ArrayList inputEqPtrsArray = new ArrayList();

            string periodName = "";

            string groupname = "";
            // Only a non-main model inside a global model adds its own name to period names, which
            // keeps names distinct when several groups hold the same submodel.
            if ((MainModel.IsGlobal) && (this != MainModel))
                groupname = this.Name;


            //
            //    Add in rows for all the variables for the input equations
            //
            int nInputEqs;
            int nOutputEqs;
            int nInputVars;
            int nOutputVars;
            SCDModel.GetClosedFormDimensions(/* out.*/ out nInputEqs, out nOutputEqs, out nInputVars, out nOutputVars);
            // The closed form is evaluated before any names, bounds or values are read, so the
            // arrays below reflect the evaluated model.
            SCDModel.ScdWrapper.EvaluateClosedFormModel();

            string[] inputVarNames;
            SCDModel.GetClosedFormInputVarNames(nInputEqs, /* out. */out inputVarNames);

            string[] outputAndTestVarNames;

            double[] dblValues, modelMin, modelMax;
            // Input arrays are indexed by i below and must have at least inputVarNames.Length
            // entries; nInputEqs is the count passed for all of them.
            SCDModel.GetClosedFormInputVarMinValues(nInputEqs, /* out. */out modelMin);
            SCDModel.GetClosedFormInputVarMaxValues(nInputEqs, /* out. */out modelMax);
            SCDModel.GetClosedFormInputVarValues(nInputEqs, /* out. */ out dblValues);

            for (int i = 0; i < inputVarNames.Length; i++)
            {
                foreach (PimsPeriod pimsSlice in Tags.PeriodTagList)
                {
                    periodName = nameConcat(new string[] { pimsSlice.PeriodName, groupname });

                    name = nameConcat(new string[] { inputVarNames[i], periodName });

                    varPtr = pXLP.MakeAddReturnVariable(name);
                    varPtr.LowerBnd = modelMin[i];
                    varPtr.UpperBnd = modelMax[i];
                    varPtr.Value = dblValues[i];
                    varPtr.Spec = 203;
                    inputEqPtrsArray.Add(varPtr);
                }
            }

            SCDModel.GetClosedFormOutputVarNames(nOutputEqs, /* out. */out outputAndTestVarNames);

            // modelMin, modelMax and dblValues are reused here for the outputs, so the input
            // values read earlier are no longer available after this point.
            SCDModel.GetClosedFormOutputVarMinValues(nOutputEqs, /* out. */out modelMin);
            SCDModel.GetClosedFormOutputVarMaxValues(nOutputEqs, /* out. */out modelMax);
            SCDModel.GetClosedFormOutputVarValues(nOutputEqs, /* out. */out dblValues);

            XLPVariable scdModelLinPtr;
            XLPNonlinearity newNlPtr;

            newNlPtr = null;
            /* Set control to our SCD object */
            pXLP.SetSCDControl(SCDModel.ScdWrapper.ScdCtrlPtr);

            short scdVarCounter = 0;
            // Output rows are laid out output-major, then period. scdVarCounter is
            // post-incremented once per output per period, so with 3 outputs and 2 periods the
            // nonlinearities get indices 0..5 in that order; reordering these loops changes which
            // index each row gets.
            for (int j = 0; j < outputAndTestVarNames.Length; j++)
            {
                foreach (PimsPeriod pimsSlice in Tags.PeriodTagList)
                {
                    periodName = nameConcat(new string[] { pimsSlice.PeriodName, groupname });

                    name = nameConcat(new string[] { outputAndTestVarNames[j], periodName });

                    inputEq = pXLP.MakeAddReturnEquation(name);

                    // The equation must exist before the nonlinearity is made, since the
                    // nonlinearity is bound to inputEq.
                    newNlPtr = pXLP.MakeNonLinearityFastSCD(name, scdVarCounter++, inputEq, 1.0);  //offset 1.0 because it derivatives are all negative.

                    // The output variable shares its name with the equation just added;
                    // MakeAddReturnVariable returns the existing one if the name is already
                    // mapped, so the bounds and value below overwrite it.
                    varPtr = pXLP.MakeAddReturnVariable(name); //At this point we have already added this to map, so we will get the variable from Map in-case it was added.
                    varPtr.LowerBnd = modelMin[j];
                    varPtr.UpperBnd = modelMax[j];
                    varPtr.Value = dblValues[j];

                    // add in the new equation
                    scdModelLinPtr = varPtr;
                    // The -1.0 coefficient pairs with the 1.0 offset passed to
                    // MakeNonLinearityFastSCD above; changing one without the other changes the
                    // sign of the link.
                    NewXLPLinearNonZero(inputEq, scdModelLinPtr, -1.0); //Offset -1.0 because SCD derivates are all negative.

                    // Every nonlinearity is linked to all input variables of all periods, not only
                    // those of the current period, because inputEqPtrsArray holds the whole input
                    // set built above.
                    for (int counter = 0; counter < inputEqPtrsArray.Count; counter++)
                    {
                        varPtr = (XLPVariable)inputEqPtrsArray[counter];
                        pXLP.AddNonLinearityVariable(newNlPtr, varPtr);
                    }
                    // The nonlinearity is added only after all its variables are attached.
                    pXLP.AddNonLinearity(newNlPtr);
                }
            }

            // Called once after all rows and links exist, so the collection sees the complete set.
            pXLP.ProcessFullCollection();
        }

        #endregion


        #region AddSCDClosedFormExtEquations

        // The following function will add the external equations block for the
        // extended and closed form representation of the model
        public void AddSCDClosedFormExtEquations()
        {
            string name = "";
            string varName = "";
            double dval = -1E30;
            double scdDoubleValue = dval;
            double ScdVarMin = -1E30;
            double ScdVarMax = 1E30;
            double ScdTol = 1E30;
            double scdValue = 0;
            double scdOriginalValue = scdValue;   // if it's a derivative, this is the original fixed value.
            bool scdExternalFirstTime = false;                // Do we need to declare the special "external" equations?
            bool scdModelFirstTime = false;                // Do we need to initialize the SCD model wrapper?
            bool scdDerivative = false;           // is this a derivative (or a regular model entry)?
            int RowType = 0;
            int ColType = 0;

            string groupname = "";
            if ((MainModel.IsGlobal) && (this != MainModel))
                groupname = this.Name;


            int nInputEqs;
            int nOutputEqs;
            int nInputVars;
            int nOutputVars;

            SCDModel.GetClosedFormDimensions(
            /* out. */out nInputEqs,
            /* out. */out nOutputEqs,
            /* out. */out nInputVars,
            /* out. */out nOutputVars); /* dimensions of equation set */

            scdExternalFirstTime = true;
            string[] inputVarNames;
            SCDModel.GetClosedFormInputVarNames(nInputEqs, /* out. */out inputVarNames);

            string[] outputAndTestVarNames;
            double[] dblValues, modelMin, modelMax;


            SCDModel.GetClosedFormInputVarMinValues(nInputEqs, /* out. */out modelMin);
            SCDModel.GetClosedFormInputVarMaxValues(nInputEqs, /* out. */out modelMax);
            SCDModel.GetClosedFormInputVarValues(nInputEqs, /* out. */out dblValues);

            XLPVariable varPtr;
            for (int i = 0; i < inputVarNames.Length; i++)
            {
                foreach (PimsPeriod pimsSlice in Tags.PeriodTagList)
                {
                    string periodName = nameConcat(new string[] { pimsSlice.PeriodName, groupname });

                    name = nameConcat(new string[] { inputVarNames[i], periodName });

                    varName = inputVarNames[i];
                    pXLP.NameScreen(ref varName);

                    // varName is screened and prefixed, giving "SCD.BLK.<screened name>" joined
                    // with the period name; name keeps the unscreened form used as the solver
                    // variable name.
                    varName = "SCD.BLK."+varName;
                    varName = nameConcat(new string[] { varName, periodName });

                    // scdValue is taken from the lower bound, while the current value goes to
                    // scdOriginalValue.
                    scdValue = modelMin[i];
                    ScdVarMin = modelMin[i];
                    ScdVarMax = modelMax[i];
                    ScdTol = 1E30;
                    scdDoubleValue = dblValues[i];
                    scdOriginalValue = scdDoubleValue;
                    varPtr = pXLP.MakeAddReturnVariable(name); //At this point we know we have already added these variables.
                    varPtr.LowerBnd = ScdVarMin;
                    varPtr.UpperBnd = ScdVarMax;
                    varPtr.Value = scdDoubleValue;

                    //PimsModel.pTagGenerator is always not null and NumSCDVars > 0 is always true
                    //The second parameter varName used to be name which was the scd var name (class name + number).
                    //It's been changed to varPtr's name since varName can be repeated if scd models exist across
                    //multiple material groups. In that case varPtr's name is different from varName as class names
                    //are changed to include materials names. This change is needed for expression table build-up and display.
                    Tags.AddExtModelVar(
                        "",
                        varName,
                        name,
                        ScdVarMin,
                        ScdVarMax,
                        ScdTol,     // not available
                        scdValue,
                        scdModelFirstTime,
                        scdExternalFirstTime,
                        false,
                        scdOriginalValue,
                        scdDerivative, // These are the input eqns, not a slack bound.
                        RowType,
                        ColType
                        );

                    // scdModelFirstTime starts false and is only ever set false, so every call
                    // passes false.
                    scdModelFirstTime = false;
                    // ColType runs on across inputs and outputs without reset, so with 2 inputs, 1
                    // output and 2 periods the inputs get 0..3 and the outputs 4 and 5.
                    ColType++;
                }
            }
            // Only input entries are passed with scdExternalFirstTime set; all output entries get
            // false.
            scdExternalFirstTime = false;

            SCDModel.GetClosedFormOutputVarNames(nOutputEqs, /* out. */out outputAndTestVarNames);

            SCDModel.GetClosedFormOutputVarMinValues(nOutputEqs, /* out. */out modelMin);
            SCDModel.GetClosedFormOutputVarMaxValues(nOutputEqs, /* out. */out modelMax);
            SCDModel.GetClosedFormOutputVarValues(nOutputEqs, /* out. */out dblValues);

            for (int j = 0; j < outputAndTestVarNames.Length; j++)
            {
                foreach (PimsPeriod pimsSlice in Tags.PeriodTagList)
                {
                    string periodName = nameConcat(new string[] { pimsSlice.PeriodName, groupname });

                    name = nameConcat(new string[] { outputAndTestVarNames[j], periodName });

                    varName = outputAndTestVarNames[j];
                    pXLP.NameScreen(ref varName);

                    varName = "SCD.BLK."+varName;
                    varName = nameConcat(new string[] { varName, periodName });

                    scdValue = modelMin[j];
                    ScdVarMin = modelMin[j];
                    ScdVarMax = modelMax[j];
                    ScdTol = 1E30;
                    scdDoubleValue = dblValues[j];
                    scdOriginalValue = scdDoubleValue;
                    varPtr = pXLP.MakeAddReturnVariable(name); //At this point we know we have already added these variables.
                    varPtr.LowerBnd = ScdVarMin;
                    varPtr.UpperBnd = ScdVarMax;
                    varPtr.Value = scdDoubleValue;

                    //PimsModel.pTagGenerator is always not null and NumSCDVars > 0 is always true
                    //The second parameter varName used to be name which was the scd var name (class name + number).
                    //It's been changed to varPtr's name since varName can be repeated if scd models exist across
                    //multiple material groups. In that case varPtr's name is different from varName as class names
                    //are changed to include materials names. This change is needed for expression table build-up and display.
                    Tags.AddExtModelVar(
                        "",
                        varName,
                        name,
                        ScdVarMin,
                        ScdVarMax,
                        ScdTol,     // not available
                        scdValue,
                        scdModelFirstTime,
                        scdExternalFirstTime,
                        false,
                        scdOriginalValue,
                        scdDerivative, // These are the input eqns, not a slack bound.
                        RowType,
                        ColType
                        );

                    scdModelFirstTime = false;
                    ColType++;
                }
            }
        }
        #endregion

        public void DestroySCD()
        {
            // scdModel is cleared even when SCDModel was null, so repeated calls do nothing
            // harmful.
            if (SCDModel != null)
            {
                SCDModel.DestroySCD();
            }

            scdModel = null;
        }
        public void DestroyXLP()
        {
            if (pXLP != null)
            {
                pXLP.DestroyXLP();
                pXLP = null;
            }
        }
        public XLPManager ScdXlp
        {
            get
            {
                // Returns null when there is no SCD model or it has no solver manager.
                XLPManager scdXlpManager = null;
                if ((SCDModel != null) && (null != SCDModel.pXLP))
                {
                    scdXlpManager = SCDModel.pXLP;
                }
                return scdXlpManager;
            }
        }
        public IExcelWriter GetExcelWriter(string SheetName)
        {
            IExcelWriter xlWriter = null;
            xlWriter = new OleExcelWriter(SheetName);
            return xlWriter;
        }

        public void WriteExceptionLog(int nMethod, Exception ex, ref string strLog)
        {
            // strLog is overwritten with the log path so the caller can find the file.
            strLog = FullModelPath + PimsFileNameManager.GetXLPMGErrorsFileName(MainModel.m_CurrentCase);

            FileStream fs;
            StreamWriter fsWriter;
            // The log file is recreated only on the first exception of this model; later
            // exceptions, or a first one with no existing file, append after a blank line.
            if (File.Exists(strLog) && !m_bExceptionThrown)
            {
                File.Delete(strLog);
                fs = new FileStream(strLog, FileMode.Create, FileAccess.Write, FileShare.Read);
                fsWriter = new StreamWriter(fs);
            }
            else
            {
                fs = new FileStream(strLog, FileMode.Append, FileAccess.Write, FileShare.Read);
                fsWriter = new StreamWriter(fs);
                fsWriter.WriteLine("");
            }
            // Set before writing so all later calls append to this log.
            m_bExceptionThrown = true;

            // 0 is validation, 1 is generation, and any other value is reported as case stacking.
            if (nMethod == 0)
                fsWriter.WriteLine("Exception in Model Validation:");
            else if (nMethod == 1)
                fsWriter.WriteLine("Exception in Model Generation:");
            else
                fsWriter.WriteLine("Exception in Case Stacking:");

            fsWriter.WriteLine("Exception Message: " + ex.Message);
            fsWriter.WriteLine("Exception StackTrace: " + ex.StackTrace);
            fsWriter.Close();
            fs.Close();
        }

        public void RemoveMaterial()
        {
            // A global model is not removed from a group; neither is a model without a main model.
            if (IsGlobal) return;

            PimsModel masterModel = MainModel;
            if (masterModel == null) return;
            if (masterModel.HaveTable("GROUPS"))
            {
                ((PimsTableGROUPS)masterModel.GROUPS).RemoveMaterial(this);
            }
        }

        /// <summary>
        /// True only if SCD model was imported as the Closed Form model through the non-equation interface and is being
        /// further processed by EIDT to use advanced closed form processing to construct the closed form and
        /// extended forms.
        /// </summary>
        public bool IsScdClosedFormExtModel()
        {
            return (iSCDModelOption == 2);
        }

        /// <summary>
        /// Only a change of CaseBoundOn since the original settings marks the case table for
        /// reload; every call first clears the flag.
        /// </summary>
        public void CompareSettingValues()
        {
            reloadCaseTable = false;
            if (OrigSettings.CaseBoundOn != Settings.CaseBoundOn)
                reloadCaseTable = true;
        }
    }
    #endregion


    public class CompSet
    {
        private string setName;
        public List<string> setMembers;

        public CompSet(string strName)
        {
            Name = strName;
            setMembers = new List<string>();
        }

        public string Name
        {
            get
            {
                return setName;
            }
            set
            {
                setName = value;
            }
        }
    }
}
