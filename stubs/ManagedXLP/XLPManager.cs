// Stand-in for the matrix manager of the maker's ManagedXLP matrix library (a native LP/NLP
// matrix store behind a managed wrapper). This one keeps the matrix in managed memory: columns
// with bounds and values, rows with type and right-hand side, every coefficient and nonlinear
// term, in creation order, so that what the model generates can be read back. It solves nothing.
// The native blend-correlation (BML) library and the crude-distillation (SCD) engine are not part
// of this build: no built-in correlation is reported, and the SCD hooks only record their input.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Belnelia.SupplyChain.PIMS.ManagedXLP
{
    /// <summary>
    /// One LP/NLP matrix. Columns and rows have separate, ordinal case-sensitive name spaces;
    /// the same name always returns the same object.
    /// </summary>
    public class XLPManager
    {
        #region Fields

        private static long s_LastHandle;

        private readonly string m_ModelName;
        private IntPtr m_Ptr;

        private readonly Dictionary<string, XLPVariable> m_VariableByName = new Dictionary<string, XLPVariable>(StringComparer.Ordinal);
        private readonly List<XLPVariable> m_Variables = new List<XLPVariable>();
        private readonly Dictionary<string, XLPEquation> m_EquationByName = new Dictionary<string, XLPEquation>(StringComparer.Ordinal);
        private readonly List<XLPEquation> m_Equations = new List<XLPEquation>();
        private readonly Dictionary<(XLPEquation, XLPVariable), XLPNonZero> m_NonZeroByPair = new Dictionary<(XLPEquation, XLPVariable), XLPNonZero>();
        private readonly List<XLPNonZero> m_NonZeros = new List<XLPNonZero>();
        private readonly List<XLPNonlinearity> m_Nonlinearities = new List<XLPNonlinearity>();
        private readonly List<XLPSpOrdSet> m_SpOrdSets = new List<XLPSpOrdSet>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty matrix for the named model. Each live manager gets its own non-zero <see cref="Ptr"/>.
        /// </summary>
        public XLPManager(string modelName)
        {
            m_ModelName = modelName;
            m_Ptr = new IntPtr(Interlocked.Increment(ref s_LastHandle));
        }

        #endregion

        #region Properties

        /// <summary>Handle of the matrix: non-zero and unique while alive, <see cref="IntPtr.Zero"/> after <see cref="DestroyXLP"/>.</summary>
        public IntPtr Ptr
        {
            get { return m_Ptr; }
        }

        /// <summary>Name given at construction.</summary>
        internal string ModelName
        {
            get { return m_ModelName; }
        }

        /// <summary>Columns in creation order (index = <see cref="XLPVariable.VarIndexGet"/>).</summary>
        public IReadOnlyList<XLPVariable> Variables
        {
            get { return m_Variables; }
        }

        /// <summary>Rows in creation order (index = <see cref="XLPEquation.EqnIndexGet"/>).</summary>
        public IReadOnlyList<XLPEquation> Equations
        {
            get { return m_Equations; }
        }

        /// <summary>(row, column) entries in creation order.</summary>
        public IReadOnlyList<XLPNonZero> NonZeros
        {
            get { return m_NonZeros; }
        }

        /// <summary>Bilinear/trilinear terms and other nonlinearities in creation order.</summary>
        public IReadOnlyList<XLPNonlinearity> Nonlinearities
        {
            get { return m_Nonlinearities; }
        }

        /// <summary>Special ordered sets in creation order.</summary>
        public IReadOnlyList<XLPSpOrdSet> SpecialOrderedSets
        {
            get { return m_SpOrdSets; }
        }

        #endregion

        #region Lifetime

        /// <summary>
        /// Would load the native blend-correlation library. That library is not part of this build,
        /// so no correlation is loaded and false is returned.
        /// </summary>
        public bool InitializeBML(string option, string bmlPath)
        {
            return false;
        }

        /// <summary>
        /// Releases the matrix: everything stored is dropped and <see cref="Ptr"/> becomes zero.
        /// </summary>
        public void DestroyXLP()
        {
            m_VariableByName.Clear();
            m_Variables.Clear();
            m_EquationByName.Clear();
            m_Equations.Clear();
            m_NonZeroByPair.Clear();
            m_NonZeros.Clear();
            m_Nonlinearities.Clear();
            m_SpOrdSets.Clear();
            m_Ptr = IntPtr.Zero;
        }

        #endregion

        #region Columns and rows

        /// <summary>Returns the column of that name, creating it (bounds 0..1e20, value 0) if absent.</summary>
        public XLPVariable MakeAddReturnVariable(string name)
        {
            return GetOrAdd(m_VariableByName, m_Variables, name, () => new XLPVariable(name, m_Variables.Count));
        }

        /// <summary>Same as <see cref="MakeAddReturnVariable"/>.</summary>
        public XLPVariable GetXLPVariable(string name)
        {
            return MakeAddReturnVariable(name);
        }

        /// <summary>Same as <see cref="MakeAddReturnVariable"/>.</summary>
        public XLPVariable NewXLPVariable(string name)
        {
            return MakeAddReturnVariable(name);
        }

        /// <summary>Returns the column of that name, or null.</summary>
        public XLPVariable FindVariableObject(string name)
        {
            XLPVariable variable;
            m_VariableByName.TryGetValue(name, out variable);
            return variable;
        }

        /// <summary>Returns the row of that name, creating it (type 2, RHS 0) if absent.</summary>
        public XLPEquation MakeAddReturnEquation(string name)
        {
            return GetOrAdd(m_EquationByName, m_Equations, name, () => new XLPEquation(name, m_Equations.Count));
        }

        /// <summary>Same as <see cref="MakeAddReturnEquation"/>.</summary>
        public XLPEquation MakeAddReturnEquationNew(string name)
        {
            return MakeAddReturnEquation(name);
        }

        /// <summary>Same as <see cref="MakeAddReturnEquation"/>.</summary>
        public XLPEquation GetXLPEquation(string name)
        {
            return MakeAddReturnEquation(name);
        }

        /// <summary>Same as <see cref="MakeAddReturnEquation"/>.</summary>
        public XLPEquation NewXLPEquation(string name)
        {
            return MakeAddReturnEquation(name);
        }

        /// <summary>Returns the row of that name, or null.</summary>
        public XLPEquation FindEquationObject(string name)
        {
            XLPEquation equation;
            m_EquationByName.TryGetValue(name, out equation);
            return equation;
        }

        /// <summary>The object stored under <paramref name="key"/>, made and appended to <paramref name="list"/> if absent.</summary>
        private static T GetOrAdd<TKey, T>(Dictionary<TKey, T> byKey, List<T> list, TKey key, Func<T> make)
        {
            T item;
            if (!byKey.TryGetValue(key, out item))
            {
                item = make();
                byKey.Add(key, item);
                list.Add(item);
            }
            return item;
        }

        #endregion

        #region Coefficients

        /// <summary>
        /// Returns the entry of the pair, or null. Pairs made by bilinear/trilinear terms (with
        /// the column as first factor) are entries too.
        /// </summary>
        public XLPNonZero FindNonZeroObject(XLPEquation equation, XLPVariable variable)
        {
            XLPNonZero nonZero;
            m_NonZeroByPair.TryGetValue((equation, variable), out nonZero);
            return nonZero;
        }

        /// <summary>Sets or replaces the linear coefficient of the pair; zero is kept as an entry.</summary>
        public void SetLinearNonZeroEntry(XLPEquation equation, XLPVariable variable, double value)
        {
            NewXLPLinearNonZero(equation, variable, value);
        }

        /// <summary>Sets or replaces the linear coefficient of the pair and returns the entry.</summary>
        public XLPNonZero NewXLPLinearNonZero(XLPEquation equation, XLPVariable variable, double value)
        {
            XLPNonZero nonZero = GetOrAddNonZero(equation, variable);
            nonZero.Value = value;
            nonZero.IsLinear = true;
            return nonZero;
        }

        /// <summary>By names: the row and column are made if absent.</summary>
        public XLPNonZero NewXLPLinearNonZero(string equationName, string variableName, double value)
        {
            return NewXLPLinearNonZero(MakeAddReturnEquation(equationName), MakeAddReturnVariable(variableName), value);
        }

        /// <summary>Appends the term coefficient * v1 * v2 to the row.</summary>
        public void AddBilinearTerm(XLPEquation equation, XLPVariable v1, XLPVariable v2, double coefficient)
        {
            AddProductTerm(XLPNonlinearity.Kind.Bilinear, equation, coefficient, v1, v2);
        }

        /// <summary>Appends the term coefficient * v1 * v2 * v3 to the row.</summary>
        public void AddTrilinearTerm(XLPEquation equation, XLPVariable v1, XLPVariable v2, XLPVariable v3, double coefficient)
        {
            AddProductTerm(XLPNonlinearity.Kind.Trilinear, equation, coefficient, v1, v2, v3);
        }

        /// <summary>Gives access to the nonlinear part of this matrix.</summary>
        public XLPNonLinearModel GetNonLinearModelIntf()
        {
            return new XLPNonLinearModel(this);
        }

        private XLPNonZero GetOrAddNonZero(XLPEquation equation, XLPVariable variable)
        {
            return GetOrAdd(m_NonZeroByPair, m_NonZeros, (equation, variable), () => new XLPNonZero(equation, variable));
        }

        private void AddProductTerm(XLPNonlinearity.Kind form, XLPEquation equation, double coefficient, params XLPVariable[] variables)
        {
            XLPNonlinearity term = Register(form, equation, coefficient);
            foreach (XLPVariable variable in variables)
            {
                term.AddVariable(variable);
            }
            GetOrAddNonZero(equation, variables[0]).AddTerm(term);
        }

        #endregion

        #region Nonlinearities

        /// <summary>Makes and registers a function nonlinearity of the given type code in the row.</summary>
        public XLPNonlinearity MakeNonLinearityFast(short type, XLPEquation equation, double coefficient)
        {
            XLPNonlinearity nonlinearity = Register(XLPNonlinearity.Kind.Function, equation, coefficient);
            nonlinearity.FunctionType = type;
            return nonlinearity;
        }

        /// <summary>Makes and registers the output <paramref name="outputIndex"/> of a blend correlation.</summary>
        public XLPNonlinearity MakeNonLinearityFastBML(string correlationName, short outputIndex, XLPEquation equation, double coefficient)
        {
            return RegisterOutput(XLPNonlinearity.Kind.BML, correlationName, outputIndex, equation, coefficient);
        }

        /// <summary>Makes and registers a wrapped blend correlation output.</summary>
        public XLPNonlinearity MakeNonLinearityFastWRAP(string correlationName, short outputIndex, XLPEquation equation, double coefficient)
        {
            return RegisterOutput(XLPNonlinearity.Kind.WRAP, correlationName, outputIndex, equation, coefficient);
        }

        /// <summary>Makes and registers an expression nonlinearity.</summary>
        public XLPNonlinearity MakeNonLinearityFastNLE(string name, string expression, XLPEquation equation, double coefficient)
        {
            XLPNonlinearity nonlinearity = Register(XLPNonlinearity.Kind.NLE, equation, coefficient);
            nonlinearity.Name = name;
            nonlinearity.Expression = expression;
            return nonlinearity;
        }

        /// <summary>Makes and registers the output <paramref name="index"/> of the crude-distillation closed form.</summary>
        public XLPNonlinearity MakeNonLinearityFastSCD(string name, short index, XLPEquation equation, double coefficient)
        {
            return RegisterOutput(XLPNonlinearity.Kind.SCD, name, index, equation, coefficient);
        }

        /// <summary>Appends a column to the nonlinearity.</summary>
        public void AddNonLinearityVariable(XLPNonlinearity nonlinearity, XLPVariable variable)
        {
            nonlinearity.AddVariable(variable);
        }

        /// <summary>Appends a value to the nonlinearity.</summary>
        public void AddNonLinearityValue(XLPNonlinearity nonlinearity, double value)
        {
            nonlinearity.AddValue(value);
        }

        /// <summary>Activates the nonlinearity; the Make calls already registered it, so nothing is left to do.</summary>
        public void AddNonLinearity(XLPNonlinearity nonlinearity)
        {
        }

        /// <summary>Makes a new special ordered set.</summary>
        public XLPSpOrdSet MakeSpecialOrderedSet(string name, short type)
        {
            XLPSpOrdSet set = new XLPSpOrdSet(name, type);
            m_SpOrdSets.Add(set);
            return set;
        }

        /// <summary>Appends a column to the set.</summary>
        public void AddSpecialOrderedSetVariable(XLPSpOrdSet set, XLPVariable variable)
        {
            set.AddVariable(variable);
        }

        private XLPNonlinearity Register(XLPNonlinearity.Kind form, XLPEquation equation, double coefficient)
        {
            XLPNonlinearity nonlinearity = new XLPNonlinearity(form, equation, coefficient);
            m_Nonlinearities.Add(nonlinearity);
            return nonlinearity;
        }

        private XLPNonlinearity RegisterOutput(XLPNonlinearity.Kind form, string name, short outputIndex, XLPEquation equation, double coefficient)
        {
            XLPNonlinearity nonlinearity = Register(form, equation, coefficient);
            nonlinearity.Name = name;
            nonlinearity.OutputIndex = outputIndex;
            return nonlinearity;
        }

        #endregion

        #region Blend correlations (BML)

        /// <summary>
        /// Index of a built-in blend correlation, negative when unknown. The native correlation
        /// library is not part of this build, so every name is unknown (-1).
        /// </summary>
        public int GetBMLCorrelationIndex(string correlationName)
        {
            return -1;
        }

        /// <summary>
        /// Instance of the built-in correlation at <paramref name="index"/>. There are none in this
        /// build (see <see cref="GetBMLCorrelationIndex"/>), so every index is out of range.
        /// </summary>
        public XLPBMLCorrelation MakeAddBMLCorrelationInstance(int index)
        {
            throw new ArgumentOutOfRangeException(nameof(index), index, "No built-in blend correlation is available.");
        }

        #endregion

        #region Crude distillation (SCD) and model assembly

        /// <summary>Hands the crude-distillation control to the native engine, which is not part of this build.</summary>
        public void SetSCDControl(IntPtr scdControl)
        {
        }

        /// <summary>Final pass of the native engine over the nonlinear collection; nothing to do here.</summary>
        public void ProcessFullCollection()
        {
        }

        /// <summary>Links an EFLO row to its material balance in the native engine; nothing to store here.</summary>
        public void UpdateEflo(XLPEquation efloEquation, XLPEquation balanceEquation)
        {
        }

        /// <summary>Screens a name for the native engine. This store accepts any name, so it is left as it is.</summary>
        public void NameScreen(ref string name)
        {
        }

        /// <summary>
        /// Appends every column, row, entry, nonlinearity and set of <paramref name="source"/> to
        /// this matrix (same names: existing objects are reused). Returns 0 on success, 1 without a source.
        /// </summary>
        public int AppendFromXLP(XLPManager source, string tag, string option)
        {
            if (source == null)
            {
                return 1;
            }
            CopyFrom(source, new Dictionary<XLPNonlinearity, XLPNonlinearity>());
            return 0;
        }

        /// <summary>
        /// Copies <paramref name="source"/> into this matrix by name, in the source's creation
        /// order; <paramref name="copies"/> receives each source nonlinearity's copy.
        /// </summary>
        internal void CopyFrom(XLPManager source, Dictionary<XLPNonlinearity, XLPNonlinearity> copies)
        {
            foreach (XLPVariable from in source.m_Variables)
            {
                XLPVariable to = MakeAddReturnVariable(from.Name);
                to.LowerBnd = from.LowerBnd;
                to.UpperBnd = from.UpperBnd;
                to.LowerTempBnd = from.LowerTempBnd;
                to.Value = from.Value;
                to.Spec = from.Spec;
                to.VarType = from.VarType;
            }
            foreach (XLPEquation from in source.m_Equations)
            {
                XLPEquation to = MakeAddReturnEquation(from.Name);
                to.Type = from.Type;
                to.RHS = from.RHS;
            }
            foreach (XLPNonZero from in source.m_NonZeros)
            {
                XLPNonZero to = GetOrAddNonZero(Map(from.Equation), Map(from.Variable));
                if (from.IsLinear)
                {
                    to.Value = from.Value;
                    to.IsLinear = true;
                }
            }
            foreach (XLPNonlinearity from in source.m_Nonlinearities)
            {
                XLPNonlinearity to = Register(from.Form, Map(from.Equation), from.Coefficient);
                to.FunctionType = from.FunctionType;
                to.Name = from.Name;
                to.Expression = from.Expression;
                to.OutputIndex = from.OutputIndex;
                foreach (XLPVariable variable in from.Variables)
                {
                    to.AddVariable(Map(variable));
                }
                foreach (double value in from.Values)
                {
                    to.AddValue(value);
                }
                if (from.Form == XLPNonlinearity.Kind.Bilinear || from.Form == XLPNonlinearity.Kind.Trilinear)
                {
                    GetOrAddNonZero(to.Equation, to.Variables[0]).AddTerm(to);
                }
                copies[from] = to;
            }
            foreach (XLPSpOrdSet from in source.m_SpOrdSets)
            {
                XLPSpOrdSet to = MakeSpecialOrderedSet(from.Name, from.Type);
                foreach (XLPVariable variable in from.Variables)
                {
                    to.AddVariable(Map(variable));
                }
            }
        }

        /// <summary>This matrix's column of the same name (made if absent).</summary>
        internal XLPVariable Map(XLPVariable variable)
        {
            return MakeAddReturnVariable(variable.Name);
        }

        /// <summary>This matrix's row of the same name (made if absent).</summary>
        internal XLPEquation Map(XLPEquation equation)
        {
            return MakeAddReturnEquation(equation.Name);
        }

        #endregion
    }
}
