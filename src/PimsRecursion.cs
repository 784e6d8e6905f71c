using System;
using System.Collections;
using System.Collections.Generic;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
    /// <summary>
    /// An additional recursion wrapper object that ensures uniqueness for quality 
    /// pool pairs.
    /// </summary>
	[Serializable]
    public class PimsRecursion : PimsGlobalObject
    {
        // bPCALCed is true if this pool is a PCALC.  PoolName is the PCALCING pool.
        private bool bPCALCed;
        private bool bInverse;
        private string qualName;
        private string poolName;
        private string poolCollectorColumn = null;
        private PimsRecursion rPCALCingQuality;
        private double aPCALC;              // value used to weight the PCALCING quality value in the a * PCALCING pool + b expression
        private double bPCALC;              // value used as an intercept in the a * PCALCING pool + b expression
        private ArrayList initialValues; /* initial values given by user */
        private ArrayList minValues;     /* minimum values given by user */
        private ArrayList maxValues;     /* maximum values given by user */

        private List<PimsRecursion> PCALCedQualities;
        private List<XLPVariable> QVars;     /* XLP variables per period, null if not set up yet  */

        private const short VarSpecFree = 1;
        private const short VarSpecRecursion = 2;
        private const int EqnTypeLessEqual = 2;
        private const int EqnTypeEqual = 5;

        public PimsRecursion(string name) : base(name)
        {
            bPCALCed = false;
            bInverse = false;
            aPCALC = 1.0;
            bPCALC = 0.0;
            initialValues = new ArrayList();
            minValues = new ArrayList();
            maxValues = new ArrayList();
            QVars = null;
            PCALCedQualities = null;
        }

        public PimsRecursion Clone()
        {
            // PCALCingQuality is cloned deeply, but the PCALCed list and the generated variables
            // are not copied. The clone therefore regenerates its variables and has no dependents.
            PimsRecursion PS = new PimsRecursion(this.Name);

            PS.PcalcA = PcalcA;
            PS.PcalcB = PcalcB;
            PS.IsInverse = IsInverse;
            PS.PCALCed = PCALCed;

            if (this.Description != null)
                PS.Description = string.Copy(this.Description);

            if (this.PlantTag != null)
                PS.PlantTag = String.Copy(this.PlantTag);

            if (this.PoolCollectorColumn != null)
                PS.PoolCollectorColumn = String.Copy(this.PoolCollectorColumn);

            if (this.PoolName != null)
                PS.PoolName = String.Copy(this.PoolName);

            if (this.QualityName != null)
                PS.QualityName = String.Copy(this.QualityName);

            if (this.PCALCingQuality != null)
                PS.PCALCingQuality = this.PCALCingQuality.Clone();

            if (this.Initials != null)
            {
                foreach (double d in this.Initials)
                    PS.Initials.Add(d);
            }

            if (this.LowerBounds != null)
            {
                foreach (double d in this.LowerBounds)
                    PS.LowerBounds.Add(d);
            }

            if (this.UpperBounds != null)
            {
                foreach (double d in this.UpperBounds)
                    PS.UpperBounds.Add(d);
            }

            if(this.TableReferenceList != null)
            {
                foreach(string ts in this.TableReferenceList)
                {
                    PS.TableReferenceList.Add(String.Copy(ts));
                }
            }

            return PS;
        }

        public void Clear()
        {
            if (QVars != null)
            {
                QVars.Clear();
                QVars = null;
            }
        }

        /// <summary>
        /// If this recursion object represents a PCALCED recursion quality, return true
        /// </summary>
        public bool PCALCed
        {
            get { return this.bPCALCed; }
            set { this.bPCALCed = value; }
        }

        /// <summary>
        /// If this recursion object represents an INVERSE recursion quality, return true
        /// </summary>
        public bool IsInverse
        {
            get { return this.bInverse; }
            set { this.bInverse = value; }
        }

        /// <summary>
        /// Return the name of the quality part of this recursion
        /// </summary>
        public string QualityName
        {
            get { return this.qualName; }
            set { this.qualName = value; }
        }

        /// <summary>
        /// Return the name of the pool part of this recursion
        /// </summary>
        public string PoolName
        {
            get { return this.poolName; }
            set { this.poolName = value; }
        }

        /// <summary>
        /// Return/Set the collector column for for this quality or the first upstream pool 
        /// quality that has one. Return NULL if there is no column for this quality or 
        /// any of the upstream pools.
        /// </summary>
        public string PoolCollectorColumn
        {
            get 
            {
                PimsRecursion recursion = this;

                // if the poolcollector has not been set, go recurse and get the first upstream poolcollector
                while (poolCollectorColumn == null || poolCollectorColumn == "")
                {
                    if (recursion.PCALCingQuality == null)
                        return null;

                    recursion = recursion.PCALCingQuality;

                    poolCollectorColumn = recursion.PoolCollectorColumn;
                }

                return poolCollectorColumn; 
            }
            set { poolCollectorColumn = value; }
        }

        /// <summary>
        /// Return/Set the recursion quality this quality is calculated from.
        /// </summary>
        public PimsRecursion PCALCingQuality
        {
            get { return this.rPCALCingQuality; }
            set { this.rPCALCingQuality = value; }
        }

        /// <summary>
        /// Return/Set value A in the expression A * PCALCING pool + B
        /// </summary>
        public double PcalcA
        {
            get { return this.aPCALC; }
            set { this.aPCALC = value; }
        }

        /// <summary>
        /// Return/Set value B in the expression A * PCALCING pool + B
        /// </summary>
        public double PcalcB
        {
            get { return this.bPCALC; }
            set { this.bPCALC = value; }
        }

        /// <summary>
        /// Return a reference to a list containing the initial values of 
        /// recursion variables.
        /// </summary>
        public ArrayList Initials
        {
            get { return initialValues; }
        }

        /// <summary>
        /// Return a reference to a list containing the lower bounds of 
        /// recursion variables.
        /// </summary>
        public ArrayList LowerBounds
        {
            get { return minValues; }
        }

        /// <summary>
        /// Return a reference to a list containing the upper bounds of 
        /// recursion variables.
        /// </summary>
        public ArrayList UpperBounds
        {
            get { return maxValues; }
        }

        /// <summary>
        /// Return true if this recursion object needs to have its equation and related 
        /// variables created.
        /// </summary>
        public bool NeedGeneration
        {
            get { return QVars == null; }
        }

        /// <summary>
        /// Return true if this recursion object has PCALCed quality references. 
        /// </summary>
        public bool IsPCalcing
        {
            get { return PCALCedQualities != null; }
        }

        /// <summary>
        /// Add a PCALCED quality to this recursion object to be updated when bounds change.
        /// </summary>
        /// <param name="pcalcedRecursion"></param>
        public void AddPCALCedQuality(PimsRecursion pcalcedRecursion)
        {
            if(PCALCedQualities == null)
            { 
                PCALCedQualities = new List<PimsRecursion>();
            }

            PCALCedQualities.Add(pcalcedRecursion);
        }

        /// <summary>
        /// Get list of PCALCed qualities, or empty list of none exist.
        /// </summary>
        /// <returns></returns>
        public List<PimsRecursion> GetPCALCedQualities()
        {
            // A new empty list is returned when none exist, so adding to it does not register
            // anything.
            if (IsPCalcing)
                return PCALCedQualities;
            else
                return new List<PimsRecursion>();
        }

        public void UpdatePcalcedQualityBounds(PimsModel Model, XLPManager pXLP, int nPer, double lowerBound, double upperBound)
        {
            List<PimsRecursion> qualityList = GetPCALCedQualities();

            foreach (PimsRecursion PS in qualityList)
            {
                // get the pcalced variable and change the bounds
                XLPVariable PCALCedVariable = PS.GetXlpVar(Model, nPer);

                // A different XLP manager holds its own copies of the variables, so the variable
                // is looked up there by name plus period name, without the model-name suffix.
                if (pXLP.Ptr != Model.pXLP.Ptr)
                {
                    PimsPeriod period = Model.MainModel.Tags.PeriodTagList[nPer];

                    if (period != null)
                        PCALCedVariable = pXLP.FindVariableObject(Model.nameConcat(PS.Name, period.PeriodName));
                }

                if (PCALCedVariable != null)
                {
                    // The bounds are mapped through A*x + B. With a negative A the mapped ends
                    // are swapped, as in GetRecursivePCALCBounds.
                    double mappedLower = (lowerBound * PS.PcalcA) + PS.PcalcB;
                    double mappedUpper = (upperBound * PS.PcalcA) + PS.PcalcB;
                    PCALCedVariable.LowerBnd = Math.Min(mappedLower, mappedUpper);
                    PCALCedVariable.UpperBnd = Math.Max(mappedLower, mappedUpper);

                    //Fix any GRG issues with this possibly cross tab based PCALCED reclevel
                    XLPEquation pcalcEquation = pXLP.FindEquationObject(PS.GetPcalcEqnName(Model, nPer));
                    // The PCALC equation is loosened to less-or-equal so it no longer has to hold
                    // as an equality after the bounds move.
                    if (pcalcEquation != null)
                        pcalcEquation.Type = EqnTypeLessEqual;

                    // The update recurses down the PCALC chain using the newly mapped bounds. A
                    // cyclic chain would not end.
                    PS.UpdatePcalcedQualityBounds(Model, pXLP, nPer, PCALCedVariable.LowerBnd, PCALCedVariable.UpperBnd);
                }
            }
        }

        public void UpdateFixedQualityBounds(PimsModel Model, XLPManager pXLP, int nPer, double lowerBound, double upperBound, List<PimsRecursion> recList)
        {

            // POOLTEMP columns whose second field names this pool link its quality rows, excluding
            // RBAL rows, to downstream Q recursions. The row name without its first character
            // forms the recursion name.
            PimsTable qualityTable = Model.GetTable("POOLTEMP");

            if (qualityTable != null)
            {
                foreach (PimsTableColumn column in qualityTable.Columns)
                {
                    if (column.Field.Count >= 2 && column.Field[1] == this.PoolName)
                    {
                        foreach (PimsTableRow row in column.SparseRowEntries)
                        {
                            if (row.Field.Count >= 2 &&  row.Field[0] != "RBAL" )
                            {
                                if (row.Field[1] == this.QualityName)
                                {
                                    string sQBName = Model.nameConcat("Q", row.Name.Substring(1));
                                    PimsRecursion recursion = Model.Tags.GetRecursion(sQBName);

                                    if (recursion != null)
                                    {
                                        XLPVariable destinationVariable = recursion.GetXlpVar(Model, nPer); 

                                        if (pXLP.Ptr != Model.pXLP.Ptr)
                                        {
                                            PimsPeriod period = Model.MainModel.Tags.PeriodTagList[nPer];

                                            if (period != null)
                                                destinationVariable = pXLP.FindVariableObject(Model.nameConcat(recursion.Name, period.PeriodName));
                                        }

                                        if (destinationVariable != null)
                                        {
                                            XLPEquation valueEquation = pXLP.FindEquationObject(Model.nameConcat(row.Name, Model.MainModel.Tags.PeriodTagList[nPer].PeriodName));

                                            if (valueEquation != null)
                                            {
                                                // The bounds are only ever widened, never narrowed,
                                                // to cover [lowerBound, upperBound].
                                                if (destinationVariable.LowerBnd > lowerBound || destinationVariable.UpperBnd < upperBound)
                                                {
                                                    // recList records the recursions already visited, so
                                                    // each is widened at most once and cycles in the
                                                    // pool table end.
                                                    if (!recList.Contains(recursion))
                                                    {
                                                        destinationVariable.LowerBnd = Math.Min(destinationVariable.LowerBnd, lowerBound);
                                                        destinationVariable.UpperBnd = Math.Max(destinationVariable.UpperBnd, upperBound);

                                                        valueEquation.Type = EqnTypeLessEqual;

                                                        recList.Add(recursion);
                                                        recursion.UpdateFixedQualityBounds(Model, pXLP, nPer, destinationVariable.LowerBnd, destinationVariable.UpperBnd, recList); 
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
        }

        /// <summary>
        /// Builds the name of the PCALC equation created when creating a new PCalc quality.
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="nPer"></param>
        /// <returns></returns>
        internal string GetPcalcEqnName(PimsModel Model, int nPer)
        {
            PimsPeriod period = Model.MainModel.Tags.PeriodTagList[nPer];
            return GetPcalcEqnName(Model, period.PeriodName);
        }

        internal string GetPcalcEqnName(PimsModel Model, string sPer)
        {
            // The name joins "Q", this pool, the calculating pool, the quality, the period and the
            // model name. It requires PCALCingQuality to be non-null.
            return Model.nameConcat("Q", PoolName, this.PCALCingQuality.PoolName, this.QualityName, sPer, Model.Name);
        }

        /// <summary>
        /// Returns the recursion variable for the given period. The procedure will
        /// create the variables and equations lazily if it has not been done already
        /// </summary>
        /// <param name="nPer">PIMS numeric period identifier</param>
        /// <returns>XLP variable for the period</returns>
        public XLPVariable GetXlpVar(PimsModel Model, int nPer)
        {
            // Variables and equations for every period are built on the first call only; later
            // calls just index QVars. Clear resets QVars to null, so the next call builds them
            // again.
            if (NeedGeneration)
            {
                int j = 0;

                QVars = new List<XLPVariable>(Model.MainModel.Tags.PeriodTagList.Count);

                foreach (PimsPeriod period in Model.MainModel.Tags.PeriodTagList)
                {
                    string lName = Model.nameConcat(this.Name, period.PeriodName, Model.Name);
                    XLPVariable pVar = Model.pXLP.MakeAddReturnVariable(lName);

                    QVars.Add(pVar);

                    pVar.Spec = VarSpecFree;
                    // The bound lists are indexed by period position, so when they are non-empty
                    // they need one entry per period in LowerBounds, UpperBounds and Initials
                    // alike, or the cast index throws.
                    if (this.LowerBounds.Count > 0)
                    {
                        pVar.LowerBnd = (double)this.LowerBounds[j];
                        pVar.UpperBnd = (double)this.UpperBounds[j];
                        pVar.Value = (double)this.Initials[j];
                        if (pVar.LowerBnd > pVar.UpperBnd)
                            throw (new InvalidOperationException(String.Format(Strings.LowerBoundExceedsUpperBoundFor, pVar.Name)));

                        // The initial value is clamped into [LowerBnd, UpperBnd]. For example,
                        // bounds 2..5 with initial 7 give a start value of 5.
                        if (pVar.Value < pVar.LowerBnd)
                            pVar.Value = pVar.LowerBnd;

                        if (pVar.Value > pVar.UpperBnd)
                            pVar.Value = pVar.UpperBnd;
                    }

                    if (this.PCALCed)
                    {
                        if (this.PCALCingQuality != null)
                        {
                            pVar.Spec = VarSpecRecursion;

                            // A PCALCed variable takes its bounds from the calculating chain,
                            // overriding any user bounds set just above. A null result keeps the
                            // user bounds.
                            Dictionary<string, double> boundDictionary = GetRecursivePCALCBounds(this, j);

                            if (boundDictionary != null)
                            {
                                pVar.LowerBnd = boundDictionary["LowerBound"];
                                pVar.UpperBnd = boundDictionary["UpperBound"];
                                pVar.Value = boundDictionary["Value"];
                            }
 
                            string eqName = this.GetPcalcEqnName(Model, period.PeriodName);
                            XLPEquation pEqn = Model.pXLP.MakeAddReturnEquation(eqName);

                            // The equation reads -pVar + A*calcing = RHS, so RHS = -B gives pVar =
                            // A*calcing + B. For example, A=2 and B=1 give pVar = 2*calcing + 1.
                            if (this.PcalcB != 0)
                            {
                                pEqn.RHS = -this.PcalcB;
                            }

                            Model.NewXLPLinearNonZero(pEqn, pVar, -1.0);
                            // create derived property if requested
                            Model.MakeCheckDerivedProperty(Model.pXLP, pVar);

                            // This passes the period index j, not nPer, so the calculating quality
                            // is built over all periods too and the same period is linked.
                            pVar = this.PCALCingQuality.GetXlpVar(Model, j);

                            Model.NewXLPLinearNonZero(pEqn, pVar, this.PcalcA);

                            // The equation is set to equality only when the calculating variable
                            // is fixed. Otherwise it keeps the type the equation manager gave it.
                            if (pVar.LowerBnd == pVar.UpperBnd)
                            {
                                pEqn.Type = EqnTypeEqual;
                            }
                        }
                    }
                    else if (this.IsInverse)
                    {

                        Model.MakeCheckDerivedProperty(Model.pXLP, pVar);

                    }

                    j++;
                }
            }
            // A period index past the period count falls back to period 0 instead of throwing.
            if (nPer < Model.MainModel.Tags.PeriodTagList.Count)
            {
                return QVars[nPer];
            }
            else
            {
                // this can happen if there are more pool pvars than periods.
                // Just return the data from the first period.
                return QVars[0];
            }
        }    
        
        /// <summary>
        /// Added to support the descendent recursions upper and lower bounds changing.
        /// This method calculates and returns a dictionary containing a 
        /// "LowerBound" value, an "UpperBound" value and a "Value" value (the new upper,
        /// lower and "initial" values to be used for inQuality) based on the upper and 
        /// lower bounds and array index specified, or null.
        /// </summary>
        /// <param name="inQuality"></param>
        /// <param name="nCount"></param>
        /// <returns>A Dictionary of strings and double values.</returns>
        internal Dictionary<string, double> GetRecursivePCALCBounds(PimsRecursion inQuality, int nCount)
        {   
            Dictionary<string, double> ret = null;

            if (inQuality.PCALCingQuality != null)
            {
                // Bounds are mapped through A*x + B along the chain. For example, a root range
                // 10..20 with A=2, B=1 gives 21..41. A non-positive A swaps the ends, so with A=-1
                // the range 10..20 becomes -20..-10.
                double dLower, dUpper, dValue;

                // if it is calced itself then we recurse until we find a root
                // value in the chain to base things on.
                if (inQuality.PCALCingQuality.LowerBounds.Count > 0)
                {
                    if (inQuality.PcalcA > 0)
                    {
                        dLower = (double)inQuality.PCALCingQuality.LowerBounds[nCount] * inQuality.PcalcA + inQuality.PcalcB;
                        dUpper = (double)inQuality.PCALCingQuality.UpperBounds[nCount] * inQuality.PcalcA + inQuality.PcalcB;
                        dValue = (double)inQuality.PCALCingQuality.Initials[nCount] * inQuality.PcalcA + inQuality.PcalcB;
                    }
                    else
                    {
                        dUpper = (double)inQuality.PCALCingQuality.LowerBounds[nCount] * inQuality.PcalcA + inQuality.PcalcB;
                        dLower = (double)inQuality.PCALCingQuality.UpperBounds[nCount] * inQuality.PcalcA + inQuality.PcalcB;
                        dValue = (double)inQuality.PCALCingQuality.Initials[nCount] * inQuality.PcalcA + inQuality.PcalcB;
                    }
                }
                else
                {
                    // A calculating quality with no bounds of its own takes its range from further
                    // up the chain. The result is null when the chain ends without bounds.
                    Dictionary<string, double> dictionary = GetRecursivePCALCBounds(inQuality.PCALCingQuality, nCount);
 
                    if (dictionary == null)
                    {
                        return null;
                    }

                    if (inQuality.PcalcA > 0)
                    {
                        dLower = dictionary["LowerBound"] * inQuality.PcalcA + inQuality.PcalcB;
                        dUpper = dictionary["UpperBound"] * inQuality.PcalcA + inQuality.PcalcB;
                        dValue = dictionary["Value"] * inQuality.PcalcA + inQuality.PcalcB;
                    }
                    else
                    {
                        dUpper = dictionary["LowerBound"] * inQuality.PcalcA + inQuality.PcalcB;
                        dLower = dictionary["UpperBound"] * inQuality.PcalcA + inQuality.PcalcB;
                        dValue = dictionary["Value"] * inQuality.PcalcA + inQuality.PcalcB;
                    }
                }

                ret = new Dictionary<string, double>();

                ret.Add("LowerBound", dLower);
                ret.Add("UpperBound", dUpper);
                ret.Add("Value", dValue);
            }
            else
            {
                return null;
            }
            return ret;
        }


        /// <summary>
        /// This method creates and returns a derived tag recursion that is dependent
        /// on this recursion for the inverse of the recursion.
        /// </summary>
        /// <param name="Model">Model object from PimsModelData</param>
        /// <returns>Inverse recursion object</returns>
        internal PimsRecursion GetRecInverse(PimsModel Model)
        {
            // The inverse recursion is named from the pool alone, so every quality of the same
            // pool maps to one shared inverse tag.
            PimsRecursion pairedRec = Model.Tags.AddRecursion(Model.nameConcat("Q", Model.Keys[(int)StringCode.eQInverse], PoolName));

            pairedRec.IsInverse = true;
            pairedRec.PoolName = this.PoolName;
            pairedRec.QualityName = Model.Keys[(int)StringCode.eQInverse];

            if (pairedRec.NeedGeneration)
            {
                int j = 0;

                foreach (PimsPeriod period in Model.MainModel.Tags.PeriodTagList)
                {
                    if (this.LowerBounds.Count > 0)
                    {
                        // The inverse range is 1/upper..1/lower. For example, 2..4 becomes
                        // 0.25..0.5. A zero or 1e30 end becomes the open values -1e20 or 1e20, and
                        // an initial value of zero or 1e30 starts at 4/3.
                        if ((double)this.LowerBounds[j] != 1.0e30 && (double)this.LowerBounds[j] != 0.0)
                            pairedRec.UpperBounds.Add(1.0 / (double)this.LowerBounds[j]);
                        else
                            pairedRec.UpperBounds.Add(1e20);

                        if ((double)this.UpperBounds[j] != 1.0e30 && (double)this.UpperBounds[j] != 0.0)
                            pairedRec.LowerBounds.Add(1.0 / (double)this.UpperBounds[j]);
                        else
                            pairedRec.LowerBounds.Add(-1e20);

                        if ((double)this.Initials[j] != 1.0e30 && (double)this.Initials[j] != 0.0)
                            pairedRec.Initials.Add(1.0 / (double)this.Initials[j]);
                        else
                            pairedRec.Initials.Add(4.0 / 3.0);
                    }

                    j++;
                }

                j = 0;

                // create the Product equations
                foreach (PimsPeriod period in Model.MainModel.Tags.PeriodTagList)
                {
                    // First see if the equation already exists
                    XLPEquation pEqn = Model.pXLP.FindEquationObject(Model.nameConcat(Model.Keys[(int)StringCode.eQInverseEquation], PoolName, period.PeriodName, Model.Name));
 
                    // This local shadows the QVars field and holds just one period's variable.
                    XLPVariable QVars = this.GetXlpVar(Model, j);
                    XLPVariable PairedVars = pairedRec.GetXlpVar(Model, j);

                    // The bilinear equation Q*Qinv = 1 is created only once per pool and period,
                    // so repeated calls reuse it.
                    if (pEqn == null && QVars != null && PairedVars != null)
                    {
                        pEqn = Model.pXLP.MakeAddReturnEquation(Model.nameConcat(Model.Keys[(int)StringCode.eQInverseEquation], PoolName, period.PeriodName, Model.Name));

                        pEqn.RHS = 1.0;

                        Model.AddBilinearTerm(pEqn, QVars, PairedVars, 1.0);
                    }

                    if (pEqn != null && QVars != null && PairedVars != null)
                    {
                        // The product equation is made an equality only when both factors are
                        // fixed.
                        if (QVars.UpperBnd == QVars.LowerBnd && PairedVars.UpperBnd == PairedVars.LowerBnd)
                            pEqn.Type = EqnTypeEqual;
                    }

                    j++;
                }
            }
            
            return pairedRec;
        }

    }
}
