/*
 * Holds the settings of one variable in a user equation: its names, description and type, bounds
 * and process bounds, objective value, initial and current values, and several flags. The
 * constructor fills every field at once. Each property then reads or replaces one field with no
 * checks or side effects, so the object is a plain mutable record that can be serialized together
 * with its base.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// Marked serializable, so every private field below is part of the serialized state; adding,
    /// renaming or removing a field changes what a serialized instance contains.
    /// </summary>
    [Serializable]
    public class PimsUserEquationVariables : PimsGlobalObject
    {
        /// <summary>
        /// Kept separately from whatever the base constructor does with the same name; the Name
        /// property reads and writes only this field.
        /// </summary>
        private string varName;
        private string varPimsName;
        private string varDescrp;
        private string varType;
        private bool varIsNew;
        private bool varIsPeriodic;
        /// <summary>
        /// Min, Max and their process counterparts are stored exactly as passed; nothing ties Min
        /// to Max, so a Min above Max is kept unchanged.
        /// </summary>
        private double varMin;
        private double varMax;
        private double varMinProcess;
        private double varMaxProcess;
        private double varObjFn;
        private double varInitial;
        private bool varIsIndependent;
        private bool varExpanded;
        private double varValue;
        private bool varBlockControlVar;
        private bool varDisplayFlag;
		
		#region Constructors

        /// <summary>
        /// Takes all seventeen values by position, and neighbouring parameters often share a type
        /// (six doubles in a row, pairs of bools), so swapping two arguments still compiles and
        /// stores the values in the wrong fields.
        /// </summary>
        public PimsUserEquationVariables(string name, string pimsName, string descrp, string type, bool IsNew, bool IsPeriodic,
            double dMin, double dMax, double dMinProcess, double dMaxProcess, double dObjFn, double dInitial,
            bool IsIndependent, bool IsExpanded, double dValue, bool IsBlockControlVar, bool IsDisplayFlag)
            : base(name)
        {
            varName = name;
            varPimsName = pimsName;
            varDescrp = descrp;
            varType = type;
            varIsNew = IsNew;
            varIsPeriodic = IsPeriodic;
            varMin = dMin;
            varMax = dMax;
            varMinProcess = dMinProcess;
            varMaxProcess = dMaxProcess;
            varObjFn = dObjFn;
            varInitial = dInitial;
            varIsIndependent = IsIndependent;
            varExpanded = IsExpanded;
            varValue = dValue;
            varBlockControlVar = IsBlockControlVar;
            varDisplayFlag = IsDisplayFlag;
        }
		#endregion

        #region Properties

        /// <summary>
        /// Setting Name changes only varName; the name passed to the base constructor is not
        /// updated here.
        /// </summary>
        public string Name
        {
            get { return varName; }
            set { varName = value; }
        }

        public string PimsName
        {
            get { return varPimsName; }
            set { varPimsName = value; }
        }

        public string Description
        {
            get { return varDescrp; }
            set { varDescrp = value; }
        }

        public string Type
        {
            get { return varType; }
            set { varType = value; }
        }

        public bool IsNew
        {
            get { return varIsNew; }
            set { varIsNew = value; }
        }

        public bool IsPeriodic
        {
            get { return varIsPeriodic; }
            set { varIsPeriodic = value; }
        }

        public double Min
        {
            get { return varMin; }
            set { varMin = value; }
        }

        public double Max
        {
            get { return varMax; }
            set { varMax = value; }
        }

        public double MinProcess
        {
            get { return varMinProcess; }
            set { varMinProcess = value; }
        }

        public double MaxProcess
        {
            get { return varMaxProcess; }
            set { varMaxProcess = value; }
        }

        public double ObjFn
        {
            get { return varObjFn; }
            set { varObjFn = value; }
        }

        public double Initial
        {
            get { return varInitial; }
            set { varInitial = value; }
        }

        public bool IsIndependent
        {
            get { return varIsIndependent; }
            set { varIsIndependent = value; }
        }

        public bool IsExpanded
        {
            get { return varExpanded; }
            set { varExpanded = value; }
        }

        /// <summary>
        /// Value and Initial are separate fields; changing one leaves the other as it was.
        /// </summary>
        public double Value
        {
            get { return varValue; }
            set { varValue = value; }
        }

        public bool IsBlockControlVar
        {
            get { return varBlockControlVar; }
            set { varBlockControlVar = value; }
        }

        public bool IsDisplayFlag
        {
            get { return varDisplayFlag; }
            set { varDisplayFlag = value; }
        }
		#endregion
    }
}
